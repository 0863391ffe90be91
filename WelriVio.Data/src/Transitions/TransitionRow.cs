namespace WelriVio.Data.Transitions
{
	[Table(Name = "fnd$transition_row", System = true)]
	public class TransitionRow
	{
		// Unique row id
		[Column(PrimaryKey = true, AutoIncrement = true)]
		public long RowId { get; set; }

		// Foreign key to the Transition entity
		[Column]
		public long TransitionId { get; set; }

		// If the row for this operation isn't uniquely referenced by the PrimaryKeyString value (see below),
		// a unique index value for the row is maintained separately and is used here.
		[Column]
		public long ModifiedRowId { get; set; }

		// The state of a transition row indicates whether an uploader should send the orf to the server or not
		[Column]
		public SyncState SyncState { get; set; }

		// The projection name if a projection used to create table, else null
		[Column]
		public string ProjectionName { get; set; }

		// Mandatory field identifying the table
		[Column(Mandatory = true, MaxLength = 30)]
		public string TableName { get; set; }

		// Identifies EntitySet to which the row belongs when table is not EntitySet's main table
		[Column(MaxLength = 30)]
		public string EntitySetName { get; set; }

		// An identifier that is unique in a certain way defining the source of this row change.
		[Column(MaxLength = 60)]
		public string ArraySource { get; set; }

		// This string identifies the kind of group this row belongs to for server side transaction control
		[Column]
		public string TransactionGroup { get; set; }

		// The datastore update operation corresponding to this row.
		[Column]
		public OperationType Operation { get; set; }

		// Error code when not null
		[Column(MaxLength = 32)]
		public string ErrorCode { get; set; }

		// Error message when not null
		[Column]
		public string ErrorMessage { get; set; }

		// Error detail when not null
		[Column]
		public string ErrorDetail { get; set; }

		// The primary key of the row affected, in string format.
		[Column]
		public string PrimaryKeyString { get; set; }

		/// <summary>
		/// Plain string column with no length limit, unlike the other identifier columns.
		/// </summary>
		[Column]
		public string SessionId { get; set; }

		/// <summary>
		/// Puts a failed row back in the queue: clears the error fields and marks it Unsent so the
		/// uploader sends it again.
		/// </summary>
		public void PrepareForResend()
		{
			SyncState    = SyncState.Unsent;
			ErrorCode    = null;
			ErrorMessage = null;
			ErrorDetail  = null;
		}
	}
}
