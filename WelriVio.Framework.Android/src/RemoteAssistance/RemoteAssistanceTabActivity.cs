/*
 * Hosts the remote assistance screen, with a contacts tab and a recents tab, and keeps missed-call
 * notifications in step with the recents tab. Opening from a remote assistance notification
 * preselects the recents tab and clears missed calls. Selecting that tab later clears them again.
 * Clearing reads a JSON map keyed by user from the app settings, cancels one notification per key,
 * then empties the stored value. The call history list reads the navigation parameter stored in
 * OnNavigatedTo when it places a call.
 */
using Android.App;
using Android.OS;

using AndroidX.Core.App;

using Google.Android.Material.Tabs;

using WelriVio.Framework.RemoteAssistance;
using WelriVio.Localization;
using WelriVio.RemoteAssistance;
using WelriVio.UI.Controls;
using WelriVio.UI.Navigation;
using WelriVio.Utility;

using Newtonsoft.Json;

using System.Collections.Generic;

namespace WelriVio.Framework.UI.RemoteAssistance
{
    [Activity(Label = "RemoteAssistance")]
    [Page(RemoteAssistanceCommandItem.PageName)]
    public class RemoteAssistanceTabActivity : UmaTabActivity, INavigatedTo, TabLayout.IOnTabSelectedListener
    {
        public RemoteAssistNavParam Parameter { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = Strings.RemoteAssistance;

            var notificationType = Intent.GetStringExtra("notification_type");
            if (!string.IsNullOrEmpty(notificationType) && notificationType.Equals("remote_assistance"))
            {
                // Index 1 is the recents tab, the second one added in SetupTabs.
                SelectedIndex = 1;
                ClearMissedCalls();
            }

            TabLayout.AddOnTabSelectedListener(this);
        }

        private void ClearMissedCalls()
        {
            var settings = AppDataSettings.Current;
            var missedCalls = settings.Get("missed_calls");
            if (!string.IsNullOrEmpty(missedCalls))
            {
                // The stored value maps each user key to an int. Only the keys are used here.
                var missedDictionary = JsonConvert.DeserializeObject<Dictionary<string, int>>(missedCalls);

                foreach (var user in missedDictionary.Keys)
                {
                    var notificationManager = NotificationManagerCompat.From(Android.App.Application.Context);
                    // The notification id is the key's hash, the id the notifications were posted under.
                    notificationManager?.Cancel(RemoteAssistanceNotifications.GetNotificationId(user)); // Dismiss app notification.
                }

                // Emptying the setting means a later call finds nothing and skips the loop.
                settings.Set("missed_calls", null);
            }
        }

        public override void SetupTabs()
        {
            AddTab<ContactsList>(Strings.Contacts, 0);
            AddTab<CallHistoryList>(Strings.Recents, 0);
        }


        public void OnNavigatedTo(NavigatedToArgs args)
        {
            Parameter = NavigationParameter.FromNavigationParameter<RemoteAssistNavParam>(args.Parameter);
        }

        public void OnTabReselected(TabLayout.Tab tab)
        {
        }

        public void OnTabSelected(TabLayout.Tab tab)
        {
            if (tab.Position == 1)
            {
                ClearMissedCalls();
            }
        }

        public void OnTabUnselected(TabLayout.Tab tab)
        {
        }
    }
}
