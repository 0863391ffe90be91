namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    /// <summary>
    /// Unknown is 0, so a default-initialized value reads as Unknown.
    /// </summary>
    public enum AppFeatureType
    {
        /// <summary>
        /// Keep Unknown first so that the default value stays Unknown.
        /// </summary>
        Unknown,
        About,
        Login,
        Logout,
        Home,
        WorkOrders,
        WorkOrdersNotPool,
        PoolTasks,
        Objects,
        Measurements,
        PurchaseOrderReceipts,
        Stock,
        StockMove,
        Questionnaires,
        SyncMonitor,
        NewWorkOrder,
        Integration,
        BugReport,
        ExportDb,
    }
}
