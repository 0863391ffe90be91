namespace WelriVio.Data.Sync
{
    /// <summary>
    /// Members have explicit values with gaps. Unknown is zero, the value of a newly created
    /// DatabaseInfo.
    /// </summary>
    public enum InitializeStatus
    {
        Unknown,
        Required_AfterMessagesSent = 5,
        Required = 10,
        SentRequest = 20,
        InProgressSystem = 30,
        InProgressData = 40,
        /// <summary>
        /// Received initialized data at system initializing phase and thereby have success full database.
        /// </summary>
        Initialized = 50,
        /// <summary>
        /// Received initialized data at data initializing phase and thereby have success full database.
        /// </summary>
        Initialized_WithInitRequired = 60
    }
}
