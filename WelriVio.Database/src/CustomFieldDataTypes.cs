namespace WelriVio.Database
{
    /// <summary>
    /// This enumeration corresponds to metadata constants for field 'DATA_TYPE'
    /// in view METAAPP_PERSISTENT_ATTRIB.
    /// </summary>
    public enum CustomFieldDataTypes
    {
        /// <summary>
        /// Equivalent with metadata constant DBSTRING.
        /// </summary>
        String = 0,
        /// <summary>
        /// Equivalent with metadata constant DBNUMBER.
        /// </summary>
        Number = 1,
        /// <summary>
        /// Equivalent with metadata constant DBDATE.
        /// </summary>
        Date = 2,
        /// <summary>
        /// Equivalent with metadata constant DBLONGTEXT.
        /// </summary>
        LongText = 3,
        /// <summary>
        /// Equivalent with metadata constant DBBLOB.
        /// </summary>
        Blob = 4,
        /// <summary>
        /// Equivalent with metadata constant DBENUMERATION.
        /// </summary>
        Enumeration = 5,
        /// <summary>
        /// Equivalent with metadata constant DBREFERENCE.
        /// </summary>
        Reference = 6
    }
}
