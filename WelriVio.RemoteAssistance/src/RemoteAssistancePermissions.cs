/*
 * Lists the Android permissions that the call history list checks as one group before it starts an
 * outgoing remote assistance call.
 */
using static Android.Manifest;

namespace WelriVio.Framework.UI.RemoteAssistance
{
    public static class RemoteAssistancePermissions
    {
        public static readonly string[] Permissions =
        {
            Permission.Internet,
            Permission.WriteExternalStorage,
            Permission.Camera,
            Permission.RecordAudio,
            Permission.Bluetooth,
            Permission.ManageOwnCalls,
            Permission.ReadPhoneState,
            Permission.AnswerPhoneCalls
        };
    }
}
