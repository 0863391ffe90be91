namespace WelriVio.Data.Transitions
{
	/// <summary>
	/// Stored as integers in transition rows, so the numeric values must stay fixed.
	/// </summary>
	public enum SyncState
	{
		// Operation is mde offline, and not yet sent to the server
		Unsent = 0,

		// Operation sent to the server,  waiting for remote transaction to finish
		Sent = 1,

		// Server sent a response and the response is being handled.
		SentAcknowledged = 2,

		// Failed to retrieve results from server.
		Failed = 3
	}
}
