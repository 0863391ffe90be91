namespace WelriVio.Metadata
{
    /// <summary>
    /// The classification of a page.
    /// </summary>
    public enum PageClassification
    {
        /// <summary>
        /// A detail page.
        /// </summary>
        Detail,

        /// <summary>
        /// An assistant.
        /// </summary>
        Assistant,

        /// <summary>
        /// An assistant that holds pages defined at a level below itself.
        /// </summary>
        DynamicAssistant,

        /// <summary>
        /// The members below carry no summaries and keep their declared order, so numeric values
        /// shift if a member is inserted above them.
        /// </summary>
        CommandPage,
        Tree,
        Workflow,
        MediaDetail,
        MediaList,
        DocumentDetail,
        DocumentList,
        ProcessViewer,
        None
    }
}
