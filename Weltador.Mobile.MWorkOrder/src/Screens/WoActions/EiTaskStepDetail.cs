/*
 * Android screen that shows the detail form for one task step of a mobile work order. When the
 * activity is created it loads its layout, then has the Unity container call Initialize, which
 * stores the injected services, builds the TaskStepFormData and starts loading the step named by
 * the intent's navigation parameter. A map is then opened whenever the form reports a
 * latitude/longitude activation.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Forms;
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Services;
using WelriVio.Framework;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.Utility;
using WelriVio.UI.Services;
using WelriVio.UI.Helpers;
using Android.Content;
using Unity;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Events.Events;
using IToastService = Weltador.Mobile.MWorkOrder.Core.Services.IToastService;

namespace Weltador.Mobile.MWorkOrder.Screens.WoActions
{
    [Activity]
    public class EiTaskStepDetail : FormActivity<TaskStepFormData>
    {
        /// <summary>
        /// Injected services, assigned only in Initialize.
        /// </summary>
        private IDataHandler _dataHandler;
        private IUiController _uiController;
        private IUpdateHandler _updateHandler;
        private IMeasurementsHandler _measurementHandler;
        private IUser _user;
        private IMeasurementNotePopup _popup;
        private IAppPermissions _permissions;
        private IDialogService _dialogService;
        private IAppNavigationService _navigation;
        private IAppLookupService _lookupService;
        private IToastService _toast;
        private IWizardDialogService _wizardDialogService;
        private ITaskStepsHandler _taskStepsHandler;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.FormWoEiStepDetail);
            // Unity's BuildUp runs the InjectionMethod Initialize, which creates FormData, so the
            // LatLngActivated subscription below must come after this call.
            Resolver.BuildUp(this);
            FormData.LatLngActivated += (sender, args) => AppLauncher.OpenMap(this, null, args.Latitude, args.Longitude);
        }

        [InjectionMethod]
        public void Initialize(IDataHandler data, IUiController uiController, IUpdateHandler update, IUser user, IMeasurementNotePopup popup, IMeasurementsHandler measurementHandler, IAppLookupService lookupService, IAppPermissions permissions, IDialogService dialog, IToastService toast, IAppNavigationService navigation, IWizardDialogService wizardDialogService, ITaskStepsHandler taskStepsHandler)
        {
            _dataHandler = data;
            _uiController = uiController;
            _updateHandler = update;
            _measurementHandler = measurementHandler;
            _user = user;
            _popup = popup;
            _permissions = permissions;
            _dialogService = dialog;
            _navigation = navigation;
            _toast = toast;
            _lookupService = lookupService;
            _wizardDialogService = wizardDialogService;
            _taskStepsHandler = taskStepsHandler;

            // The form data gets a subset of the injected services; it replaces any FormData the
            // base class held before.
            this.FormData = new TaskStepFormData(_dataHandler, _uiController, _updateHandler, _permissions, _navigation, _wizardDialogService, _user, _taskStepsHandler);

            // Reads the TaskStepsNavParam carried by the launching Intent.
            var args = NavigationHelper.GetNavigationParameter<TaskStepsNavParam>(this.Intent);

            // Without a navigation parameter no step is loaded and the form keeps its initial
            // state.
            if (args != null)
            {
                // The call's result is not awaited, so Initialize returns before the step data
                // arrives. The filtered sequence list is passed along with the step and work order
                // sequences.
                FormData.LoadTaskStepAsync(args.TaskStepSeq, args.MobileWorkOrderSeq, args.FilteredTaskStepSeqs);
            }            
        }
    }
}
