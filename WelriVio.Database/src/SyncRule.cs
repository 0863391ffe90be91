namespace WelriVio.Database
{
    // Column sync qualifications
    public enum SyncRule
    {
        /// <summary>
        /// Modified is zero, so it is the default sync rule.
        /// </summary>
        Modified = 0x00,  // Only if the column has changed
        Never = 0x01,     // Came from the database - no changes to be made ever
        Always = 0x02,    // Sync on every update
        ClientWins = Modified
    }
}
