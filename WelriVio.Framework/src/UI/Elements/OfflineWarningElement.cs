/*
 * Markdown element that shows a fixed warning text in the warning colour. It is visible only when
 * the offline checker reports that the page's data source, command groups or element content would
 * fail offline. Each data-source change starts an async recheck that is added to the page's
 * background tasks. When the recheck finishes, its result is stored and DataChanged is called.
 */
using WelriVio.AppData;
using WelriVio.Framework.UI.Elements.Markdown;
using WelriVio.Localization;
using WelriVio.Metadata.Cpi;
using System.Collections.Generic;
using System.Threading.Tasks;
using WelriVio.Utility;

namespace WelriVio.Framework.UI.Elements
{
	public sealed class OfflineWarningElement : MarkdownElementBase
	{
		private IReadOnlyList<CpiCommandGroup> _commandGroups;
		private IReadOnlyList<CpiElementContent> _elementsContent;
		private readonly IOfflineChecker _offlineChecker;
		private bool _showMessage;
		protected override BindingType BindingPropertyType => BindingType.None;
		public IReadOnlyList<CpiCommandGroup> CommandGroups
		{
			get => _commandGroups;
			set => SetProperty(ref _commandGroups, value);
		}

		public IReadOnlyList<CpiElementContent> ElementContent
		{
			get => _elementsContent;
			set => SetProperty(ref _elementsContent, value);
		}
		
		public OfflineWarningElement(IOfflineChecker offlineChecker) 
		{
			_offlineChecker = offlineChecker;
			AlwaysLoad = true;
		}

		protected override bool OnLoad()
		{
			Markdown.Color = Utility.UmaColors.Warning;
			Markdown.Text = Strings.DeviceOfflineFeaturesUnavailable;
			return true;
		}

		protected override void OnDataSourceChanged() 
		{
			base.OnDataSourceChanged();
			var task = UpdateVisibilityAsync();
			PageData.BackgroundTasks.Add(task);
		}

		private async Task UpdateVisibilityAsync()
		{
			// When PageData is null, a null data source is passed to the checker.
			var showMessage = await _offlineChecker.WillFailAsOffline(PageData?.DataSource, CommandGroups, ElementContent);
			_showMessage = showMessage;
			DataChanged();
		}

		protected override bool CalculateIsVisible()
		{
			// This stays false until the first check completes.
			return _showMessage;
		}
	}
}
