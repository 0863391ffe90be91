/*
 * String keys for workflow actions, held as 46 const fields whose values match their names except
 * ARRIVE. C# compiles const values into every referencing assembly, so a changed value only
 * reaches callers after they are rebuilt.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public static class WorkFlowAction
    {
        /// <summary>
        /// Comparisons with == on these strings are ordinal and case-sensitive, so "accept" does
        /// not equal ACCEPT.
        /// </summary>
        public const string ACCEPT = "ACCEPT";
        public const string AUTO_TIME_RECORDS = "AUTO_TIME_RECORDS";
        public const string CONNECTED_WORK_ASSIGNMENTS = "CONNECTED_WORK_ASSIGNMENTS";
        public const string CUSTOMER_SIGNATURE = "CUSTOMER_SIGNATURE";
        public const string DOCUMENT_ATTACHMENTS = "DOCUMENT_ATTACHMENTS";
        public const string EDIT_WORK_ASSIGNMENT = "EDIT_WORK_ASSIGNMENT";
        public const string EFORMS = "EFORMS";
        public const string ENGINEER_SIGNATURE = "ENGINEER_SIGNATURE";
        public const string EXPENSES = "EXPENSES";
        public const string ISSUE_MATERIALS = "ISSUE_MATERIALS";
        public const string JOBS = "JOBS";
        public const string KEEP_WA_AFTER_COMPLETION = "KEEP_WA_AFTER_COMPLETION";
        public const string MATERIALS = "MATERIALS";
        /// <summary>
        /// MATERIAL_OVER_ISSUE lacks the S that MATERIALS and MATERIALS_PREVIOUS keep, so any
        /// lookup must match each value exactly.
        /// </summary>
        public const string MATERIAL_OVER_ISSUE = "MATERIAL_OVER_ISSUE";
        public const string MATERIALS_PREVIOUS = "MATERIALS_PREVIOUS";
        public const string MULTIPLE_WORK_ASSIGNMENTS = "MULTIPLE_WORK_ASSIGNMENTS";
        /// <summary>
        /// NEW_TASK is also a prefix of NEW_TASK_ON_TASK_STEP and NEW_TASK_ON_WO_ACTION, so a
        /// StartsWith check on it would match all three.
        /// </summary>
        public const string NEW_TASK = "NEW_TASK";
        public const string NEW_TASK_ON_TASK_STEP = "NEW_TASK_ON_TASK_STEP";
        public const string NEW_TASK_ON_WO_ACTION = "NEW_TASK_ON_WO_ACTION";
        public const string NEW_WO_ON_TASK_STEP = "NEW_WO_ON_TASK_STEP";
        public const string NEW_WO_ON_WO_ACTION = "NEW_WO_ON_WO_ACTION";
        public const string NEW_WORK_ASSIGNMENT = "NEW_WORK_ASSIGNMENT";
        public const string OBJECT_SPARES = "OBJECT_SPARES";
        public const string ONHOLD = "ONHOLD";
        public const string ONROUTE = "ONROUTE";
        public const string PARTS_MY_STOCK = "PARTS_MY_STOCK";
        public const string PARTS_PROJECT_STOCK = "PARTS_PROJECT_STOCK";
        public const string PICTURES = "PICTURES";
        public const string PLAN_MATERIALS = "PLAN_MATERIALS";
        public const string PURCHASE_REQUEST = "PURCHASE_REQUEST";
        public const string REPORT_AFTER_ENGINEER_SIGN = "REPORT_AFTER_ENGINEER_SIGN";
        public const string REPORT_BEFORE_CUSTOMER_SIGN = "REPORT_BEFORE_CUSTOMER_SIGN";
        public const string REPORT_IN_WORK_ORDER = "REPORT_IN_WORK_ORDER";
        public const string REPORT_IN_TASK = "REPORT_IN_TASK";
        public const string RESTART = "RESTART";
        public const string RETURNS = "RETURNS";
        public const string RETURN_TRAVEL_TIME_RECORDS = "RETURN_TRAVEL_TIME_RECORDS";
        public const string STOP_TIME = "STOP_TIME";
        public const string SUSPEND = "SUSPEND";
        public const string TASK_STEPS = "TASK_STEPS";
        public const string TIME = "TIME";
        public const string WO_REPORTS = "WO_REPORTS";
        public const string WORK_ASSIGNMENT_JOURNAL = "WORK_ASSIGNMENT_JOURNAL";
        /// <summary>
        /// MEASUREMENTS, ARRIVE and INCOMPLETE come after the alphabetical run above.
        /// </summary>
        public const string MEASUREMENTS = "MEASUREMENTS";
        /// <summary>
        /// ARRIVE is the one name whose value differs, holding "WAITING_AT_LOCATION", so a lookup
        /// by the string "ARRIVE" matches nothing.
        /// </summary>
        public const string ARRIVE = "WAITING_AT_LOCATION";
        public const string INCOMPLETE = "INCOMPLETE";
    }
}
