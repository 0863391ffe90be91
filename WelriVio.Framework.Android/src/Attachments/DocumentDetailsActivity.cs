/*
 * Activity that shows one document's details on the basic form layout. On a fresh creation it
 * resolves a new DocumentFormData that navigates back on save. When form data was restored
 * instead, it marks itself loaded so the next navigation does not reload the data. Between OnStart
 * and OnStop the form is active, and changes to its title flow into the activity title.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using WelriVio.Framework.UI.Pages;
using WelriVio.UI.Navigation;
using System.ComponentModel;

namespace WelriVio.Framework.UI.Attachments
{
    [WelriVio.UI.Navigation.Page("DocumentDetails")]
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.ScreenLayout, Label = "Document")]
    public sealed class DocumentDetailsActivity : SessionFormActivity<DocumentFormData>, INavigatedTo
    {
        private bool _hasLoaded;

        protected override void OnCreateWithSession(Bundle savedInstanceState)
        {
            base.OnCreateWithSession(savedInstanceState);

            SetContentView(Resource.Layout.BasicForm);

            if (!RestoredFormData)
            {
                FormData = Resolver.Resolve<DocumentFormData>();
                FormData.NavigateBackOnSave = true;
            }
            else
            {
                _hasLoaded = true;
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Subscribed here and removed in OnStop, so the two must stay paired. The title is
            // refreshed once here because changes made while stopped were not heard.
            FormData.PropertyChanged += FormData_PropertyChanged;
            FormData.IsActive = true;

            UpdateTitle();
        }

        protected override void OnStop()
        {
            FormData.IsActive = false;
            FormData.PropertyChanged -= FormData_PropertyChanged;

            base.OnStop();
        }

        private void FormData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FormData.FormTitleText))
            {
                UpdateTitle();
            }
        }

        private void UpdateTitle()
        {
            Title = FormData.FormTitleText;
        }

        public async void OnNavigatedTo(NavigatedToArgs args)
        {
            // Loads on the first navigation, or whenever the mode is New or Refresh. Any other
            // mode keeps the data that is already loaded.
            if (!_hasLoaded || args.NavigationMode == NavigationMode.New || args.NavigationMode == NavigationMode.Refresh)
            {
                var param = NavigationParameter.FromNavigationParameter<DocumentNavParam>(args.Parameter);
                await FormData.Load(param);
            }
            // Set even when no load ran, so later navigations follow the mode check alone.
            _hasLoaded = true;
        }
    }
}
