using System.Collections.Generic;
using Android.App;
using Android.Content;
using WelriVio.Framework.App;
using WelriVio.Framework.Execution.Commands;

namespace WelriVio.Framework.Services
{
    /// <summary>
    /// Class handles the push notification when touch app is closed.
    /// </summary>
    [BroadcastReceiver(Enabled = true, Exported = false)]
    [IntentFilter( new[] { Intent.ActionMain })]
	public class BroadcastReceiverPushNotification : BroadcastReceiver
    {
        Dictionary<string, object> _pushNotificationCmdVars;

        /// <summary>
        /// Processes the message received from server.
        /// </summary>
        /// <param name="context">
        /// Context of activity.
        /// </param>
        /// <param name="intent">
        /// Received intent object which contains key, value pair.
        /// </param>
        public override async void OnReceive(Context context, Intent intent)
        {
			// resolve dependencies and process the message received from server     
			Resolver.TryResolve<ITouchApp>(out var touchApp);

			string cmdName = intent.GetStringExtra("cmdName");
			var cmdVarsList = intent.GetStringArrayListExtra("cmd_vars");
			var cmdVarValuesList = intent.GetStringArrayListExtra("cmd_var_values");
		
			_pushNotificationCmdVars = new Dictionary<string, object>();

			// The names and values are paired by index. The values list must be at least as long
			// as the names list, and a duplicate name throws in Add.
			for (var i = 0; i < cmdVarsList.Count; i++)
			{
				_pushNotificationCmdVars.Add(cmdVarsList[i], cmdVarValuesList[i]);
			}

			CommandOptions commands = new CommandOptions
			{
				Vars = _pushNotificationCmdVars
			};

			// The command is saved on the shared push data and flagged as pending before the code
			// checks whether a session exists, so it can run later if there is none.
			PushNotificationServiceBase.PushNotificationData.PushNotificationCmdVars = commands;

			PushNotificationServiceBase.PushNotificationData.ToBeExecuted = true;

			// A name of the form "Projection.Command" is split into its two parts. Any other form,
			// including one with more than one dot, is used whole as the command name and leaves
			// ProjectionName unchanged.
			string[] splitArray = cmdName.Split('.');
			if (splitArray.Length == 2)
			{
				PushNotificationServiceBase.PushNotificationData.ProjectionName = splitArray[0];
				PushNotificationServiceBase.PushNotificationData.CommandName = splitArray[1];
			}
			else
			{
				PushNotificationServiceBase.PushNotificationData.CommandName = cmdName;
			}

			if (touchApp?.CurrentSession != null)
            {
                // The command runs immediately only when a session is active; otherwise it stays
                // pending.
                await PushNotificationServiceBase.DoPushCommandAsync();

            }
            else
            {
                PushNotificationServiceBase.PushNotificationData.ToBeExecuted = true;
            }
        }
    }
}
