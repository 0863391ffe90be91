/*
 * Holds a report control view model for an action page and forwards action navigation calls to the
 * ordinary page navigation handlers.
 */
using System.Collections.Generic;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Prism.Events;
using Windows.UI.Xaml.Navigation;
using Weltador.Mobile.MWorkOrder.Events.EventArguments;


namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.WoActions
{
	public class ReportViewViewModel : ExecutionInstanceViewModel, IReportViewViewModel
	{
		public IReportControlViewModel ReportControlViewModel { get; }

		public ReportViewViewModel(IWorkTaskContext workTaskContext, IEventAggregator eventAggregator, IReportControlViewModel reportControlViewModel)
				: base(workTaskContext, eventAggregator)
		{
			ReportControlViewModel = reportControlViewModel;
		}

		/// <summary>
		/// Overridden with an empty body and no call to base, so a change of execution instance
		/// does nothing on this page.
		/// </summary>
		protected override void OnExecutionInstanceChanged(WorkTaskChangedEventArgs e)
		{
		}

		public override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
		{
			base.OnNavigatedTo(e, state);
		}

		/// <summary>
		/// The action arguments are ignored; only the page navigation arguments and state reach
		/// OnNavigatedFrom, and OnActionNavigatedTo below does the same.
		/// </summary>
		public void OnActionNavigatedFrom(ActionNavigationEventArgs ae, NavigationEventArgs e, IDictionary<string, object> state)
		{
			OnNavigatedFrom(e, state);
		}

		public void OnActionNavigatedTo(ActionNavigationEventArgs ae, NavigationEventArgs e, IDictionary<string, object> state)
		{
			OnNavigatedTo(e, state);
		}

	}

}
