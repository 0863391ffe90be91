/*
 * Lists the app's features as an int enum with 23 distinct values, from Unknown 0 to
 * SurveyEntryPoint 22, followed by alias names that share those values.
 */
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
        DevSupportSettings,
        EquipmentCheck,
        MaterialOrder,
        /// <summary>
        /// The values count up from Unknown, so inserting a member anywhere above would move
        /// SurveyEntryPoint from 22 to 23.
        /// </summary>
        SurveyEntryPoint,
        /// <summary>
        /// Each alias below equals its target; CreateNW is 15, like NewWorkOrder. A switch cannot
        /// use an alias and its target as separate cases, and ToString may return either name.
        /// </summary>
        CreateNW = NewWorkOrder,
        CreateWorkOrder = NewWorkOrder,
        EI = WorkOrders,
        ExecutionInstances = WorkOrders,
        ExecutionList = WorkOrders,
        Measurement = Measurements,
        Msr = Measurements,
        ObjectConnection = Objects,
        PartStock = Stock,
        PoolTask = PoolTasks,
        SeeEForms = Questionnaires,
        SeeMyPool = PoolTasks,
        SeeMyWork = WorkOrders,
        SeeObjects = Objects,
        SeeStock = Stock,
        StockTransactions = StockMove,
        Surveys = Questionnaires,
        XamarinIntegration = Integration,
        Operations = WorkOrders
    }
}
