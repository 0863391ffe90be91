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
        Initialized_WithInitRequired = 60,
        Initialized_WithMetaRefreshRequired = 70,
        Failed = 3,
        UpdateMetadata_AfterMessagesSent = 6,
        InitRequiredWaitingForServerMessages = 8,
        MetadataUpdateRequired = 12,
        FullRefreshRequired = 15,

        // The names the sync service and the screens use for the same states.
        Uninitialized = Unknown,
        ReadyForFirstTime = Unknown,
        Cancel = Unknown,
        InitFailed = Failed,
        DontInitializeTillNextMessagesAreSent = Required_AfterMessagesSent,
        InitializationRequestRequired = Required,
        Waiting = SentRequest,
        MinDataAvailable = Initialized,
        OtherDataInitialized = Initialized,
        InitializedWaitingForId = Initialized,
        Completed = Initialized,
        ReinitializationRequired = Initialized_WithInitRequired,
        MetadataRefreshRequired = Initialized_WithMetaRefreshRequired,
        DontUpdateMetadataTillNextMessagesAreSent = UpdateMetadata_AfterMessagesSent
    }
}
