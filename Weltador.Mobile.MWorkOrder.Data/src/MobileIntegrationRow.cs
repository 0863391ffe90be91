using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
   /// <summary>
   /// The unique index on Id alone means a second row with the same Id conflicts even if AppId or
   /// Url differ.
   /// </summary>
   [Table( )]
   [Index( Name = "ix_mobile_integration", Unique = true, Columns = "Id" )]
   public class MobileIntegrationRow : RowBase
   {
      private FndBoolean? _active;
      private string _appId;
      private string _description;
      /// <summary>
      /// DisplayOrder is a nullable double, so fractional orders such as 1.5 can sit between 1 and
      /// 2.
      /// </summary>
      private double? _displayOrder;
      /// <summary>
      /// The nullable enum lets a row exist before its feature type is known; null is a state
      /// distinct from every enum member.
      /// </summary>
      private MobileExtFeatureType? _featureType;
      private string _id;
      private string _name;
      /// <summary>
      /// Screen is nullable in the same way, so a row may have a FeatureType with no Screen or the
      /// reverse.
      /// </summary>
      private MobileIntegrationScreen? _screen;
      private string _url;

      public MobileIntegrationRow()
      {
      }
      /// <summary>
      /// Description: Specifies if the registered integration is active or not.
      /// </summary>
      [Column( Storage = "_active" )]
      public FndBoolean? Active
      {
         get { return _active; }
         set
         {
            if (_active != value)
               SetProperty( ref _active, value, "Active" );
         }
      }

      /// <summary>
      /// Description: The unique application identity of the Mobile Launchpad.
      /// </summary>
      [Column( Storage = "_appId" )]
      public string AppId
      {
         get { return _appId; }
         set
         {
            if (_appId != value)
               SetProperty( ref _appId, value, "AppId" );
         }
      }

      /// <summary>
      /// Description: The description of the integration capability
      /// </summary>
      [Column( Storage = "_description" )]
      public string Description
      {
         get { return _description; }
         set
         {
            if (_description != value)
               SetProperty( ref _description, value, "Description" );
         }
      }

      /// <summary>
      /// Description: The order in which the Integration capability should be displayed in the Mobile Launch pad.
      /// </summary>
      [Column( Storage = "_displayOrder" )]
      public double? DisplayOrder
      {
         get { return _displayOrder; }
         set
         {
            if (_displayOrder != value)
               SetProperty( ref _displayOrder, value, "DisplayOrder" );
         }
      }

      /// <summary>
      /// Description: Specifies if the registered integration is a start or end feature.
      /// </summary>
      [Column( Storage = "_featureType" )]
      public MobileExtFeatureType? FeatureType
      {
         get { return _featureType; }
         set
         {
            // Lifted != on nullable enums compares the underlying values and treats null as
            // unequal to any member.
            if (_featureType != value)
               SetProperty( ref _featureType, value, "FeatureType" );
         }
      }

      /// <summary>
      /// Description: Unique identity for the integration capability.
      /// </summary>
      [Column( Storage = "_id", Mandatory = true )]
      public string Id
      {
         get { return _id; }
         set
         {
            if (_id != value)
               SetProperty( ref _id, value, "Id" );
         }
      }

      /// <summary>
      /// Description: The name of the external application.
      /// </summary>
      [Column( Storage = "_name" )]
      public string Name
      {
         get { return _name; }
         set
         {
            if (_name != value)
               SetProperty( ref _name, value, "Name" );
         }
      }

      /// <summary>
      /// Description: Specifies on which screen in the UI is the integration capability available (for the given end feature type).
      /// </summary>
      [Column( Storage = "_screen" )]
      public MobileIntegrationScreen? Screen
      {
         get { return _screen; }
         set
         {
            if (_screen != value)
               SetProperty( ref _screen, value, "Screen" );
         }
      }

      /// <summary>
      /// Description: The external application URI
      /// </summary>
      [Column( Storage = "_url" )]
      public string Url
      {
         get { return _url; }
         set
         {
            if (_url != value)
               SetProperty( ref _url, value, "Url" );
         }
      }
   }
}
