/*
 * Shows the media details form in an activity that handles rotation and screen size changes itself
 * instead of being recreated. On creation it resolves a new MediaFormData unless one was restored.
 * While started, it marks the form active and keeps the activity title in step with FormTitleText.
 * Navigation then loads the form from a MediaNavParam, except when a form that is already loaded
 * is reached again through a mode other than New or Refresh.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using WelriVio.Framework.UI.Pages;
using WelriVio.UI.Navigation;
using System.ComponentModel;

namespace WelriVio.Framework.UI.Attachments
{
    [WelriVio.UI.Navigation.Page("MediaDetails")]
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.ScreenLayout, Label = "Media")]
    public sealed class MediaDetailsActivity : SessionFormActivity<MediaFormData>, INavigatedTo
    {
        /// <summary>
        /// Set for a restored form or once a load has finished. OnNavigatedTo uses it so that a
        /// return through Back keeps the current contents.
        /// </summary>
        private bool _hasLoaded;

        protected override void OnCreateWithSession(Bundle savedInstanceState)
        {
            base.OnCreateWithSession(savedInstanceState);

            SetContentView(Resource.Layout.BasicForm);

            // Unlike documents, media forms also navigate back after cancel and delete.
            if (!RestoredFormData)
            {
                FormData = Resolver.Resolve<MediaFormData>();
                FormData.NavigateBackOnSave = true;
                FormData.NavigateBackOnCancel = true;
                FormData.NavigateBackOnDelete = true;
            }
            else
            {
                _hasLoaded = true;
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Title updates only while started; the handler is removed again in OnStop.
            FormData.PropertyChanged += FormData_PropertyChanged;
            FormData.IsActive = true;

            // Sets the title now, because the handler only reacts to changes made after this
            // point.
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
            // First arrival, New and Refresh reload from the navigation parameter; other modes
            // keep the loaded state.
            if (!_hasLoaded || args.NavigationMode == NavigationMode.New || args.NavigationMode == NavigationMode.Refresh)
            {
                var param = NavigationParameter.FromNavigationParameter<MediaNavParam>(args.Parameter);
                await FormData.Load(param);
            }
            // Also set when no load ran. After an awaited load it is set only once the load
            // completes, so a load that throws leaves it false.
            _hasLoaded = true;
        }
    }
}
