/*
 * Shows users and groups in a list tab and opens the outgoing call screen when one is tapped.
 * Initialize runs when Resolver.BuildUp is called in OnCreate, and it sets ListData and Adapter.
 * OnCreateTabView then attaches that adapter to the inflated list. OnResume and OnPause turn the
 * data source's IsActive flag on and off, so it is set only while the tab is in the foreground.
 * OnItemSelected checks that the service is online, that permissions are granted and the contact
 * it is given, then passes the contact's id, name and any group details to the call screen as
 * intent extras. The nested adapter builds each row in code from an availability bar, a type icon
 * and the contact text.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using AndroidX.AppCompat.Widget;

using WelriVio.Framework.App;
using WelriVio.Framework.RemoteAssistance;
using WelriVio.RemoteAssistance;
using WelriVio.Localization;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.UI.Icons;
using WelriVio.UI.Images;
using WelriVio.UI.Services;
using WelriVio.Utility;

using Unity;

using UmaColors = WelriVio.Utility.UmaColors;
using UmaImageView = WelriVio.UI.Images.UmaImageView;

namespace WelriVio.Framework.UI.RemoteAssistance
{
    /// <summary>
    /// Contacts tab listing users and groups with their availability. Tapping a contact that is not
    /// offline starts a call.
    /// </summary>
    public class ContactsList : ListTab<ContactsListData, ContactItem>
    {
        private IDialogService _dialogService;

        /// <summary>
        /// Resolver.BuildUp in OnCreate calls this method. ListData is assigned before the adapter
        /// is built because the adapter is created from ListData.Items.
        /// </summary>
        [InjectionMethod]
        public void Initialize(ContactsListData contactsListData, IDialogService dialogService)
        {
            ListData = contactsListData;
            Adapter = new ContactsAdapter(ListData.Items);
            _dialogService = dialogService;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Resolver.BuildUp(this);
            // Permissions are requested when the tab is created, so the check in OnItemSelected
            // normally passes by the time a contact is tapped.
            DevicePermissions.TryGetMultiplePermissions(Activity, RemoteAssistancePermissions.Permissions);
        }

        public override View OnCreateTabView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.SyncMonitorTransactions, container, false);

            // The inflated layout must contain a ListView with the id List. The adapter attached
            // here already exists because OnCreate runs before this method.
            ListView = view.FindViewById<ListView>(Resource.Id.List);
            ListView.Adapter = Adapter;

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            ListData.IsActive = true;
        }

        public override void OnPause()
        {
            base.OnPause();
            ListData.IsActive = false;
        }

        /// <summary>
        /// The checks run in this order: service resolved and online, permissions granted, then a
        /// contact that is not do-not-disturb. Only the offline branch awaits its alert; the
        /// permission alert is not awaited.
        /// </summary>
        protected override async void OnItemSelected(ContactItem item)
        {
            base.OnItemSelected(item);

            // A service that cannot be resolved leaves svc null, and that case takes the same
            // offline branch as a service that is not online.
            var svc = Resolver.TryResolve<IRemoteAssistanceService>(out var resolved) ? resolved : null;
            if (svc != null && svc.IsOnline)
            {
                if (DevicePermissions.PermissionGranted(RemoteAssistancePermissions.Permissions))
                {
                    // Contacts marked do-not-disturb are ignored without any message.
                    if (item != null && item.AvailabilityDb != RemoteAssistAvailability.DoNotDisturb)
                    {
                        var intent = new Intent(Activity, typeof(OutgoingCallActivity));
                        intent.PutExtra("Id", item.Id);
                        intent.PutExtra("FullName", item.FullName);
                        // The business record extras are added only when the hosting activity is a
                        // RemoteAssistanceTabActivity and it received a navigation parameter.
                        if (Activity is RemoteAssistanceTabActivity activity && activity.Parameter != null)
                        {
                            intent.PutExtra("RefUrl", activity.Parameter.RefUrl);
                            intent.PutExtra("LuName", activity.Parameter.LuName);
                            intent.PutExtra("KeyRef", activity.Parameter.KeyRef);
                        }
                        // Group contacts add the group flag and the number of active members for
                        // the call screen.
                        if (item.ContactTypeDb == RemoteAssistContactType.Group)
                        {
                            intent.PutExtra("GroupCall", true);
                            intent.PutExtra("ActiveUserCount", item.ActiveUserCount);
                        }
                        StartActivity(intent);
                    }
                }
                else
                {
                    _dialogService?.Alert(Strings.PermissionRequired, Strings.RemoteAssistancePermissionMessage);
                }
            }
            else
            {
                await _dialogService?.Alert(Strings.Offline, Strings.YouMustBeOnline);
            }
        }

        private class ContactsAdapter : ListAdapter<ContactItem>
        {
            private readonly ViewableCollection<ContactItem> _data;

            public ContactsAdapter(ViewableCollection<ContactItem> data)
            {
                _data = data;
            }

            /// <summary>
            /// GetView below is overridden and builds every row, so this per-item hook just returns
            /// convertView unchanged.
            /// </summary>
            public override View GetItemView(ContactItem contactItem, View convertView, ViewGroup parent, int itemPosition)
            {
                return convertView;
            }

            /// <summary>
            /// Each call reads the entry at position and rebinds all three children, whether the
            /// row is new or recycled.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                // Child order is availability bar, type icon, then name. The GetChildAt indexes
                // below depend on it.
                var item = _data?[position];
                var itemView = convertView as LinearLayout;
                // A new row is built when convertView is null or is not a LinearLayout. Otherwise
                // the recycled row and its children are reused.
                if (itemView == null)
                {
                    itemView = new LinearLayout(parent.Context)
                    {
                        Orientation = Android.Widget.Orientation.Horizontal,
                        LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
                        { Gravity = GravityFlags.CenterVertical }
                    };
                    itemView.AddView(new UmaImageView(parent.Context));
                    itemView.AddView(new UmaImageView(parent.Context));
                    itemView.AddView(new TextView(parent.Context, null, Resource.Attribute.textAppearanceListItem));
                }

                var opMarker = itemView.GetChildAt(0) as UmaImageView;
                // The bar's existing layout parameters are changed in place and then reassigned so
                // the new size applies. The sizes are raw pixels and are not scaled for screen
                // density.
                var opParams = opMarker.LayoutParameters as LinearLayout.LayoutParams;
                // The 20 by 140 pixel bar is the availability marker.
                opParams.Height = 140;
                opParams.Width = 20;
                opParams.Gravity = GravityFlags.CenterVertical;
                opMarker.LayoutParameters = opParams;
                // Only DoNotDisturb (red) and Available (green) set a colour. Any other availability leaves the
                // background from the row's earlier use.
                switch (item.AvailabilityDb)
                {
                    case RemoteAssistAvailability.DoNotDisturb:
                        opMarker.SetBackgroundColor(UmaColors.WeltadorRed.ToUIColor());
                        break;
                    case RemoteAssistAvailability.Available:
                        opMarker.SetBackgroundColor(UmaColors.WeltadorGreen.ToUIColor());
                        break;
                }

                var img = itemView.GetChildAt(1) as UmaImageView;
                // The icon gets fresh 60 by 60 pixel parameters with 40 pixel margins on every
                // bind, including recycled rows, and none of these values are scaled for density.
                var imgParams = new LinearLayout.LayoutParams(60, 60)
                { Gravity = GravityFlags.CenterVertical };
                imgParams.SetMargins(40, 40, 40, 40);
                img.LayoutParameters = imgParams;
                // Any contact type other than User, including Group, gets the people icon.
                img.Image = item.ContactTypeDb == RemoteAssistContactType.User ? IconUtils.User : IconUtils.People;

                var txt = itemView.GetChildAt(2) as TextView;
                // The text view keeps the layout parameters it received when it was added. Only
                // its gravity is changed, and the parameters are reassigned so the change takes
                // effect.
                var layoutParams = txt.LayoutParameters as LinearLayout.LayoutParams;
                layoutParams.Gravity = GravityFlags.CenterVertical;
                txt.LayoutParameters = layoutParams;
                // Example: a contact with FullName "Ann Lee" and Id "ALEE" is shown as "Ann Lee
                // (ALEE)".
                txt.Text = $@"{item.FullName} ({item.Id})";

                return itemView;
            }
        }
    }
}
