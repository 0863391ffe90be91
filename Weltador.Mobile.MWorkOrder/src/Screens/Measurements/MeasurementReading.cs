using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Services;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.Screens.Dialogs;
using WelriVio.Framework;
using WelriVio.UI.Forms;
using WelriVio.UI.Helpers;
using Unity;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Screens.Measurements
{
    /// <summary>
    /// Activity that renders the UI for the "Measurement Reading" page in its "non-tab"
    /// version; i.e. not in the New (Measurement) tab. 
    /// Screen is the reading screen which gets invoked from:
    /// - Folder tree -> OBJECT -> Measurement
    /// - Folder tree -> WORK ORDER MEASUREMENT -> operation measure
    /// 
    /// </summary>
    [Activity]
    public class MeasurementReading : FormActivity<MeasurementFormData>
    {
        IAppNavigationService _navigation;

        Button _markAsIncorrectButton;

        View _formView;

        /// <summary>
        /// Called when the activity is first created.
        /// Set the content view and initialize dependency injection.
        /// </summary>
        /// <param name="savedInstanceState">Data containing the instance state.</param>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _formView = LayoutInflater.From(BaseContext).Inflate(Resource.Layout.MeasurementForm, null);

            SetContentView(_formView);

            Resolver.BuildUp(this);
        }

        [InjectionMethod]
        public void Initialize(IAppNavigationService navigation)
        {
            _navigation = navigation;
        }

        private void SetupUI(ViewGroup parent)
        {
        _markAsIncorrectButton = new Button(parent.Context)
            {
                Text = Localisation.Properties.Resources.MarkAsIncorrect
            };

            // The handler is async void, so a failure in MarkAsIncorrectMeasurement is not
            // observed here; the button is hidden and the screen left only when the call returns
            // true, otherwise the user stays on the reading.
            _markAsIncorrectButton.Click += async (object sender, System.EventArgs e) =>
            {
                var response = await FormData.MarkAsIncorrectMeasurement();

                if(response)
                {
                    _markAsIncorrectButton.Visibility = ViewStates.Gone;
                    _navigation.GoBack();
                }

            };

            // Visibility is taken once, after the existing measurement has loaded; it is not
            // refreshed if ShowMarkAsIncorrect changes later.
            _markAsIncorrectButton.Visibility = FormData.ShowMarkAsIncorrect ? ViewStates.Visible : ViewStates.Gone;
            parent.AddView(_markAsIncorrectButton);
        }

       /// <summary>
       /// Runs during Resolver.BuildUp in OnCreate, after the layout is inflated, so _formView is
       /// already set when formContent is looked up.
       /// </summary>
       [InjectionMethod]
        public async void Initialize()
        {
            var param = NavigationHelper.GetNavigationParameter<MeasurementNavParam>(Intent);
            FormData = Resolver.Resolve<MeasurementFormData>();
            // Must finish before the popup and the extra button are set up, since both read from
            // the loaded FormData; as async void, OnCreate returns before this completes.
            await FormData.LoadExistingMeasurementAsync(param.ValueSeq, param.TestPntSeq, param.MeterId);

            if (FormData.MeasurementNotePopup is IAndroidPopup popup)
            {
                popup.Initialize(this);
            }

            // If the layout has no formContent group, the mark-as-incorrect button is never added.
            var formContent = _formView.FindViewById(Resource.Id.formContent) as ViewGroup;
            if (formContent != null)
            {
                SetupUI(formContent);
            }
        }
    }
}
