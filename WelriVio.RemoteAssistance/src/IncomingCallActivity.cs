/*
 * Shows a full-screen incoming remote-assistance call, with a pulsing image and a looping
 * ringtone, and lets the user accept or decline it. OnCreate reads the caller and session details
 * from the launching intent, and both buttons pass them to the injected remote assistance service.
 * Accepting stores the returned session on that service, starts OngoingCallActivity with the same
 * values, and closes this screen. Declining, or accepting without the required permissions,
 * reports a decline instead. Every path ends in Finish, which stops the ringtone, while OnDestroy
 * releases the player.
 */
using Android.App;
using Android.Content.PM;
using Android.Media;
using Android.OS;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using WelriVio.Framework;
using WelriVio.Framework.RemoteAssistance;
using WelriVio.Framework.UI.RemoteAssistance;
using WelriVio.Localization;
using WelriVio.UI.Assets;
using WelriVio.UI.Helpers;
using WelriVio.UI.Services;
using System;
using Unity;
using Animation = Android.Views.Animations.Animation;
using DialogInterface = Android.Content.DialogInterface;
using View = Android.Views.View;
using Window = Android.Views.Window;

namespace WelriVio.RemoteAssistance
{
    [Activity(Label = "IncomingCall", ScreenOrientation = ScreenOrientation.Portrait)]
    public class IncomingCallActivity : AppCompatActivity
    {
        private Button _acceptButton;
        private Button _declineButton;
        private MediaPlayer _player;
        private IRemoteAssistanceService _remoteAssistanceService;
        private string _callerName;
        private string _callerId;
        private string _sessionToken;
        private string _sessionId;
        private string _requestId;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Injection on this existing instance is what fills _remoteAssistanceService through
            // Initialize, so it runs before any button handler can be wired up.
            Resolver.BuildUp(this);
            SetContentView(Resource.Layout.IncomingCallScreen);
            _callerName = Intent.GetStringExtra("FndUserName");
            _callerId = Intent.GetStringExtra("FndUserId");
            _requestId = Intent.GetStringExtra("RequestId");
            _sessionId = Intent.GetStringExtra("SessionId");
            _sessionToken = Intent.GetStringExtra("SessionToken");

            FindViewById<TextView>(Resource.Id.incoming_call).Text = Strings.IncomingCall;
            TextView caller_name_text_view = FindViewById<TextView>(Resource.Id.caller_name_incoming_call);
            TextView caller_id_text_view = FindViewById<TextView>(Resource.Id.caller_id_incoming_call);

            // A null name leaves whatever text the layout already holds, whereas a null id is
            // cleared to an empty string below.
            if (_callerName != null)
            {
                caller_name_text_view.Text = _callerName;
            }
            if (_callerId != null)
            {
                caller_id_text_view.Text = _callerId;
            }
            else
            {
                caller_id_text_view.Text = string.Empty;
            }
            ImageView image_incoming_call = FindViewById<ImageView>(Resource.Id.incoming_call_image);

            // Scales from 100% to 95% around the image centre (0.5, 0.5 of the parent); with a
            // 1000 ms duration, endless repeats (-1) and reverse mode, the image shrinks and grows
            // back every 2 seconds.
            Animation animation = new ScaleAnimation(1f, 0.95f, 1f, 0.95f, Dimension.RelativeToParent, 0.5f, Dimension.RelativeToParent, 0.5f);
            animation.FillAfter = true; //ihis will keep the shrinked state as the final state.
            animation.Duration = 1000;
            animation.RepeatCount = -1;
            animation.RepeatMode = RepeatMode.Reverse;
            image_incoming_call.StartAnimation(animation);

            _player = new MediaPlayer();
            var stream = AssetUtils.LoadSoundAsStream("ringtone");
            // Reset puts the fresh player into its idle state, which is the state in which
            // SetDataSource is accepted.
            _player.Reset();
            // The whole ringtone asset is copied into a byte array so the data source can read it
            // from memory.
            var audioStream = AssetUtils.ToByteArray(stream);
            _player.SetDataSource(new StreamMediaDataSource(new System.IO.MemoryStream(audioStream)));
            _player.Looping = true;
            // Prepare is synchronous, so Start right after it plays at once.
            _player.Prepare();
            _player.Start();
            _acceptButton = FindViewById<Button>(Resource.Id.accept_call_button);
            _acceptButton.Text = Strings.Accept;
            _acceptButton.Click += AcceptButton_Click;

            _declineButton = FindViewById<Button>(Resource.Id.decline_call_button);
            _declineButton.Text = Strings.Decline;
            _declineButton.Click += RejectButton_Click;

            // Permissions are requested as soon as the screen opens, so they may already be
            // granted by the time the user taps Accept, which checks them again.
            DevicePermissions.TryGetMultiplePermissions(this, RemoteAssistancePermissions.Permissions);
        }
        [InjectionMethod]
        public void Initialize(IRemoteAssistanceService remoteAssistanceService)
        {
            _remoteAssistanceService = remoteAssistanceService;
        }
        public override void OnBackPressed()
        {
            //========================================================
            // Do nothing (some android devices does not have back key)
            //========================================================
        }
        async void RejectButton_Click(object sender, EventArgs e)
        {
            // reject call.
            await _remoteAssistanceService.HandleCallDeclineAsync(_requestId, _sessionToken, string.Empty, string.Empty);

            Finish();
        }

        async void AcceptButton_Click(object sender, EventArgs e)
        {
            // Disabling the button first keeps a second tap from sending a second accept while the
            // first request is awaited.
            _acceptButton.Enabled = false;
            if(DevicePermissions.PermissionGranted(RemoteAssistancePermissions.Permissions))
            {
                // User to initially connect 
                AcceptCallStructure response = await _remoteAssistanceService.HandleCallAcceptAsync(_requestId, _sessionToken);
                // A null response closes the screen without opening the call and without sending a
                // decline.
                if (response != null)
                {
                    // The session stored on the shared service and the extras below carry the same
                    // values, so OngoingCallActivity can read them from either source.
                    _remoteAssistanceService.Session = new RemoteAssistanceSessionInfo(_sessionId, response.SessionToken, _requestId, response.UserToken, response.ServerUrl, response.ApiKey, response.MediaAttachmentLu, response.MediaAttachmentKeyRef);
                    _remoteAssistanceService.IsDialler = false; //setting false for acceptor

                    var ongoingCallIntent = new Android.Content.Intent(this, typeof(OngoingCallActivity));


                    ongoingCallIntent.PutExtra("ApiKey", response.ApiKey);
                    ongoingCallIntent.PutExtra("ServerUrl", response.ServerUrl);
                    ongoingCallIntent.PutExtra("SessionId", _sessionId);
                    ongoingCallIntent.PutExtra("SessionToken", response.SessionToken);
                    ongoingCallIntent.PutExtra("UserToken", response.UserToken);
                    ongoingCallIntent.PutExtra("LuName", response.MediaAttachmentLu);
                    ongoingCallIntent.PutExtra("KeyRef", response.MediaAttachmentKeyRef);
                    ongoingCallIntent.PutExtra("FndUserId", _callerId);
                    ongoingCallIntent.PutExtra("FndUserName", _callerName);

                    StartActivity(ongoingCallIntent);
                }
                Finish();
            }
            else
            {
                // The alert is awaited so the user sees why the call is being declined before the
                // decline is sent and the screen closes.
                if(Resolver.TryResolve(out IDialogService dialogService))
                {
                    await dialogService?.Alert(Strings.PermissionRequired, Strings.RemoteAssistancePermissionMessage);
                }
                // reject call.
                await _remoteAssistanceService.HandleCallDeclineAsync(_requestId, _sessionToken, string.Empty, string.Empty);

                Finish();
            }
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing); 
            _acceptButton.Click -= AcceptButton_Click;
            _declineButton.Click -= RejectButton_Click;
        }

        public override void OnAttachedToWindow()
        {
            // These flags let the call screen wake the device and appear over the lock screen when
            // a call arrives while it is locked.
            Window.AddFlags(Android.Views.WindowManagerFlags.TurnScreenOn
                            | Android.Views.WindowManagerFlags.ShowWhenLocked
                            | Android.Views.WindowManagerFlags.DismissKeyguard);
        }

        public override void Finish()
        {
            base.Finish();
            // Stopping after base.Finish() is what silences the looping ringtone, so every way out
            // of this screen (accept, decline, missing permissions) ends the sound by going
            // through Finish; destroying the activity without calling Finish is covered by
            // OnDestroy, which releases the player.
            _player?.Stop();
        }

        protected override void OnDestroy()
        {
            // Releasing the player and clearing the field means a later Finish call skips Stop
            // through the null check.
            _player?.Release();
            _player = null;
            base.OnDestroy();
        }
    }
}
