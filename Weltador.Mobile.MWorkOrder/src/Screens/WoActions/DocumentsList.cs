/*
 * Tab listing documents for a work task, optionally narrowed to a task step. Build-up supplies the
 * event aggregator, list data and services to Initialize. While started it subscribes to
 * DocumentAddedEvent, and each event, like OnStart, reloads the list: the DocumentNavParam in
 * Arguments gives the work order sequence, whose work task details are fetched and passed with the
 * step sequence to the list data. Selecting a row opens EditDocument for that revision.
 */
using Android.OS;
using Android.Views;
using Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;
using WelriVio.Framework.UI;
using WelriVio.UI;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.UI.Services;
using Unity;
using Prism.Events;
using System;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Events.Events;

namespace Weltador.Mobile.MWorkOrder.Screens.WoActions
{
   public class DocumentsList : SummaryListTab<DocumentsListData, DocumentSummary>
    {
        private INavigationService _navigationService;
        private IExecutionInstanceHandler _executionInstanceHandler;
        private IEventAggregator _eventAggregator;
        private IDataHandler _dataHandler;
        private DocumentNavParam _navParam;
        private WorkTask _workTask;
        private long? _taskStepSeq;

        public override void OnCreate(Bundle savedInstanceState)
        {
            
            base.OnCreate(savedInstanceState);

            Resolver.BuildUp(this);

        }

        public override void OnStart()
        {
            base.OnStart();
            // Subscribing here and unsubscribing in OnStop keeps events from reloading a stopped
            // tab; Unsubscribe matches by the same method reference.
            _eventAggregator.GetEvent<DocumentAddedEvent>().Subscribe(OnDocumentAdded);
            
            LoadData();
          
        }

        public override void OnStop()
        {
            base.OnStop();
            _eventAggregator.GetEvent<DocumentAddedEvent>().Unsubscribe(OnDocumentAdded);
        }



        [InjectionMethod]
        public void Initialize(IEventAggregator eventAggregator, DocumentsListData listData,
            INavigationService navigationService, IUiController uiController, IDataHandler data, IExecutionInstanceHandler executionInstanceHandler)
        {

            base.Initialize(uiController);
            _eventAggregator = eventAggregator;
            _navigationService = navigationService;
            _executionInstanceHandler = executionInstanceHandler;
            _dataHandler = data;
            ListData = listData;
        }

        private void OnDocumentAdded(EventArgs obj)
        {
            LoadData();
        }

        /// <summary>
        /// Wrapper so void event handlers and lifecycle methods can start the async load.
        /// </summary>
        private async void LoadData()
        {
            await LoadDataAsync();
        }

        private async Task LoadDataAsync()
        {
            _navParam = NavigationHelper.GetNavigationParameter<DocumentNavParam>(Arguments);
            // Without a parameter nothing loads and _workTask keeps its last value.
            if (_navParam != null)
            {
                _workTask = await _dataHandler.GetWorkTaskDetailsAsync(_navParam.MobileWorkOrderSeq);
                _taskStepSeq = _navParam.TaskStepSeq;
                await ListData.LoadAsync(_workTask, _taskStepSeq);
            }
        }



        protected override void OnItemSelected(DocumentSummary item)
        {
            // Uses the _workTask and _taskStepSeq saved by the last load, so the step carries over
            // to the editor.
            var navParam = DocumentNavParam.FromDocumentRevision(_workTask.MobileWorkOrderSeq, _taskStepSeq, item.DocumentRevision);

            _navigationService.NavigateTo<EditDocument, DocumentNavParam>(navParam);
        }
    }
}
