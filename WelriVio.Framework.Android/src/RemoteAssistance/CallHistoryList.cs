/*
 * Shows the signed-in user's call history as a tab list and turns a tapped entry into an outgoing
 * call. Unity runs Initialize when OnCreate calls Resolver.BuildUp. Initialize stores the current
 * user name and builds the adapter over ListData.Items, so it must run before the tab view gives
 * that adapter to the list. Each row and each tap compare the entry's sender and receiver ids with
 * that user name to decide the call direction and whom to call back. Resume and pause toggle
 * ListData.IsActive, so the data is marked active only while the tab is visible.
 */
using System.Collections.Generic;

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
    public class CallHistoryList : ListTab<CallHistoryListData, CallHistoryItem>
    {
        private string _currentUser;
        private IDialogService _dialogService;

        /// <summary>
        /// The adapter gets the same user name that OnItemSelected compares against, so the row
        /// icons and the tap behaviour agree on which calls were placed and which were received.
        /// </summary>
        [InjectionMethod]
        public void Initialize(CallHistoryListData contactsListData, ITouchApp app, IDialogService dialogService)
        {
            _currentUser = app.CurrentAccount.UserName;
            _dialogService = dialogService;
            ListData = contactsListData;
            Adapter = new CallHistoryAdapter(Context, ListData.Items, _currentUser);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Injects dependencies into this existing fragment, which runs Initialize. Without
            // this call, ListData and Adapter are still unset when the tab view is created.
            Resolver.BuildUp(this);
        }

        public override View OnCreateTabView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.SyncMonitorTransactions, container, false);

            ListView = view.FindViewById<ListView>(Resource.Id.List);
            ListView.Adapter = Adapter;

            return view;
        }
        public override void OnResume()
        {
            base.OnResume();
            // Set here and cleared in OnPause, so IsActive is true only between resume and pause.
            ListData.IsActive = true;
        }

        public override void OnPause()
        {
            base.OnPause();
            ListData.IsActive = false;
        }

        /// <summary>
        /// A tap starts a call only when the remote assistance service resolves, reports online,
        /// and has every permission in RemoteAssistancePermissions granted. If permissions are
        /// missing, a permission alert is shown. If the service is missing or offline, an offline
        /// alert is shown.
        /// </summary>
        protected override async void OnItemSelected(CallHistoryItem item)
        {
            base.OnItemSelected(item);

            // TryResolve returns false instead of throwing when no service is registered. A
            // missing service is then handled the same way as an offline one.
            var svc = Resolver.TryResolve<IRemoteAssistanceService>(out var resolved) ? resolved : null;
            if (svc != null && svc.IsOnline)
            {
                if (DevicePermissions.PermissionGranted(RemoteAssistancePermissions.Permissions))
                {
                    if (item != null)
                    {
                        string id = null;
                        string fullname = null;
                        // A received entry calls back the sender, and a placed entry calls the
                        // receiver. Example: with current user "A", an entry from "B" to "A" gives
                        // id "B". An entry that matches neither leaves id null, so nothing is
                        // started.
                        if (item.ReceiverUserId == _currentUser)
                        {
                            id = item.FromFndUserId;
                            fullname = item.FromFndUserName;
                        }
                        else if (item.FromFndUserId == _currentUser)
                        {
                            // For a placed group call, the group name is both the id and the
                            // display name. The receiver name is used when ToGroupName is null.
                            if (item.ToFndUserName.Contains("GroupCall"))
                            {
                                id = item.ToGroupName ?? item.ReceiverName;
                                fullname = item.ToGroupName ?? item.ReceiverName;
                            }
                            else
                            {
                                id = item.ReceiverUserId;
                                fullname = item.ReceiverName;
                            }
                        }
                        if (id!=null)
                        {
                            // Only the Id and FullName of the contact item are forwarded as
                            // extras. Its other constructor arguments are null.
                            var contactItem = new ContactItem(id, fullname, null, null, null, null);
                            var intent = new Intent(Activity, typeof(OutgoingCallActivity));
                            intent.PutExtra("Id", contactItem.Id);
                            intent.PutExtra("FullName", contactItem.FullName);
                            // Reference extras are added only when the host is
                            // RemoteAssistanceTabActivity and OnNavigatedTo has set its Parameter.
                            if (Activity is RemoteAssistanceTabActivity activity && activity.Parameter != null)
                            {
                                intent.PutExtra("RefUrl", activity.Parameter.RefUrl);
                                intent.PutExtra("LuName", activity.Parameter.LuName);
                                intent.PutExtra("KeyRef", activity.Parameter.KeyRef);
                            }

                            // The group flag is set only for a placed group call. A received call
                            // is always returned to its single caller.
                            if (item.ReceiverUserId != _currentUser && item.FromFndUserId == _currentUser && item.ToFndUserName.Contains("GroupCall"))
                            {
                                intent.PutExtra("GroupCall", true);
                                // Passes the entry's active group user count to the call screen
                                // together with the group flag.
                                intent.PutExtra("ActiveUserCount", item.ActiveGroupUserCount);
                            }

                            StartActivity(intent);
                        }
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

        /// <summary>
        /// Builds each row in code rather than from a layout: an icon, then a two-line text with
        /// the name and the entry's short date and time.
        /// </summary>
        private class CallHistoryAdapter : ListAdapter<CallHistoryItem>
        {
            private readonly string _currentUser;
            private readonly ViewableCollection<CallHistoryItem> _data;
            private readonly Context _context;
            public CallHistoryAdapter(Context context, ViewableCollection<CallHistoryItem> data, string currentUser)
            {
                _currentUser = currentUser;
                _data = data;
                _context = context;
            }

            public override View GetItemView(CallHistoryItem item, View convertView, ViewGroup parent, int itemPosition)
            {
                // Returns the recycled view unchanged. Rows are built by the GetView override
                // below.
                return convertView;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                var item = _data?[position];
                // A recycled row is reused only if it is a LinearLayout. Its children are then
                // read by index: the image at 0 and the text at 1.
                var itemView = convertView as LinearLayout;
                if (itemView == null)
                {
                    itemView = new LinearLayout(_context)
                    {
                        Orientation = Android.Widget.Orientation.Horizontal,
                        LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
                        { Gravity = GravityFlags.CenterVertical }
                    };
                    itemView.AddView(new UmaImageView(parent.Context));
                    itemView.AddView(new TextView(parent.Context, null, Resource.Attribute.textAppearanceListItem));
                }

                var img = itemView.GetChildAt(0) as UmaImageView;
                // Size and margins are reset on every call, for new and recycled rows alike: a 60
                // by 60 pixel image with a 40 pixel margin on each side.
                var imgParams = new LinearLayout.LayoutParams(60, 60)
                { Gravity = GravityFlags.CenterVertical };
                imgParams.SetMargins(40, 40, 40, 40);
                img.LayoutParameters = imgParams;
                var txt = itemView.GetChildAt(1) as TextView;
                var layoutParams = txt.LayoutParameters as LinearLayout.LayoutParams;
                layoutParams.Gravity = GravityFlags.CenterVertical;
                txt.LayoutParameters = layoutParams;
                var isReceived = item.ReceiverUserId == _currentUser;

                // The outgoing test comes first, so an entry both from and to the current user
                // shows as outgoing. An entry that matches neither keeps the image and text the
                // recycled row showed before.
                if (item.FromFndUserId == _currentUser)
                {
                    img.Image = IconUtils.OutgoingCall;
                    txt.Text = item.ReceiverName + System.Environment.NewLine + item.Timestamp.ToShortDateString() + " " + item.Timestamp.ToShortTimeString();
                }
                else if (isReceived)
                {
                    // A status that contains "Missed" gets the missed-call icon tinted red. Any
                    // other received status gets the incoming icon.
                    img.Image = item.CallStatus.Contains("Missed") ? IconUtils.MissedCall.NewWithColor(UmaColors.WeltadorRed) : IconUtils.IncomingCall;
                    txt.Text = item.FromFndUserName + System.Environment.NewLine + item.Timestamp.ToShortDateString() + " " + item.Timestamp.ToShortTimeString();
                }

                return itemView;
            }
        }
    }
}
