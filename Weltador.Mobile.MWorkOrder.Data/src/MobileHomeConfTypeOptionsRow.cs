/*
 * Holds one home-configuration option row keyed by the pair Id and Type, with a description, a
 * display order and a used flag. Each setter compares the incoming value with its backing field
 * and calls the base SetProperty only when they differ, passing the field by reference and the
 * property name.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
   /// <summary>
   /// Id and Type are unique together, so one Id may appear once under each Type, and both columns
   /// are marked Mandatory.
   /// </summary>
   [Index( Name = "ix_mobile_home_conf_type_options", Unique = true, Columns = "Id, Type" )]
   [Table( )]
   public class MobileHomeConfTypeOptionsRow : RowBase
   {
      private string _description;
      private string _id;
      private double? _optOrder;
      private string _type;
      private FndBoolean? _usedInApplication;

      public MobileHomeConfTypeOptionsRow()
      {
      }
      /// <summary>
      /// Description: The Option Description
      /// </summary>
      [Column( Storage = "_description" )]
      public string Description
      {
         get { return _description; }
         set
         {
            // String != compares text, so assigning an equal string held in another instance skips
            // SetProperty, while going from null to an empty string counts as a change.
            if (_description != value)
               SetProperty( ref _description, value, "Description" );
         }
      }

      /// <summary>
      /// Description: The Option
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
      /// Description: The Option display order
      /// </summary>
      [Column( Storage = "_optOrder" )]
      public double? OptOrder
      {
         get { return _optOrder; }
         set
         {
            // The lifted != counts two nulls as equal, so clearing an unset order is skipped, but
            // clearing an order of 3 reaches SetProperty.
            if (_optOrder != value)
               SetProperty( ref _optOrder, value, "OptOrder" );
         }
      }

      /// <summary>
      /// Description: Type of the option
      /// </summary>
      [Column( Storage = "_type", Mandatory = true )]
      public string Type
      {
         get { return _type; }
         set
         {
            if (_type != value)
               SetProperty( ref _type, value, "Type" );
         }
      }

      /// <summary>
      /// Description: Used in Application (Y or N)
      /// </summary>
      [Column( Storage = "_usedInApplication" )]
      public FndBoolean? UsedInApplication
      {
         get { return _usedInApplication; }
         set
         {
            if (_usedInApplication != value)
               SetProperty( ref _usedInApplication, value, "UsedInApplication" );
         }
      }
   }
}
