namespace WelriVio.Data.Transitions
{
   /// <summary>
   /// Composite key: one row per field name per transition row, so a field changed twice within the
   /// same row cannot be stored twice.
   /// </summary>
   [Table(Name = "fnd$transition_row_changes", System = true)]
   public class TransitionRowField
   {
		// The TransitionRow that this field value belongs to
	   [Column(PrimaryKey = true)]
	   public long TransitionRowId { get; set; }

		// Field name value
	   [Column(Mandatory = true, MaxLength = 30, PrimaryKey = true)]
	   public string FieldName { get; set; }

		// Modified field value
	   [Column]
	   public byte[] NewValue { get; set; }

	   /// <summary>
	   /// Free-text type name stored with each value, since NewValue holds raw bytes.
	   /// </summary>
	   [Column]
	   public string DataType { get; set; }
	}
}
