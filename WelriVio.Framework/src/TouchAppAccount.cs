/*
 * Holds one account's id, service URL, system id, user and device data, mirrored in an ISettings
 * store. When a store is attached, the public setters write changed values straight to it. The
 * settings constructor loads everything through Reload; the other constructor keeps values in
 * memory until SetSettings writes them out. Push registration lives in its own settings subgroup
 * and is dropped when it has no PNS handle.
 */
using WelriVio.Services.Comm.TouchApps;
using WelriVio.Utility;
using System;

namespace WelriVio.Framework
{
	public class TouchAppAccount : ITouchAppsAccount
	{
		private const string IdSettingsName = "Id";
		private const string ServiceUrlSettingsName = "ServiceUrl";
		private const string SystemIdSettingsName = "SystemId";
		private const string UserNameSettingsName = "UserName";
		private const string DeviceIdSettingsName = "DeviceId";
		private const string IpiSettingsName = "Ipi";
		private const string PinAuthenticationSettingsName = "PinAuthentication";
		private const string RefreshTokenSettingName = "RefreshToken";
		private const string PushRegistrationSettingsName = "PushRegistration";

		private bool? _pinAuthentication;
		private IdentityProvider _identityProvider;
		private string _userName;
		private int? _deviceId;
		private ISettings _settings;

		public int AccountId { get; private set; }

		public string ServiceUrl { get; private set; }

		/// <summary>
		/// <para>Returns the system id associated with this instance.</para>
		/// <para>This value is <c>null</c> for a development scaffold account, a condition that can be tested for with a call to <see cref="DevScaffold"/>.</para>
		/// </summary>
		public string SystemId { get; private set; }

		/// <summary>
		/// If <c>true</c>, indicates that the PIN authentication service will be used when accessing the back end.
		/// </summary>
		public bool? PinAuthentication
		{
			get { return _pinAuthentication; }
			set
			{
				// Writes only on change, so assigning the current value leaves the store
				// untouched.
				if (_pinAuthentication !=  value)
				{
					_pinAuthentication = value;
					_settings?.Set(PinAuthenticationSettingsName, _pinAuthentication);
				}
			}
		}

		public IdentityProvider IdentityProvider
		{
			get { return _identityProvider; }
			set
			{
				if (_identityProvider != value)
				{
					_identityProvider = value;
					_settings?.Set(IpiSettingsName, _identityProvider?.Ipi);
				}
			}
		}

		public string UserName
		{
			get
			{
				return _userName;
			}
			set
			{
				if (_userName != value)
				{
					_userName = value;
					_settings?.Set(UserNameSettingsName, _userName);
				}
			}
		}

		/// <summary>
		/// SystemIdForDevScaffold is null, so this is true exactly when SystemId is null.
		/// </summary>
		public bool DevScaffold => this.SystemId == TouchAppAccount.SystemIdForDevScaffold;

		internal int DatabaseId => this.AccountId;

		internal bool DatabaseExists { get; set; }

		internal PushRegistration PushRegistration { get; private set; }

		public int? DeviceId
		{
			get
			{
				return _deviceId;
			}
			internal set
			{
				if (_deviceId != value)
				{
					_deviceId = value;
					_settings?.Set(DeviceIdSettingsName, this.DeviceId);
				}
			}
		}

		int? ITouchAppsAccount.DeviceId
		{
			get { return this.DeviceId; }
			set { this.DeviceId = value; }
		}

		bool ITouchAppsAccount.PinAuthentication
		{
			// The interface exposes a plain bool, so an unset value reads as false.
			get { return this.PinAuthentication ?? false; }
			set { this.PinAuthentication = value; }
		}

		public string UserDisplayName { get; set; }

		public string ScopeId { get; set; }

		public string BrandingCode { get; set; }

		/// <summary>
		/// An account counts as activated only once its local database exists and a device id is
		/// known.
		/// </summary>
		public bool IsActivated => this.DatabaseExists && this.DeviceId.HasValue;

		public const string SystemIdForDevScaffold = null;

		internal TouchAppAccount(int accountId, string serviceUrl, string systemId)
		{
			this.AccountId = accountId;
			this.ServiceUrl = serviceUrl;
			this.SystemId = systemId;
		}

		internal TouchAppAccount(bool databaseExists, ISettings settings)
		{
			this.DatabaseExists = databaseExists;

			_settings = settings;
			this.Reload();
		}

		/// <summary>
		/// Values go through the property setters, so any value that differs from the current field
		/// is written back to the same store. A missing PIN setting reads as false, so
		/// PinAuthentication is never null after a reload. A missing account id reads as -1.
		/// </summary>
		private void Reload()
		{
			if (_settings != null)
			{
				this.AccountId = _settings.GetInt32(TouchAppAccount.IdSettingsName, -1);
				this.ServiceUrl = _settings.Get(TouchAppAccount.ServiceUrlSettingsName);
				this.SystemId = _settings.Get(TouchAppAccount.SystemIdSettingsName);
				this.UserName = _settings.Get(TouchAppAccount.UserNameSettingsName);
				this.DeviceId = _settings.GetInt32(TouchAppAccount.DeviceIdSettingsName, -1);
				this.IdentityProvider = new IdentityProvider(_settings.Get(TouchAppAccount.IpiSettingsName));
				this.PinAuthentication = _settings.GetBoolean(TouchAppAccount.PinAuthenticationSettingsName, false);

				// A missing device id reads as -1 and is cleared.
				if (this.DeviceId == -1)
					this.DeviceId = null;

				var pushRegistrationSettings = _settings.GetSubGroup(PushRegistrationSettingsName);
				this.PushRegistration = PushRegistration.Load(pushRegistrationSettings);
			}
		}

		/// <summary>
		/// Attaches the store and writes the id, service URL, system id, user name and device id.
		/// It then saves or deletes the push registration to match the current value.
		/// </summary>
		internal void SetSettings(ISettings settings)
		{
			_settings = settings;

			_settings.Set(IdSettingsName, this.AccountId);
			_settings.Set(ServiceUrlSettingsName, this.ServiceUrl);
			_settings.Set(SystemIdSettingsName, this.SystemId);
			_settings.Set(UserNameSettingsName, this.UserName);
			_settings.Set(DeviceIdSettingsName, this.DeviceId);

			this.SavePushRegistration();
		}

		/// <summary>
		/// A registration without a PNS handle is treated like null, so the stored subgroup is
		/// deleted rather than saved.
		/// </summary>
		internal void UpdatePushRegistration(PushRegistration pushRegistration)
		{
			if (pushRegistration != null && !String.IsNullOrEmpty(pushRegistration.PnsHandle))
				this.PushRegistration = pushRegistration;
			else
				this.PushRegistration = null;

			this.SavePushRegistration();
		}

		private void SavePushRegistration()
		{
			if (_settings != null)
			{
				var pushRegistrationSettings = _settings.GetSubGroup(PushRegistrationSettingsName);
				if (this.PushRegistration != null)
					this.PushRegistration.Save(pushRegistrationSettings);
				else
					PushRegistration.Delete(pushRegistrationSettings);
			}
		}

		/// <summary>
		/// Clears the same five values SetSettings writes, plus the push registration subgroup;
		/// settings must already be attached.
		/// </summary>
		internal void Delete()
		{
			_settings.Set(IdSettingsName, null);
			_settings.Set(ServiceUrlSettingsName, null);
			_settings.Set(SystemIdSettingsName, null);
			_settings.Set(UserNameSettingsName, null);
			_settings.Set(DeviceIdSettingsName, null);
			PushRegistration.Delete(_settings.GetSubGroup(PushRegistrationSettingsName));
		}
	}
}
