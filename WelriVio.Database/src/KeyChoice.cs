namespace WelriVio.Database
{
    /// <summary>
    /// DefaultKey is zero, so an unset choice uses the marked key columns.
    /// </summary>
    public enum KeyChoice
    {
        DefaultKey = 0x00,      // Include the marked columns
        AutoIncrementKey = 0x01,
        ObjKey = 0x02,          // Include only the row identity
        DataMembers = DefaultKey,
        Database = DefaultKey,
        ServerKeys = DefaultKey,
        AutoIncrement = AutoIncrementKey,
        ProvideRowVersion = ObjKey
    }
}
