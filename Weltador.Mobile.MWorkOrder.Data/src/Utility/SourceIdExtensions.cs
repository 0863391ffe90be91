namespace Weltador.Mobile.MWorkOrder.Data.Utility
{
    /// <summary>
    /// Source ids of work orders and tasks are work order numbers (NewWorkForms in Weltador.Mobile.MWorkOrder.Core sets them so).
    /// </summary>
    public static class SourceIdExtensions
    {
        /// <summary>
        /// A number has no case: lowercasing a source id leaves it as it is.
        /// </summary>
        public static long? ToLower(this long? sourceId) => sourceId;
    }
}
