namespace WelriVio.UI.Model
{
    /// <summary>
    /// How a value is shown and edited. UndialablePhoneNumber shows a number without offering to
    /// call it.
    /// </summary>
    public enum ContentType
    {
        Text = 0,
        Paragraph,
        Email,
        Name,
        Url,
        PhoneNumber,
        UndialablePhoneNumber,
        Timestamp,
        TimestampUtc,
        Date,
        Time,
        Password,
        Boolean,
        Number,
        Decimal,
        Percentage,
        Currency,
        MultiEnumeration,
        /// <summary>
        /// A single word, such as a code: typed without suggestions.
        /// </summary>
        Word,
    }
}
