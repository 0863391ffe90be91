/*
 * Shows the remote-assistance Contacts and Recents tabs and clears missed calls when Recents is
 * opened. Being launched from the missed-call notification (extra "notification_type" set to
 * "remote_assistance") preselects Recents and clears at once. Choosing that tab later clears
 * again. Clearing reads the "missed_calls" JSON map of caller id to count that
 * RemoteAssistanceNotifications keeps, and cancels each caller's notification.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Google.Android.Material.Tabs;
using WelriVio.AppData.Online;
using WelriVio.Framework;
using WelriVio.Framework.RemoteAssistance;
using WelriVio.Localization;
using WelriVio.UI;
using WelriVio.UI.Controls;
using WelriVio.UI.Navigation;
using WelriVio.Utility;
using Newtonsoft.Json;
using TabLayout = Google.Android.Material.Tabs.TabLayout;

namespace WelriVio.RemoteAssistance
{
    [Activity(Label = "RemoteAssistance")]

    public class RemoteAssistanceTabActivity : UmaTabActivity, INavigatedTo, TabLayout.IOnTabSelectedListener
    {
        public RemoteAssistNavParam Parameter { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
           
            Title = Strings.RemoteAssistance;

            var type = Intent.GetStringExtra("notification_type");
            if (!string.IsNullOrEmpty(type) && type.Equals("remote_assistance"))
            {
                // Index 1 is Recents, the second tab added in SetupTabs.
                SelectedIndex = 1;
                ClearMissedCalls();
            }

            TabLayout.AddOnTabSelectedListener(this);
        }

        private void ClearMissedCalls()
        {
            var settings = AppDataSettings.Current;
            var mcJson = settings.Get("missed_calls");
            if (!string.IsNullOrEmpty(mcJson))
            {
                var missedCalls = JsonConvert.DeserializeObject<Dictionary<string, int>>(mcJson);
                // Each key is a caller id; hashing it with GetNotificationId gives the same id the
                // notification was posted with, even after a restart.
                var ids = missedCalls.Keys;
                foreach (var id in ids)
                {
                    if (GetSystemService(Context.NotificationService) is NotificationManager manager)
                        manager.Cancel(RemoteAssistanceNotifications.GetNotificationId(id));
                }
                // Resetting the setting makes a caller's next missed call count from one again,
                // titled with the singular string.
                settings.Set("missed_calls", null);
            }
        }

        public override void SetupTabs()
        {
            AddTab<ContactsList>(Strings.Contacts);
            AddTab<CallHistoryList>(Strings.Recents);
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
            // Position 1 is Recents, following the order in SetupTabs.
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
