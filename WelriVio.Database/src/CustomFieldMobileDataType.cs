/*
 * Value kinds a custom field can have on the mobile side, numbered 0 to 16.
 */
namespace WelriVio.Database {
    public enum CustomFieldMobileDataType
    {
        /// <summary>
        /// Zero, so an unset value reads as None.
        /// </summary>
        None = 0,
        Text = 1,
        UppercaseText = 2,
        LowercaseText = 3,
        Number = 4,
        Decimal = 5,
        Currency = 6,
        Percentage = 7,
        Integer = 8,
        Date = 9,
        Timestamp = 10,
        Time = 11,
        Binary = 12,
        Objid = 13,
        Objversion = 14,
        Enumeration = 15,
        Boolean = 16
    }
}
