/*
 * A mapped table row for work types, with a unique index on WorkTypeId. Each property reads its
 * private field, which the Column Storage attribute names. Its setter calls SetProperty only when
 * the new value differs.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
   [Table]
   [Index(Name = "ix_work_type", Columns = "WorkTypeId", Unique = true)]
   public class WorkTypeRow : RowBase
   {
      private string _description;
      /// <summary>
      /// Nullable, so a row may have no category.
      /// </summary>
      private WorkTypeCategory? _workTypeCategory;
      private string _workTypeId;

      public WorkTypeRow()
      {
      }

      #region Properties

      [Column(Storage = "_description")]
      public string Description
      {
         get { return _description; }
         set
         {
            // Skipping SetProperty for an equal value means assigning the current value has no
            // effect.
            if (_description != value)
               SetProperty(ref _description, value);
         }
      }

      [Column(Storage = "_workTypeCategory")]
      public WorkTypeCategory? WorkTypeCategory
      {
         get { return _workTypeCategory; }
         set
         {
            if (_workTypeCategory != value)
               SetProperty(ref _workTypeCategory, value);
         }
      }

      /// <summary>
      /// Marked Mandatory and uniquely indexed, so each row needs a distinct id.
      /// </summary>
      [Column(Storage = "_workTypeId", Mandatory = true)]
      public string WorkTypeId
      {
         get { return _workTypeId; }
         set
         {
            if (_workTypeId != value)
               SetProperty(ref _workTypeId, value);
         }
      }
      #endregion
   }
}
