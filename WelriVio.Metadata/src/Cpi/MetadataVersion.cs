namespace WelriVio.Metadata.Cpi
{
    /// <summary>
    /// An enum describing keeping track of the different versions of metadata that
    /// have existed since Update 4 was released.
    /// </summary>
    public enum MetadataVersion
    {
        /// <summary>
        /// Values match update numbers; 6 and 7 have no member, so casts yield undefined values.
        /// </summary>
        Update4 = 4,
        Update5 = 5,
        Update8 = 8,
    }
}
