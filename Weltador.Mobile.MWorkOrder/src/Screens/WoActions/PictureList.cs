/*
 * Shows the pictures of the work task named in the fragment arguments and reloads them whenever a
 * picture is added. OnCreate builds the tab up through the container. Because Initialize is a
 * Unity injection method, that call supplies the list data, form data, UI controller, data
 * handler, navigation service and event aggregator. OnStart subscribes to PictureAddedEvent and
 * loads once straight away, and OnStop drops the subscription. Each load fetches the work task,
 * keeps it in _workTask and fills ListData from it. Choosing an item navigates using the work task
 * from the latest finished load.
 */
using System;
using Android.OS;
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;
using WelriVio.Framework.UI;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using Unity;
using Prism.Events;
using Weltador.Mobile.MWorkOrder.Events.Events;

namespace Weltador.Mobile.MWorkOrder.Screens.WoActions
{
    /// <summary>
    /// The pictures of the selected work task; choosing one opens it.
    /// </summary>
    public class PictureList : SummaryListTab<PicturesListData, PictureSummary>
    {
        private IDataHandler _dataHandler;
        private IAppNavigationService _appNavigationService;
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Null until the first load completes, then replaced on each reload; OnItemSelected reads
        /// it without a check.
        /// </summary>
        private WorkTask _workTask;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Resolver.BuildUp(this);
        }

        /// <summary>
        /// Links the form data to the list data before the list is handed to the tab.
        /// </summary>
        [InjectionMethod]
        public void Initialize(PicturesListData listData, PictureFormData formData, IUiController uiController, IDataHandler dataHandler, IAppNavigationService appNavigationService, IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            listData.RelatedFormData = formData;
            base.Initialize(uiController);
            _dataHandler = dataHandler;
            _appNavigationService = appNavigationService;
            ListData = listData;
        }

        public override void OnStart()
        {
            base.OnStart();
            // A picture saved in the Add tab is announced with PictureAddedEvent.
            _eventAggregator.GetEvent<PictureAddedEvent>().Subscribe(OnPictureAdded);
            // Called with null to fill the list at once, since the event only fires for later
            // additions; the handler ignores its argument.
            OnPictureAdded(null);
        }

        public override void OnStop()
        {
            base.OnStop();
            // Pairs with the subscribe in OnStart, so each start adds one subscription and a
            // stopped tab does not reload.
            _eventAggregator.GetEvent<PictureAddedEvent>().Unsubscribe(OnPictureAdded);
        }

        /// <summary>
        /// Runs as async void, so OnStart and the event publisher return before the task is fetched
        /// and the list loaded.
        /// </summary>
        private async void OnPictureAdded(EventArgs args)
        {
            var navParam = NavigationHelper.GetNavigationParameter<ExecutionInstancesNavParam>(Arguments);
            _workTask = await _dataHandler.GetWorkTaskDetailsAsync(navParam.SelectedWorkTaskKey.MobileWorkOrderSeq);
            await ListData.LoadAsync(_workTask);
        }

        protected override void OnItemSelected(PictureSummary item)
        {
            // The picture screen loads the work task by its mobile work order, which FromWorkTask hands on.
            _appNavigationService.NavigateToPicture(PictureNavParam.FromWorkTask(_workTask, item.Picture.SeqNo, item.Picture.TaskStepSeq));
        }
    }
}
