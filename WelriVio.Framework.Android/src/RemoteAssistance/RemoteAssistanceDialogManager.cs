/*
 * Turns remote-assistance push notifications into call screens and into calls reported to
 * Android's telecom framework. HandlePushNotification branches on the notification category. An
 * incoming video request is either declined as busy, or registered as a self-managed incoming call
 * and shown in IncomingCallActivity. An acceptance replaces the outgoing-call screen with the
 * ongoing-call screen, while a cancellation or decline closes the matching screen and clears the
 * service's session state. _context is set at the start of each handled notification and must be
 * set before the connect helpers run, because they read it and then set _telecomManager for
 * CheckAccountConnection.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Telecom;
using WelriVio.AppData.Execution;
using WelriVio.Framework.RemoteAssistance;
using WelriVio.Localization;
using WelriVio.RemoteAssistance;
using WelriVio.UI.Services;
using Java.Util;
using System;


namespace WelriVio.Framework.UI.RemoteAssistance
{
    public class RemoteAssistanceDialogManager : IRemoteAssistanceDialogManager
    {
        private readonly IActivityService _activityService;
        private readonly IDialogService _dialogService;
        private readonly IRemoteAssistanceService _remoteAssistanceService;
        /// <summary>
        /// Reassigned on each notification handled while online; the connect helpers and
        /// CheckAccountConnection rely on HandlePushNotification having set it first.
        /// </summary>
        private Context _context;
        /// <summary>
        /// Passed to SetCapabilities for the phone account built by both connect helpers.
        /// </summary>
        public static readonly int CapabilityCallProvider = 2048;
        /// <summary>
        /// Fetched again by each connect helper before use; CheckAccountConnection reads it, so it
        /// may only run after ConnectToOutgoingService has set it.
        /// </summary>
        TelecomManager _telecomManager;

        /// <summary>
        /// The static assignment below runs on every construction, so the most recently built
        /// instance's setting is what stays in effect.
        /// </summary>
        public RemoteAssistanceDialogManager(IActivityService activityService, IDialogService dialogService, IRemoteAssistanceService remoteAssistanceService)
        {
            _activityService = activityService;
            _dialogService = dialogService;
            _remoteAssistanceService = remoteAssistanceService;
            // The missed-call notification (WelriVio.RemoteAssistance) opens this project's tab activity.
            RemoteAssistanceNotifications.TabActivityType = typeof(RemoteAssistanceTabActivity);
        }

        /// <summary>
        /// async void: exceptions thrown after an await are not returned to the caller. Nothing
        /// happens while the service is offline. _context is taken from the current activity on
        /// each call, or from the application when no activity is current, and the Connect
        /// helpers read it.
        /// </summary>
        public async void HandlePushNotification(RemoteAssistanceNotification notification)
        {
            if (!_remoteAssistanceService.IsOnline)
                return;
            // When no activity is current, the application context is used; the NewTask flag set
            // on both intents allows starting an activity from it.
            _context = _activityService?.CurrentActivity?.BaseContext ?? Application.Context;
            Activity currentActivity = _activityService?.CurrentActivity;
            switch (notification.NotificationCategory)
            {
                case RemoteAssistanceNotificationCategory.VideoRequested:
                    // Declines as busy when a session already exists or an incoming-call screen is
                    // already showing; the return skips telecom registration and starting the
                    // screen.
                    if (_remoteAssistanceService.Session != null || currentActivity is IncomingCallActivity)
                    {
                        await _remoteAssistanceService.HandleCallDeclineAsync(notification.RequestId, notification.SessionToken, Strings.UserBusy, "Busy");
                        return;
                    }
                    if (currentActivity is IncomingCallActivity)
                        return;
                    // The telecom call is reported before the screen starts, and both receive the
                    // same five identifiers from the notification.
                    ConnectToIncomingService(notification);
                    Intent incomingCallIntent = new(_context, typeof(IncomingCallActivity));
                    incomingCallIntent.SetFlags(ActivityFlags.NewTask);
                    incomingCallIntent.PutExtra("RequestId", notification.RequestId);
                    incomingCallIntent.PutExtra("FndUserId", notification.FromUserInfo.FndUserId);
                    incomingCallIntent.PutExtra("FndUserName", notification.FromUserInfo.FndUserName);
                    incomingCallIntent.PutExtra("SessionId", notification.SessionId);
                    incomingCallIntent.PutExtra("SessionToken", notification.SessionToken);
                    // Stored so that a later VideoRequestCancelled can be matched against this
                    // request's session.
                    _remoteAssistanceService.CurrentSessionID = notification.SessionId;
                    _context.StartActivity(incomingCallIntent);
                    break;

                case RemoteAssistanceNotificationCategory.VideoRequestAccepted:
                    ConnectToOutgoingService();
                    // The 'as' cast yields null for any other screen; in that case only
                    // ConnectToOutgoingService has run and no screen changes.
                    OutgoingCallActivity outgoingCallActivity = currentActivity as OutgoingCallActivity;
                    if (outgoingCallActivity != null)
                    {
                        // The session and server details come from the outgoing screen, not from
                        // the notification, and are copied out before that screen is finished.
                        var _sessionToken = outgoingCallActivity.SessionToken;
                        var _userToken = outgoingCallActivity.UserToken;
                        var _sessionId = outgoingCallActivity.SessionId;
                        var _serverUrl = outgoingCallActivity.ServerUrl;
                        var _apiKey = outgoingCallActivity.ApiKey;
                        var _keyRef = outgoingCallActivity.KeyRef;
                        var _luname = outgoingCallActivity.LuName;

                        // Exact type comparison, so an instance of a subclass of
                        // OutgoingCallActivity is not finished even though the ongoing screen
                        // still starts.
                        if (currentActivity.GetType() == typeof(OutgoingCallActivity))
                        {
                            currentActivity.Finish();
                        }
                        Intent ongoingIntent = new(_context, typeof(OngoingCallActivity));
                        ongoingIntent.SetFlags(ActivityFlags.NewTask);
                        ongoingIntent.PutExtra("RequestId", notification.RequestId);
                        ongoingIntent.PutExtra("FndUserId", notification.FromUserInfo.FndUserId);
                        ongoingIntent.PutExtra("FndUserName", notification.FromUserInfo.FndUserName);
                        ongoingIntent.PutExtra("SessionId", _sessionId);
                        ongoingIntent.PutExtra("SessionToken", _sessionToken);
                        ongoingIntent.PutExtra("UserToken", _userToken);
                        ongoingIntent.PutExtra("ServerUrl", _serverUrl);
                        ongoingIntent.PutExtra("ApiKey", _apiKey);
                        ongoingIntent.PutExtra("KeyRef", _keyRef);
                        ongoingIntent.PutExtra("LuName", _luname);
                        // Cleared because the request is no longer pending once the call is
                        // ongoing.
                        _remoteAssistanceService.CurrentSessionID = "";
                        _context.StartActivity(ongoingIntent);
                    }
                    break;
                case RemoteAssistanceNotificationCategory.VideoRequestCancelled:
                    // Object.Equals tolerates a null CurrentSessionID; if "A" is stored and the
                    // notification carries "B", the incoming screen stays open.
                    if ((currentActivity?.GetType() == typeof(IncomingCallActivity)) && Object.Equals(_remoteAssistanceService.CurrentSessionID, notification.SessionId))
                    {
                        currentActivity.Finish();
                        _remoteAssistanceService.CurrentSessionID = "";
                    }
                    break;
                case RemoteAssistanceNotificationCategory.VideoRequestDeclined:
                    if (currentActivity?.GetType() == typeof(OutgoingCallActivity))
                    {
                        // Clearing Session stops the next VideoRequested from being declined as
                        // busy by the check above.
                        _remoteAssistanceService.Session = null;
                        _remoteAssistanceService.CurrentSessionID = "";
                        currentActivity.Finish();
                        // A Busy reason shows the localized busy text; any other reason shows the
                        // notification's own message.
                        if (notification.ReasonCode == RemoteAssistanceReasonCode.Busy)
                        {
                        await _dialogService.Alert("", Strings.UserBusy);
                    }
                        else
                        {
                        await _dialogService.Alert("", notification.Message.ToString());
                    }
                }
                    break;
            }
        }

        /// <summary>
        /// Registers the app's phone account, then reports a new incoming call only on API 23+ when
        /// ManageOwnCalls is granted; without it, the account is registered but no call is added.
        /// </summary>
        private void ConnectToIncomingService(RemoteAssistanceNotification _notification)
        {
            _telecomManager = _context.GetSystemService(Context.TelecomService) as TelecomManager;
            // Handle pointing to "<package>.CallConnectionService" with id "CustomAccount";
            // ConnectToOutgoingService builds the identical handle, so both refer to the same
            // account.
            PhoneAccountHandle accountHandle = new(new ComponentName(_context.PackageName, _context.PackageName + ".CallConnectionService"), "CustomAccount");
            PhoneAccount account = new PhoneAccount.Builder(accountHandle, "CustomAccount").SetCapabilities(CapabilityCallProvider).Build();
            _telecomManager.RegisterPhoneAccount(account);
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M &&
                AndroidX.Core.Content.ContextCompat.CheckSelfPermission(_context, Android.Manifest.Permission.ManageOwnCalls) == Android.Content.PM.Permission.Granted)
            {
                Bundle extras = new();
                // SIP-scheme address given to telecom as the caller address of the incoming call.
                Android.Net.Uri addr = Android.Net.Uri.FromParts(PhoneAccount.SchemeSip, "test_call", null);
                extras.PutParcelable(TelecomManager.ExtraIncomingCallAddress, addr);
                extras.PutParcelable(TelecomManager.ExtraPhoneAccountHandle, accountHandle);
                extras.PutString("RequestId", _notification.RequestId);
                extras.PutString("FndUserId", _notification.FromUserInfo.FndUserId);
                extras.PutString("FndUserName", _notification.FromUserInfo.FndUserName);
                extras.PutString("SessionId", _notification.SessionId);
                extras.PutString("SessionToken", _notification.SessionToken);
                extras.PutBoolean(TelecomManager.ExtraStartCallWithSpeakerphone, true);
                // On API 26+ the IsIncomingCallPermitted result is only logged; it does not stop
                // AddNewIncomingCall from running.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    bool isCallPermitted = _telecomManager.IsIncomingCallPermitted(accountHandle);
                    System.Console.WriteLine("CallManager", "is incoming call permited = " + isCallPermitted);
                }
                else
                {
                    bool callPermitted = true;
                    System.Console.WriteLine("CallManager", "is incoming call permited = " + callPermitted);
                }
                // The bundle carries the request and session identifiers for the component behind
                // the account handle.
                _telecomManager.AddNewIncomingCall(accountHandle, extras);


            }
        }

        /// <summary>
        /// Registers the same account and places a call only when CheckAccountConnection finds it;
        /// any exception is logged and swallowed, so HandlePushNotification goes on to switch
        /// screens.
        /// </summary>
        private void ConnectToOutgoingService()
        {
            _telecomManager = _context.GetSystemService(Context.TelecomService) as TelecomManager;
            PhoneAccountHandle accountHandle = new(new ComponentName(_context.PackageName, _context.PackageName + ".CallConnectionService"), "CustomAccount");
            PhoneAccount account = new PhoneAccount.Builder(accountHandle, "CustomAccount").SetCapabilities(CapabilityCallProvider).Build();
            // callExtras is nested inside extras under ExtraOutgoingCallExtras, while the outer
            // bundle carries the account handle.
            Bundle callExtras = new Bundle();
            callExtras.PutBoolean(TelecomManager.ExtraStartCallWithSpeakerphone, true);
            Bundle extras = new Bundle();
            extras.PutParcelable(TelecomManager.ExtraPhoneAccountHandle, accountHandle);
            extras.PutParcelable(TelecomManager.ExtraOutgoingCallExtras, callExtras);
            try
            {
                _telecomManager.RegisterPhoneAccount(account);
                if (CheckAccountConnection())
                {
                    _telecomManager.PlaceCall(Android.Net.Uri.FromParts(PhoneAccount.SchemeSip, "test_call", null), extras);
                }
            }
            catch (System.Exception anException)
            {
                System.Console.WriteLine("ConnectToService error: " + anException);
            }
        }

        /// <summary>
        /// True only on API 23+ with ReadPhoneState granted and a self-managed account whose
        /// component class name is "&lt;package&gt;.CallConnectionService"; the "CustomAccount" id
        /// is not compared.
        /// </summary>
        private bool CheckAccountConnection()
        {
            bool connected = false;
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M &&
                    AndroidX.Core.Content.ContextCompat.CheckSelfPermission(_context, Android.Manifest.Permission.ReadPhoneState) == Android.Content.PM.Permission.Granted)
            {
                foreach (var phoneAccountHandle in _telecomManager.SelfManagedPhoneAccounts)
                {
                    if (phoneAccountHandle.ComponentName.ClassName.Equals(_context.PackageName + ".CallConnectionService"))
                    {
                        connected = true;
                        break;
                    }
                }
            }

            // Stays false when the permission is missing, the API level is lower or no
            // self-managed account matches, which skips PlaceCall.
            return connected;
        }
    }
}
