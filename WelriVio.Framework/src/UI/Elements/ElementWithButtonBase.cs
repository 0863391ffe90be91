/*
 * Base for elements with a button that opens the element. The button label is the element header
 * followed by the item count in parentheses, and it is rebuilt each time the count is assigned.
 */
using System.Runtime.CompilerServices;
using WelriVio.UI;
using WelriVio.UI.Images;

namespace WelriVio.Framework.UI.Elements
{
	public abstract class ElementWithButtonBase : ElementBase
	{
		public Command OpenElementButtonCommand { get; set; }
		private string _openElementButtonLabel;

		public string OpenElementButtonLabel
		{
			get => _openElementButtonLabel;
			private set => SetProperty(ref _openElementButtonLabel, value);
		}

		private int? _elementButtonItemsCount;

		protected int? ElementButtonItemsCount
		{
			get => _elementButtonItemsCount;
			set
			{
				_elementButtonItemsCount = value;
				UpdateElementButtonItemsCount();
			}
		}

		protected bool? PreviousOpenElementButtonCommandCanExecuteState { get; set; }

		public UmaImage OpenElementButtonImage { get; set; }

		/// <summary>
		/// The open command can run only while the view's record has no unsaved changes.
		/// </summary>
		protected bool OpenElementButtonCommandCanExecute()
		{
			return !ViewData.Record.HasChanges;
		}

		protected void UpdateElementButtonItemsCount()
		{
			// Example: header "Orders" with a count of 3 gives "Orders (3)"; a null count gives
			// just "Orders".
			var title = Header ?? "";
			if (ElementButtonItemsCount != null)
			{
				title += $" ({ElementButtonItemsCount})";
			}

			OpenElementButtonLabel = title;
		}
	}
}
