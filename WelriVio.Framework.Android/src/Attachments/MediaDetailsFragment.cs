/*
 * Fragment that shows a media details form taken from the given page, with the activity title
 * following the form's title. It is retained, subscribes to the form's PropertyChanged in the
 * constructor and unsubscribes in OnDestroy. It marks the form active only between OnStart and
 * OnStop. Each FormData use other than the title handler checks for null; the handler is
 * subscribed only when FormData is not null.
 */
using System;
using Android.OS;
using Android.Views;
using WelriVio.Framework.UI.Pages;
using WelriVio.Localization;
using WelriVio.UI.Controls;
using WelriVio.UI.Navigation;
using System.ComponentModel;

namespace WelriVio.Framework.UI.Attachments
{
    public class MediaDetailsFragment : FormFragment<MediaFormData>, INavigatedTo
    {
        private bool _hasLoaded;
        public override string Title => FormData?.FormTitleText;

        public MediaDetailsFragment(MediaDetailPage page)
        {
            // Retention keeps this instance, along with its subscription and _hasLoaded, across
            // activity recreation.
            RetainInstance = true;
            FormData = page.FormData;
            if (FormData != null)
            {
                FormData.PropertyChanged += FormData_PropertyChanged;
            }
        }

        private void FormData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Title changes that arrive while no activity is attached are dropped. OnCreateView
            // sets the title again when the view is rebuilt.
            if (e.PropertyName == nameof(FormData.FormTitleText) && Activity != null)
            {
                Activity.Title = FormData.FormTitleText;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Activity.Title = FormData?.FormTitleText;
            return inflater.Inflate(Resource.Layout.BasicForm, container, false);
        }

        public override void OnStart()
        {
            base.OnStart();

            if (FormData != null)
            {
                FormData.IsActive = true;
            }
        }

        public override void OnStop()
        {
            if (FormData != null)
            {
                FormData.IsActive = false;
            }

            base.OnStop();
        }

        public override void OnDestroy()
        {
            if (FormData != null)
            {
                FormData.PropertyChanged -= FormData_PropertyChanged;
            }
            base.OnDestroy();
        }

        public async void OnNavigatedTo(NavigatedToArgs args)
        {
            // Only the first navigation or a New navigation loads. Refresh and other modes keep
            // the current data.
            if (!_hasLoaded || args.NavigationMode == WelriVio.UI.Navigation.NavigationMode.New)
            {
                var param = NavigationParameter.FromNavigationParameter<MediaNavParam>(args.Parameter);
                // Skipped when FormData is null.
                if (FormData != null)
                {
                    await FormData.Load(param);
                }
            }
            // Set even when FormData is null, so a later navigation that is not New does not try
            // to load.
            _hasLoaded = true;
        }
    }
}
