namespace WelriVio.Services.Sync
{
    /// <summary>
    /// Manages how the sync delivers the MessageOut data to the server
    /// 
    /// At present we can deliver a sequence of messages for the same object ID and the server will process them in order - this is used for objects that need more life cycle rather than just create
    /// The server will return the USED_NAME - but only when the last name in the list has been given to the server
    /// 
    /// As a more robust option we can also send a group of objects associated with a single list, in this scenario the master record has already been created (or will be) and now we need to send a LOB
    /// or a set of catalogue entries related to that, this method has the benefit of allowing for all records to be sent in a single message, this has the added bonus of avoiding sending broken data as we can't
    /// determine that we get the whole group of messages at once, with the MessageSequence we might get just the first or second messages separately as the send cycle isn't atomic
    /// </summary>
    public enum SyncUploadType
    {
        /// <summary>
        /// No data to upload during this sync
        /// </summary>
        None,
        /// <summary>
        /// Sequential data to upload during this sync
        /// </summary>
        MessageSequence,
        /// <summary>
        /// Associated data to upload during this sync, this has the downside that the whole set must be processed by the server at once so none of the messages can be processed on their own
        /// </summary>
        MessageGroup,
        /// <summary>
        /// Messages are sent transaction by transaction, in the order the rows were changed
        /// </summary>
        RowType,
        /// <summary>
        /// Each message is sent on its own, whatever transaction it belongs to
        /// </summary>
        TransactionIndependent
    }
}
