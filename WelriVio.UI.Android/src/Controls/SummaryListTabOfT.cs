using System.Threading.Tasks;
using Android.Views;
using WelriVio.UI.Filters;
using WelriVio.UI.Summaries;
using WelriVio.Utility;

namespace WelriVio.UI.Controls
{
	/// <summary>
	/// The base class for all of the tabs that include summaries.
	/// </summary>
	/// <remarks>
	/// <para>If you want to use this class directly, then you will typically need to provide the item type as a
	/// type parameter. (If you create a class derived from this one, then it may not be necessary or appropriate).</para>
	/// </remarks>
	/// <typeparam name="T">The type of item to display in the list.</typeparam>
	public class SummaryListTab<T> : ListTab<T>
		where T : class
	{
		#region Fields

		private ISummaryDefController _summaryDefController;
		private SummaryListAdapter<T> _adapter;
		private string _layoutName;

		#endregion // Fields

		#region Properties

		/// <summary>
		/// Gets the SummaryDef in effect for the list.
		/// </summary>
		public SummaryDef SummaryDef { get; private set; }

		#endregion // Properties

		#region Constructors

		internal SummaryListTab(ListImplementation<T> listImplementation)
			: base(listImplementation)
		{
			HasOptionsMenu = true;
		}

		/// <summary>
		/// Intializes a new instance of the <see cref="SummaryListTab{T}"/>.
		/// </summary>
		protected SummaryListTab()
			: this(new ListImplementation<T>())
		{
		}

		#endregion // Constructors

		#region Public Methods

		/// <summary>
		/// Perform initialization of the list. Must be called prior to the list being displayed.
		/// </summary>
		/// <param name="summaryDefController"></param>
		/// <param name="layoutName"></param>
		protected void Initialize(ISummaryDefController summaryDefController, string layoutName = null)
		{
			_summaryDefController = summaryDefController;
			// Design access follows the controller, so this must run before the list is shown or
			// the designer option will not reflect it.
			IsDesignAllowed = _summaryDefController.IsDesignerAllowed;

			// Initially, the orientation is unknown.
			summaryDefController.UpdateSummaryDefVariant(typeof(T), layoutName);
			SummaryDef = summaryDefController.GetSummaryDef(typeof(T), layoutName);

			_layoutName = layoutName;
			_adapter = new SummaryListAdapter<T>();
			_adapter.SummaryDef = SummaryDef;
			// Setting Adapter last means the list only sees an adapter whose SummaryDef is already
			// assigned.
			Adapter = _adapter;
		}

		protected virtual void UpdateLayout(Orientation? desiredOrientation = null)
		{
			// Before Initialize runs there is no adapter or controller, so layout updates are
			// ignored rather than dereferencing a null controller.
			if (_adapter != null && _adapter.SummaryDef != null)
			{
				_summaryDefController.UpdateSummaryDefVariant(typeof(T), _layoutName, desiredOrientation);
			}
		}

		/// <inheritdoc />
		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			// Menu items are inflated with the action bar's themed context, so they match the
			// toolbar theme rather than the fragment's.
			ListImplementation.OnCreateOptionsMenu(menu, this.Activity.SupportActionBar.ThemedContext);
		}

		/// <inheritdoc />
		public override void OnPrepareOptionsMenu(IMenu menu)
		{
			ListImplementation.OnPrepareOptionsMenu(menu);
		}

		/// <inheritdoc />
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			return ListImplementation.OnOptionsItemSelected(item);
		}

		#endregion // Public Methods

		#region Support Methods

		/// <inheritdoc />
		protected override async void OnDesignClicked()
		{
			// Being async void, any exception from the designer is raised on the UI context rather
			// than returned to the caller.
			await OpenSummaryDefDesigner();
		}

		protected virtual async Task<bool> OpenSummaryDefDesigner()
		{
			// Opening the designer without an initialized def would have nothing to edit, so it
			// reports false instead.
			if ((_adapter != null) && (_adapter.SummaryDef != null))
			{
				return await _summaryDefController.OpenSummaryDefDesigner(typeof(T), _layoutName);
			}


			return false;
		}

		#endregion // Methods


		#region Inner Classes

		/// <summary>
		/// Filter an object for this typed list.
		/// </summary>
		public class Filter : Filter<T>
		{
			public Filter(string label, System.Predicate<T> predicate)
				: base(label, predicate)
			{
			}
		}

		#endregion // Inner Classes
	}
}
