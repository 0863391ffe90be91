using System;

namespace WelriVio.Data.Transitions
{
	/// <summary>
	/// Groups transition rows that share a TransitionId; the key is assigned by the database.
	/// </summary>
	[Table(Name = "fnd$transition_grouping", System = true)]
	public class Transition
	{
		// Unique transition id
		[Column(PrimaryKey = true, AutoIncrement = true)]
		public long TransitionId { get; set; }

		// Time when the transition is established
		[Column]
		public DateTime Timestamp { get; set; }
	}
}
