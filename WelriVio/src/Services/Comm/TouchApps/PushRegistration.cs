/*
 * Describes the push notification registration exchanged with the PushRegistry service as a
 * single-response resource. It also stores the registration id, PNS handle and expiry in the app's
 * settings. Load, Save and Delete read and write only those three keys; ClientOS, MobileContext
 * and DeviceId are not kept between runs.
 */
using Weltador.Cloud.Client.Entities;
using WelriVio.Comm.TouchApps;
using WelriVio.Utility;
using System;
using System.Runtime.Serialization;

namespace WelriVio.Services.Comm.TouchApps
{
   [DataContract]
   public class PushRegistration : BaseResource
   {
      public override string ResourceName
      {
         get { return "MobileClientRuntime.svc/PushRegistry"; }
      }

      public override bool SingleResponse
      {
         get { return true; }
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
      [DataMember]
      public int DeviceId { get; set; }

      public bool IsExpired
      {
         // With no expiry time set, the registration never counts as expired. Otherwise the stored
         // time is compared with local DateTime.Now.
         get { return ExpirationTime == null ? false : ExpirationTime < DateTime.Now; }
      }

      public static PushRegistration Load(ISettings settings)
      {
         string pnsHandle = settings.Get("PnsHandle");
         // A missing or empty PNS handle means no registration is stored, and null is returned.
         if (string.IsNullOrEmpty(pnsHandle))
            return null;

         PushRegistration pushRegistration = new PushRegistration
         {
            RegistrationId = settings.Get("RegistrationId"),
            PnsHandle = pnsHandle,
            ExpirationTime = settings.GetInt64("ExpirationTime", -1) is long expirationTime && expirationTime >= 0 ?
               new DateTime(expirationTime) : (DateTime?)null,
         };
         return pushRegistration;
      }

      public void Save(ISettings settings)
      {

         settings.Set("RegistrationId", RegistrationId);
         settings.Set("PnsHandle", PnsHandle);
         if (ExpirationTime.HasValue)
            settings.Set("ExpirationTime", ExpirationTime.Value.Ticks);
         else
            settings.Set("ExpirationTime", null);
      }

      /// <summary>
      /// Clears all three keys. The next Load sees an empty PNS handle and returns null.
      /// </summary>
      public static void Delete(ISettings settings)
      {
         settings.Set("RegistrationId", (string)null);
         settings.Set("PnsHandle", (string) null);
         settings.Set("ExpirationTime", (string)null);
      }
   }
}
