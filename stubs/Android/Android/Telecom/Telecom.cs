// Stand-in for Android.Telecom: phone accounts are kept; calls are recorded (no telephony on the stand-in device).
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.Telecom
{
	public class TelecomManager : Java.Lang.Object
	{
		internal static readonly TelecomManager Instance = new TelecomManager();
		private readonly List<PhoneAccount> _accounts = new List<PhoneAccount>();

		public const string ExtraIncomingCallAddress = "android.telecom.extra.INCOMING_CALL_ADDRESS";
		public const string ExtraPhoneAccountHandle = "android.telecom.extra.PHONE_ACCOUNT_HANDLE";
		public const string ExtraStartCallWithSpeakerphone = "android.telecom.extra.START_CALL_WITH_SPEAKERPHONE";
		public const string ExtraOutgoingCallExtras = "android.telecom.extra.OUTGOING_CALL_EXTRAS";

		/// <summary>Calls asked for, incoming and outgoing.</summary>
		public static List<Bundle> Calls { get; } = new List<Bundle>();

		public void RegisterPhoneAccount(PhoneAccount account)
		{
			_accounts.RemoveAll(a => a.AccountHandle.Equals(account.AccountHandle));
			_accounts.Add(account);
		}

		/// <summary>
		/// Lists every registered account's handle whatever its capabilities, unlike Android, which
		/// returns only the caller's self-managed accounts.
		/// </summary>
		public IList<PhoneAccountHandle> SelfManagedPhoneAccounts => _accounts.ConvertAll(a => a.AccountHandle);

		/// <summary>
		/// Gives true for any handle, unlike Android, where the telecom service decides whether an
		/// incoming call may be added.
		/// </summary>
		public bool IsIncomingCallPermitted(PhoneAccountHandle handle) => true;


		public void AddNewIncomingCall(PhoneAccountHandle handle, Bundle extras) => Calls.Add(extras);

		public void PlaceCall(Net.Uri address, Bundle extras) => Calls.Add(extras);
	}

	public sealed class PhoneAccountHandle : Java.Lang.Object, IParcelable
	{
		public PhoneAccountHandle(ComponentName componentName, string id) { ComponentName = componentName; Id = id; }
		public ComponentName ComponentName { get; }
		public string Id { get; }
		public override bool Equals(object obj) => obj is PhoneAccountHandle h && h.Id == Id && h.ComponentName.FlattenToString() == ComponentName.FlattenToString();
		public override int GetHashCode() => Id.GetHashCode();
		public int DescribeContents() => 0;
		/// <summary>
		/// Writes nothing to the parcel, unlike Android, which writes the component name and id.
		/// </summary>
		public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags) { }
	}

	public sealed class PhoneAccount : Java.Lang.Object
	{
		public const string SchemeSip = "sip";

		private PhoneAccount(PhoneAccountHandle handle, string label, int capabilities) { AccountHandle = handle; Label = label; Capabilities = capabilities; }
		public PhoneAccountHandle AccountHandle { get; }
		public string Label { get; }
		public int Capabilities { get; }

		public sealed class Builder : Java.Lang.Object
		{
			private readonly PhoneAccountHandle _handle;
			private readonly string _label;
			private int _capabilities;
			public Builder(PhoneAccountHandle accountHandle, string label) { _handle = accountHandle; _label = label; }
			public Builder SetCapabilities(int capabilities) { _capabilities = capabilities; return this; }
			public PhoneAccount Build() => new PhoneAccount(_handle, _label, _capabilities);
		}
	}
}
