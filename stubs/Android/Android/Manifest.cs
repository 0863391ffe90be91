// Stand-in for Android.Manifest: permission names.
namespace Android
{
	public sealed class Manifest : Java.Lang.Object
	{
		public sealed class Permission : Java.Lang.Object
		{
			public const string Camera = "android.permission.CAMERA";
			public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
			public const string ManageOwnCalls = "android.permission.MANAGE_OWN_CALLS";
			public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
			public const string RecordAudio = "android.permission.RECORD_AUDIO";
			public const string Internet = "android.permission.INTERNET";
			public const string Bluetooth = "android.permission.BLUETOOTH";
			public const string AnswerPhoneCalls = "android.permission.ANSWER_PHONE_CALLS";
		}
	}
}
