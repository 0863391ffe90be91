/*
 * Holds one push notification: its message, the command to run with its options and projection,
 * and flags for display and execution.
 */
namespace WelriVio.Framework.Services
{
    using System;
    using WelriVio.Framework.Execution.Commands;

    public class PushNotificationData
    {
        bool _toBeExecuted = false;

        public CommandOptions PushNotificationCmdVars
        {
            get; set;
        }
        public string ProjectionName
        {
            get; set;
        }

        public string CommandName
        {
            get; set;
        }

        public string Message
        {
            get; set;
        }

        public bool PendingToShow
        {
            get; set;
        }

        public bool ToBeExecuted
        {
            // Reads false while CommandName is null or empty, even after true was set; the stored
            // flag takes effect once a name is assigned.
            get { return !String.IsNullOrEmpty(CommandName) ? _toBeExecuted : false; }
            set { _toBeExecuted = value; }
        }
    }
}
