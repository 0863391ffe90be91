namespace Weltador.Mobile.MWorkOrder.Data
{
   using System;
   using WelriVio.Data;
   using WelriVio.Framework.Data;

   /// <summary>
   /// Represents a user.
   /// </summary>
   [Table(Name = "mobile_user_info", System = true)]
   [Index(Name = "ix_mobile_user_info", Columns = "UserId", Unique = true)]
   public class AppUserInfo : UserInfo
   {
      /// <summary>
      /// Gets or sets person ID.
      /// </summary>
      [Column]
      public String PersonId { get; set; }

      /// <summary>
      /// Gets or sets contract.
      /// </summary>
      [Column]
      public String Contract { get; set; }

      /// <summary>
      /// Gets or sets company.
      /// </summary>
      [Column]
      public String Company { get; set; }

      /// <summary>
      /// Gets or sets employee number.
      /// </summary>
      [Column]
      public String EmpNo { get; set; }

      /// <summary>
      /// Gets or sets name.
      /// </summary>
      [Column]
      public String Name { get; set; }

      /// <summary>
      /// Gets or sets default catalog.
      /// </summary>
      [Column]
      public String DefCatalog { get; set; }

      /// <summary>
      /// Gets organization contract.
      /// </summary>
      [Column]
      public String OrgCode { get; set; }

      /// <summary>
      /// Gets user phone number.
      /// </summary>
      [Column]
      public String PhoneNo { get; set; }

      /// <summary>
      /// Gets travel catalog.
      /// </summary>
      [Column]
      public String TravelCatalog { get; set; }

      /// <summary>
      /// Gets auto auththorise sign.
      /// </summary>
      [Column]
      public String AutoAuthSign { get; set; }

      /// <summary>
      /// Gets auto auththorise extended sign.
      /// </summary>
      [Column]
      public String AutoAuthSignExt { get; set; }

      /// <summary>
      /// Gets auto auththorise expiration date.
      /// </summary>
      [Column]
      public String AutoAuthSignExp { get; set; }

      /// <summary>
      /// Gets mobile user type.
      /// </summary>
      [Column]
      public String MobileUserType { get; set; }

      /// <summary>
      /// Gets if GPS tracking is enabled.
      /// </summary>
      [Column]
      public String GpsEnabled { get; set; }

      /// <summary>
      /// Gets current server app version.
      /// </summary>
      [Column]
      public String ServerAppVersion { get; set; }

      /// <summary>
      /// Gets the Bing API Key.
      /// </summary>
      [Column]
      public String BingVrtmapKey { get; set; }
   }
}
