/*
 * Describes a push-notification registration as a data-contract resource sent to a fixed service
 * path with a single response, and persists part of it in an ISettings store. Load, Save and
 * Delete share three keys: RegistrationId, PnsHandle and ExpirationTime. ClientOS and
 * MobileContext are serialized but never persisted. IsExpired compares the expiry with the local
 * clock.
 */
using System;
using System.Runtime.Serialization;
using Weltador.Cloud.Client.Entities;
using WelriVio.Metadata;
using WelriVio.Utility;

namespace WelriVio.Comm.TouchApps
{
    [DataContract]
    public class PushRegistration: BaseResource
    {
        public override string ResourceName
        {
            get { return "MobileClientRuntime.svc/PushRegistry"; }
        }

        public override bool SingleResponse {
            get { return true;}
        }

        [DataMember]
        public string RegistrationId { get; set; }

        [DataMember]
        public string ClientOS { get; set; }

        [DataMember]
        public MobileContext MobileContext { get; set; }

        [DataMember]
        public string PnsHandle { get; set; }

        [DataMember]
        public DateTime? ExpirationTime { get; set; }

        public bool IsExpired
        {
            get
            {
                var expTime = this.ExpirationTime;
                // A null expiry counts as not expired; a set expiry counts as expired only when it
                // is strictly earlier than DateTime.Now.
                if (expTime != null)
                {
                    expTime = this.ExpirationTime;
                    DateTime now = DateTime.Now;
                    return (expTime != null && expTime < now);
                }
                return false;
            }
        }

        public static PushRegistration Load(ISettings settings)
        {
            string pnsHandle = settings.Get("PnsHandle");
            // A missing or empty handle means no usable registration, so the caller gets null
            // rather than a partly filled object.
            if (string.IsNullOrEmpty(pnsHandle))
            {
                return null;
            }
            // Expiry is read back as ticks with -1 as the default; any value of 0 or more becomes
            // a DateTime (0 gives DateTime.MinValue), and anything negative leaves the expiry
            // null.
            return new PushRegistration
            {
                RegistrationId = settings.Get("RegistrationId"),
                PnsHandle = pnsHandle,
                ExpirationTime = (
                   settings.GetInt64("ExpirationTime", -1) >= 0 ?
                   new DateTime(settings.GetInt64("ExpirationTime", -1)):
                   new DateTime?()
                   )
            };
        }

        public void Save(ISettings settings)
        {
            settings.Set("RegistrationId", this.RegistrationId);
            settings.Set("PnsHandle", this.PnsHandle);
            if (this.ExpirationTime != null)
            {
                // Stored as Int64 ticks so that Load can rebuild the same DateTime with new
                // DateTime(ticks).
                settings.Set("ExpirationTime", (object)this.ExpirationTime.Value.Ticks);
            }
            else
            {
                // Writes null here rather than leaving an earlier tick value under the key.
                settings.Set("ExpirationTime", (string)null);
            }
        }

        /// <summary>
        /// Clears the same three keys that Save writes.
        /// </summary>
        public static void Delete(ISettings settings)
        {
            settings.Set("RegistrationId", (string)null);
            settings.Set("PnsHandle", (string)null);
            settings.Set("ExpirationTime", (string)null);
        }
    }
}
