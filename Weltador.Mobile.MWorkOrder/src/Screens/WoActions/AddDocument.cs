/*
 * Presents a form tab for adding a new document revision to a work task. Services are injected
 * from the constructor, so Initialize has already built FormData before OnCreate runs. OnCreate
 * then finds the work task through whichever navigation parameter the tab was opened with and
 * loads a blank revision for it into the form.
 */
using System;
using Android.OS;
using Android.Views;
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Services;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.UI.Services;
using Unity;
using Prism.Events;
using IToastService = Weltador.Mobile.MWorkOrder.Core.Services.IToastService;

namespace Weltador.Mobile.MWorkOrder.Screens.WoActions
{
    public class AddDocument : FormTab<DocumentsFormData>
    {
        private IDataHandler _dataHandler;
        private IUiController _uiController;
        private IUpdateHandler _updateHandler;
        private IAppPermissions _permissions;
        private IAppNavigationService _navigation;
        private IAppLookupService _lookupService;
        private IToastService _toast;
        private IDocumentHandler _documentHandler;
        private IDialogService _dialog;
        private IExecutionInstanceHandler _executionInstanceHandler;
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Holds the task the form was loaded for, and stays null when neither navigation parameter
        /// is present.
        /// </summary>
        private Data.Models.WorkTask _workTask;

        public AddDocument()
        {
            // BuildUp calls Initialize during construction, which is why OnCreate can use the
            // handlers and FormData without checking them first.
            Resolver.BuildUp(this);
        }

        /// <summary>
        /// Because this is async void, the framework does not wait for the load, so the view may be
        /// created before FormData holds the new revision.
        /// </summary>
        public override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            //get the execution instances navparam
            var navParam = NavigationHelper.GetNavigationParameter<ExecutionInstancesDocumentNavParam>(Arguments);

            // Get the work order id
            var nav = NavigationHelper.GetNavigationParameter<DocumentNavParam>(this.Arguments);

            // The execution-instance parameter is checked first and wins when both are present;
            // when neither is present, nothing is loaded and the form stays empty.
            if (navParam != null)
            {
                // The task is looked up by its full key here, while the other branch fetches it by
                // work order sequence alone.
                _workTask = await _executionInstanceHandler.GetWorkTaskByKey(navParam.ExecutionInstancesNavParam.SelectedWorkTaskKey);

                // A null task step is passed here because the execution-instance parameter carries
                // no step.
                await this.FormData.LoadNewDocumentRevisionAsync(_workTask, null);
            }
            else if (nav != null)
            {
                // Get the work task
                _workTask = await _dataHandler.GetWorkTaskDetailsAsync(nav.MobileWorkOrderSeq);

                // The step sequence from the parameter is passed through unchanged.
                await this.FormData.LoadNewDocumentRevisionAsync(_workTask, nav.TaskStepSeq);
            }
        }

        public override View OnCreateTabView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.Form, container, false);
        }

        /// <summary>
        /// The injection runs once from the constructor's BuildUp; every service except the
        /// execution-instance handler is also handed to the DocumentsFormData built below.
        /// </summary>
        [InjectionMethod]
        public void Initialize(IEventAggregator eventAggregator, IDataHandler data, IUiController uiController, IUpdateHandler update, IAppLookupService lookupService, IAppPermissions permissions, IToastService toast, IAppNavigationService navigation, IDocumentHandler documentHandler, IDialogService dialog, IExecutionInstanceHandler executionInstanceHandler)
        {
            _eventAggregator = eventAggregator;
            _dataHandler = data;
            _uiController = uiController;
            _updateHandler = update;
            _permissions = permissions;
            _navigation = navigation;
            _lookupService = lookupService;
            _toast = toast;
            _documentHandler = documentHandler;
            _executionInstanceHandler = executionInstanceHandler;
            _dialog = dialog;

            // Built by hand rather than resolved, so this tab gets its own form data instance.
            FormData = new DocumentsFormData(_eventAggregator, _dataHandler, _updateHandler, _lookupService, _uiController, _permissions, _documentHandler,_dialog,_toast,_navigation);

            // ReloadOnSave is set here so a saved document leaves the form ready for another new
            // entry.
            FormData.ReloadOnSave = true;
        }
    }
}
