/*
 * Shows the dialling screen for an outgoing remote assistance call to one user or a group, with a
 * looping tone and a pulsing image while the remote assistance service is asked for a session.
 * OnCreate builds the screen from the intent extras, and the first OnResume requests the session.
 * On success, the session values are stored on the service and copied onto this activity's
 * properties, and a timeout timer starts. On failure, the screen closes and shows the error text.
 * The cancel button, back, a cancel that arrives during the request, and the timeout all tell the
 * service to cancel the call; Finish stops the tone and timer and OnDestroy releases the player.
 */
using System;
using System.IO;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using WelriVio.AppData.Execution;
using WelriVio.Data;
using WelriVio.Framework;
using WelriVio.Framework.RemoteAssistance;
using WelriVio.Localization;
using WelriVio.UI.Assets;
using WelriVio.UI.Helpers;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Unity;

namespace WelriVio.RemoteAssistance
{
    [Activity(Label = "OutgoingCall", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class OutgoingCallActivity : AppCompatActivity
    {
        private Button _cancelButton;
        /// <summary>
        /// Extras of the launching intent, which may be null; reads use ?. except in the group-call
        /// branch, which can only be reached when the extras exist.
        /// </summary>
        private Bundle _callIntent;
        private IDialogService _dialogService;
        private IRemoteAssistanceService _remoteAssistanceService;

        private MediaPlayer _player;
        /// <summary>
        /// These session properties stay null until a session request succeeds and the call has not
        /// been cancelled by then.
        /// </summary>
        public string ApiKey { get; private set; } = null;
        public string ServerUrl { get; private set; } = null;
        public string SessionToken { get; private set; } = null;
        public string SessionId { get; private set; } = null;
        public string UserToken { get; private set; } = null;
        public string KeyRef { get; private set; } = null;
        public string LuName { get; private set; } = null;

        private Timer _timer;
        /// <summary>
        /// Set by back and cancel so that a session request still in flight does not start the
        /// timeout once it returns.
        /// </summary>
        private bool _callCancelled = false;
        /// <summary>
        /// Makes OnResume request a session only once, even though Android calls OnResume again
        /// after every pause.
        /// </summary>
        private bool _sessionRequested = false;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Must run before the services are used, since it fills them through the Initialize
            // injection method.
            Resolver.BuildUp(this);
            SetContentView(Resource.Layout.OutgoingCallScreen);
            _callIntent = Intent.Extras;
            FindViewById<TextView>(Resource.Id.calling_label).Text = Strings.CallingEllipsis;
            FindViewById<TextView>(Resource.Id.caller_name).Text = _callIntent?.GetString("FullName");
            FindViewById<TextView>(Resource.Id.caller_id).Text = _callIntent?.GetString("Id");
            ImageView callImage = FindViewById<ImageView>(Resource.Id.call_image);
            // Shrinks the image to 95% around its centre over one second and back again, so each
            // pulse takes two seconds and repeats forever.
            Animation animation = new ScaleAnimation(1f, 0.95f, 1f, 0.95f, Dimension.RelativeToParent, 0.5f, Dimension.RelativeToParent, 0.5f)
            {
                FillAfter = true,
                Duration = 1000,
                RepeatCount = Android.Views.Animations.Animation.Infinite,
                RepeatMode = Android.Views.Animations.RepeatMode.Reverse
            };

            callImage.StartAnimation(animation);

            _player = new MediaPlayer();
            Stream inputStream = AssetUtils.LoadSoundAsStream("tone");
            _player.Reset();

            // The asset stream is read fully into memory and the player plays from a MemoryStream
            // over those bytes.
            var innerByteArr = inputStream.ToByteArray();
            _player.SetDataSource(new StreamMediaDataSource(new MemoryStream(innerByteArr)));
            _player.Looping = true;
            _player.Prepare();
            _player.Start();

            _cancelButton = FindViewById<Button>(Resource.Id.ignore_call_button);
            _cancelButton.Text = Strings.Cancel;
            _cancelButton.Click += CancelButton_Click;
        }

        [InjectionMethod]
        public void Initialize(IDialogService dialogService, IRemoteAssistanceService remoteAssistanceService)
        {
            _remoteAssistanceService = remoteAssistanceService;
            _dialogService = dialogService;
        }

        public override async void OnBackPressed()
        {
            base.OnBackPressed();
            _callCancelled = true;
            // Passes false, like the cancel button; only the timeout passes true.
            await _remoteAssistanceService.HandleCallCancelAsync(false);
        }

        private async void CancelButton_Click(object sender, EventArgs e)
        {
            _callCancelled = true;
            // The screen closes before the cancel call is awaited, so the user is not kept waiting
            // on the service.
            Finish();
            await _remoteAssistanceService.HandleCallCancelAsync(false);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Detaches the handlers so the button and timer no longer hold this activity.
            _cancelButton.Click -= CancelButton_Click;

            if (_timer != null)
            {
                _timer.Elapsed -= Timer_Elapsed;
            }
        }

        protected override async void OnResume()
        {
            base.OnResume();
            if (_sessionRequested)
            {
                return;
            }
            _sessionRequested = true;
            // For a group call the Id extra goes in the second argument, otherwise in the first;
            // the other argument is null.
            var isGroupCall = _callIntent?.GetBoolean("GroupCall") ?? false;
            ExecuteResult result = await _remoteAssistanceService.CreateSessionAsync(
                isGroupCall ? null : _callIntent?.GetString("Id"),
                isGroupCall ? _callIntent?.GetString("Id") : null,
                _callIntent?.GetString("RefUrl"),
                _callIntent?.GetString("LuName"),
                _callIntent?.GetString("KeyRef"));

            if (result.Failed == false && result.Value is RemoteRow remoteOutboundConsultationRow)
            {
                _remoteAssistanceService.Session = new RemoteAssistanceSessionInfo(remoteOutboundConsultationRow["SessionId"]?.ToString(),  // SessionId
                    remoteOutboundConsultationRow["SessionToken"]?.ToString(),  // SessionToken
                    remoteOutboundConsultationRow["RequestId"]?.ToString(),  // RequestId
                    remoteOutboundConsultationRow["UserToken"]?.ToString(),  // UserToken
                    remoteOutboundConsultationRow["ServerUrl"]?.ToString(),  // ServerUrl
                    remoteOutboundConsultationRow["ApiKey"]?.ToString(),  // ApiKey
                    remoteOutboundConsultationRow["MediaAttachmentLu"]?.ToString(),  // MediaAttachmentLu
                    remoteOutboundConsultationRow["MediaAttachmentKeyRef"]?.ToString());  // MediaAttachmentKeyRef

                // Marks this device as the side that placed the call.
                _remoteAssistanceService.IsDialler = true;

                // The flag is checked only after the await, because the user may have cancelled
                // while the session was being created.
                if (_remoteAssistanceService.Session != null && !_callCancelled)
                {
                    SessionToken = _remoteAssistanceService.Session.SessionToken;
                    UserToken = _remoteAssistanceService.Session.UserToken;
                    SessionId = _remoteAssistanceService.Session.SessionId;
                    ServerUrl = _remoteAssistanceService.Session.ServerUrl;
                    ApiKey = _remoteAssistanceService.Session.ApiKey;
                    LuName = _remoteAssistanceService.Session.MediaAttachmentLu;
                    KeyRef = _remoteAssistanceService.Session.MediaAttachmentKeyRef;

                    _remoteAssistanceService.CurrentSessionID = _remoteAssistanceService.Session.SessionId;
                     _timer = new Timer();

                    if(isGroupCall && _callIntent.GetInt("ActiveUserCount") > 0)
                    {
                        // The timeout grows with the group, allowing 30 seconds per active user
                        // plus 10; for example 3 users gives 100 seconds, or 100000 ms.
                        var interval = (_callIntent.GetInt("ActiveUserCount") * 30) + 10;
                        _timer.Interval = TimeSpan.FromSeconds(interval).TotalMilliseconds;
                    }
                    else
                    {
                        // Single calls, and group calls with no active users, use the service's
                        // default timeout.
                        _timer.Interval = _remoteAssistanceService.Timeout.TotalMilliseconds;
                    }
                    _timer.Enabled = true;
                    _timer.Elapsed += Timer_Elapsed;
                }
                else
                {
                    // A session was created but is no longer wanted, so it is cancelled on the
                    // service before the screen closes.
                    await _remoteAssistanceService.HandleCallCancelAsync(false);
                    Finish();
                }
            }
            else
            {
                var exceptionMessage = result.Exception?.Message ?? Strings.CallFailed;
                // Only the text after the last colon is shown, so "Error: Busy" becomes " Busy";
                // with no colon, LastIndexOf gives -1 and the whole message is kept.
                var lastIndex = exceptionMessage.LastIndexOf(":");
                var message = exceptionMessage.Substring(lastIndex+1);
                Finish();
                await _dialogService.Alert(Strings.RemoteAssistance, message);
            }
        }
        //Facilitates an Time out for the call.
        //If the call is not answered after specified interval, call will be cancelled. Then we end the Activity.
        private async void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Logger.Current.Information($"Timer for remote assistance session: {SessionId} = Done");
            Finish();
            await _remoteAssistanceService.HandleCallCancelAsync(true);
            await _dialogService.Alert(string.Empty, Strings.CallFailed);
        }

        public override void OnAttachedToWindow()
        {
            // Keeps the screen on and lets the dialling screen appear over the lock screen, waking
            // the device if needed.
            Window.AddFlags(
                WindowManagerFlags.KeepScreenOn |
                WindowManagerFlags.DismissKeyguard |
                WindowManagerFlags.ShowWhenLocked |
                WindowManagerFlags.TurnScreenOn
            );
        }

        /// <summary>
        /// Every exit path comes through here, so the tone and the timeout timer are stopped in one
        /// place; OnDestroy releases the player.
        /// </summary>
        public override void Finish()
        {
            base.Finish();
            _player?.Stop();
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Enabled = false;
            }
        }

        protected override void OnDestroy()
        {
            // Finish has already stopped the tone; nulling the field here makes any later Stop
            // through ?. do nothing.
            _player?.Release();
            _player = null;
            base.OnDestroy();
        }
    }
}
