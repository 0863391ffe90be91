/*
 * Collects everything shown in a work task report: the work task, signatures, material, expense,
 * time, picture, return and purchase request lines, address, customer and child reports. Most
 * Show* properties decide whether a section appears by looking for an enabled, mandatory workflow
 * action of the matching name, and otherwise by whether that section has any data. Callers set the
 * data properties and then call SetupCalculatedFieldData, which derives FullAddress, the Base64
 * signatures, FullScheduled, HideContact and the UserId stamp. Several data sections are typed
 * object and are read back as IEnumerable<object>.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    // Expert to create a report object for the work task (there should be everything that will get reported)
    public class EiReportObject
    {
        /// <summary>
        /// Backing field for ExecutionInstance; its setter also empties StateLabel when given null.
        /// </summary>
        private WorkTask _executionInstance;
        /// <summary>
        /// Kept as object; its setter derives HideMaterialRequisitionLines from the assigned value.
        /// </summary>
        private object _materialRequisitionLines;
        /// <summary>
        /// Kept as object; its setter derives HideExpenses from the assigned value.
        /// </summary>
        private object _expenses;
        /// <summary>
        /// Backing field for PurchReqLines; each assignment recomputes HidePurchReqLines.
        /// </summary>
        private IEnumerable<MobilePurchReqLineRow> _purchReqLine;

        /// <summary>
        /// SetupSignatureData copies this row's image and signer name into CustSignature and
        /// CustomerSignedBy, and ShowCustomerSignature is true whenever this row is set.
        /// </summary>
        public MobileTaskSignatureRow WoSignatureCustomer { get; set; }
        /// <summary>
        /// SetupSignatureData copies only this row's image into TechSignature;
        /// ShowEngineerSignature is true whenever this row is set.
        /// </summary>
        public MobileTaskSignatureRow WoSignatureEngineer { get; set; }

        public MobileWorkflowCfgFilterRow Filter { get; set; }

        /// <summary>
        /// Workflow action configuration; when null, ShowReportIn is true and every other
        /// action-based Show* property falls back to whether its data is present.
        /// </summary>
        public IEnumerable<MobileWorkflowCfgActionRow> Actions { get; set; }

        public WorkTask ExecutionInstance
        {
            get { return _executionInstance; }
            // Setting null empties StateLabel; setting a work task leaves StateLabel unchanged, so
            // the label must be set separately.
            set
            {
                _executionInstance = value;
                if (_executionInstance == null)
                {
                    StateLabel = string.Empty;
                }
            }
        }
        /// <summary>
        /// ShowChildren is true only when this list is non-null and holds at least one report.
        /// </summary>
        public List<EiReportObject> ChildReportObjects { get; set; }
        public object WorkOrderReturns { get; set; }
        
        public object EquipmentObjectParams { get; set; }

        /// <summary>
        /// Changed only by the MaterialRequisitionLines setter.
        /// </summary>
        public bool HideMaterialRequisitionLines { get; private set; }
        public object MaterialRequisitionLines
        {
            get
            {
                return _materialRequisitionLines;
            }

            set
            {
                _materialRequisitionLines = value;
                // A non-null value is viewed as IEnumerable<object>; the flag becomes true when it
                // has at least one line, so a two-line list gives true and an empty list gives
                // false.
                if (_materialRequisitionLines != null)
                {
                    var numRequisitionLines = _materialRequisitionLines as IEnumerable<object>;
                    HideMaterialRequisitionLines = numRequisitionLines.Any();
                }
                else
                {
                    HideMaterialRequisitionLines = false;
                }
            }
        }
        /// <summary>
        /// Changed only by the Expenses setter.
        /// </summary>
        public bool HideExpenses { get; private set; }
        public object Expenses 
        {
            get
            {
                return _expenses;
            }

            set
            {
                _expenses = value;
                // Same rule as MaterialRequisitionLines: true for a sequence with an element,
                // false for null or an empty sequence.
                if (_expenses != null)
                {
                    var numExpense = _expenses as IEnumerable<object>;
                    HideExpenses = numExpense.Any();
                }
                else
                {
                    HideExpenses = false;
                }
            }
        }
        /// <summary>
        /// ShowTime reads this as IEnumerable&lt;object&gt;; any other type counts as no time
        /// reports.
        /// </summary>
        public object TimeReports { get; set; }
        /// <summary>
        /// ShowPictures reads this as IEnumerable&lt;object&gt;; any other type counts as no
        /// pictures.
        /// </summary>
        public object Pictures { get; set; }
        public string CustomerSignedBy { get; set; }
        /// <summary>
        /// Base64 text of the customer signature image, written by SetupSignatureData.
        /// </summary>
        public string CustSignature { get; set; }
        public string TechSignature { get; set; }
        /// <summary>
        /// Start and finish text built by SetupFullScheduled; it is left untouched when either date
        /// is missing.
        /// </summary>
        public string FullScheduled { get; set; }
        /// <summary>
        /// Lowercase "true" or "false" text set by SetupHideContact.
        /// </summary>
        public string HideContact { get; set; }
        public string CompletedRouteWos { get; set; }

        public bool HidePurchReqLines { get; private set; }
        public IEnumerable<MobilePurchReqLineRow> PurchReqLines
        {
            get
            {
                return _purchReqLine;
            }

            set
            {
                _purchReqLine = value;
                // Null and empty both give false; one or more lines give true.
                HidePurchReqLines = _purchReqLine != null && _purchReqLine.Any();
            }
        }
        public ActiveWorkOrderRow SeparateWorkOrder { get; set; }
        public string ReportInErrorTypeForDisplay { get; set; }
        public string ReportInErrClassForDisplay { get; set; }

        public ActiveWorkOrderRow RouteWorkOrder { get; set; }
        public JtTaskAddressRow Address { get; set; }
        public CustomerRow Customer { get; set; }

        /// <summary>
        /// Emptied when ExecutionInstance is set to null; otherwise set only from outside.
        /// </summary>
        public string StateLabel { get; set; }

        /// <summary>
        /// Stamp of the form "user employeeNo at timestamp", written by SetupCalculatedFieldData.
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// Comma-joined address text produced by SetFullAddress.
        /// </summary>
        public string FullAddress { get; set; }

        public bool ShowReportIn
        {
            // True when no action configuration is loaded, or when at least one REPORT_IN_TASK
            // action is marked used in the application; the mandatory flag plays no part here.
            get { return Actions == null || Actions.Count(a => a.Action == "REPORT_IN_TASK" && a.UsedInApplication == FndBoolean.True) > 0; }            
        }
        public bool ShowMaterials
        {
            get
            {
                // Only the first enabled MATERIALS action is considered; if it is mandatory the
                // section shows even with no lines, otherwise it shows only when there are lines.
                var reportInLinesModule = Actions?.FirstOrDefault(a => a.Action == "MATERIALS" && a.UsedInApplication == FndBoolean.True);
                // A value that is not an IEnumerable<object> becomes null here and counts as
                // having no lines.
                var requisitionLines = MaterialRequisitionLines as IEnumerable<object>;

                if(reportInLinesModule != null && reportInLinesModule.Mandatory.Value == FndBoolean.True) return true;

                return requisitionLines != null && requisitionLines.Any();
            }
        }
        public bool ShowReturns
        {
            get
            {
                // Same mandatory-or-data rule as ShowMaterials, using the RETURNS action and
                // WorkOrderReturns.
                var reportInLinesModule = Actions?.FirstOrDefault(a => a.Action == "RETURNS" && a.UsedInApplication == FndBoolean.True);
                var returnLines = WorkOrderReturns as IEnumerable<object>;

                if (reportInLinesModule != null && reportInLinesModule.Mandatory.Value == FndBoolean.True) return true;

                return returnLines != null && returnLines.Any();
            }
        }
        public bool ShowExpenses
        {
            get
            {
                // Same mandatory-or-data rule, using the EXPENSES action and Expenses.
                var expensesModule = Actions?.FirstOrDefault(a =>
                    a.Action == "EXPENSES" && a.UsedInApplication == FndBoolean.True);
                var expenseLines = Expenses as IEnumerable<object>;

                if (expensesModule != null && expensesModule.Mandatory.Value == FndBoolean.True) return true;

                return expenseLines != null && expenseLines.Any();
            }
        }
        public bool ShowTime
        {
            get
            {
                // Same mandatory-or-data rule, using the TIME action and TimeReports.
                var timeModule = Actions?.FirstOrDefault(a => a.Action == "TIME" && a.UsedInApplication == FndBoolean.True);
                var timeReports = TimeReports as IEnumerable<object>;

                if (timeModule != null && timeModule.Mandatory.Value == FndBoolean.True) return true;

                return timeReports != null && timeReports.Any();
            }
        }
        public bool ShowPurchaseRequest
        {
            get
            {
                // Same mandatory-or-data rule for PURCHASE_REQUEST, but the data test reads the
                // typed PurchReqLines directly with no object cast.
                var purchaseRequest = Actions?.FirstOrDefault(a => a.Action == "PURCHASE_REQUEST" && a.UsedInApplication == FndBoolean.True);

                if (purchaseRequest != null && purchaseRequest.Mandatory.Value == FndBoolean.True) return true;
                return PurchReqLines != null && PurchReqLines.Any();
            }
        }
        public bool ShowPictures
        {
            get
            {
                // Same mandatory-or-data rule, using the PICTURES action and Pictures.
                var picturesModule = Actions?.FirstOrDefault(a => a.Action == "PICTURES" && a.UsedInApplication == FndBoolean.True);
                var picturesLines = Pictures as IEnumerable<object>;

                if (picturesModule != null && picturesModule.Mandatory.Value == FndBoolean.True) return true;

                return picturesLines != null && picturesLines.Any();
            }
        }
        public bool ShowCustomerSignature
        {
            get
            {
                // For signatures the data test is only whether the signature row exists, not
                // whether it holds an image.
                var signature = Actions?.FirstOrDefault(a => a.Action == "CUSTOMER_SIGNATURE" && a.UsedInApplication == FndBoolean.True);
                if (signature != null && signature.Mandatory.Value == FndBoolean.True) return true;

                return WoSignatureCustomer != null;
            }
        }
        /// <summary>
        /// True when either the customer or the engineer signature section is shown.
        /// </summary>
        public bool ShowSignature {get { return ShowCustomerSignature || ShowEngineerSignature;} }

        public bool ShowEngineerSignature
        {
            get
            {
                // Same rule as ShowCustomerSignature, using ENGINEER_SIGNATURE and
                // WoSignatureEngineer.
                var signature = Actions?.FirstOrDefault(a => a.Action == "ENGINEER_SIGNATURE" && a.UsedInApplication == FndBoolean.True);
                if (signature != null && signature.Mandatory.Value == FndBoolean.True) return true;

                return WoSignatureEngineer != null;
            }
        }

        public bool ShowChildren
        {
            get { return ChildReportObjects != null && ChildReportObjects.Any(); }
        }

        public void SetFullAddress()
        {
            // Without an address, FullAddress keeps whatever value it had before.
            if (Address == null) return;

            // Parts are joined in order 1 to 6, skipping null or empty ones; for example Address1
            // "A", Address2 empty and Address3 "B" give "A, B".
            var sb = new StringBuilder();
            AddAddressPart(sb, Address.Address1);
            AddAddressPart(sb, Address.Address2);
            AddAddressPart(sb, Address.Address3);
            AddAddressPart(sb, Address.Address4);
            AddAddressPart(sb, Address.Address5);
            AddAddressPart(sb, Address.Address6);

            FullAddress = sb.ToString();
        }

        public string ReportInPriorityForDisplay { get; set; }
        public string ReportInCauseForDisplay { get; set; }
        public string ReportInActionForDisplay { get; set; }

        private static void AddAddressPart(StringBuilder sb, string addressPart)
        {
            if (!string.IsNullOrEmpty(addressPart))
            {
                // The separator goes only between appended parts, so the first non-empty part
                // never gets a leading comma, even when earlier parts were empty.
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }
                sb.Append(addressPart);
            }
        }
        public void SetupSignatureData()
        {
            // Nothing is copied without a work task, even when signature rows are present.
            if (ExecutionInstance == null) return; 
            
            // A row without image bytes leaves CustSignature and CustomerSignedBy as they were.
            if (WoSignatureCustomer != null && WoSignatureCustomer.MobSignature != null)
            {
                this.CustSignature = Convert.ToBase64String(WoSignatureCustomer.MobSignature);
                this.CustomerSignedBy = WoSignatureCustomer.MobSignedBy;
            }

            if (WoSignatureEngineer != null && WoSignatureEngineer.MobSignature != null)
            {
                this.TechSignature = Convert.ToBase64String(WoSignatureEngineer.MobSignature);
            }
        }

        /// <summary>
        /// ExecutionInstance and its ActiveWorkOrder are read without null checks, so both must be
        /// set before SetupCalculatedFieldData runs.
        /// </summary>
        private void SetupFullScheduled()
        {
            DateTime? start = null;
            DateTime? finish = null;

            var aws = ExecutionInstance.ActiveWorkOrder;

            // The first non-null of planned start, fixed start, earliest start and real start is
            // used.
            start = aws.PlanSDate ?? aws.FixedStartDate ?? aws.EarliestStartDate ?? aws.RealSDate;

            // Planned finish is used, else latest finish.
            finish = aws.PlanFDate ?? aws.LatestFinish;
            
            if (start.HasValue && finish.HasValue)
            {
                // "g" is the current culture's short date plus short time, giving text like "start
                // - finish" in the device's format.
                FullScheduled = string.Format("{0} - {1}", start.Value.ToString("g"), finish.Value.ToString("g"));    
            }
        }

        private void SetupHideContact(Interfaces.IUser userInfo)
        {
            // Contact button is available for all users, 
            // View this as a "just in case" set-up
            HideContact = "false";
            // Yields "true" only for asset management users, lowercased from bool.ToString.
            HideContact = (userInfo.MobileUserType == Enumerations.UserType.AssetManagement).ToString().ToLower();
        }

        /// <summary>
        /// Derives all calculated fields in one pass; SetupSignatureData's early return does not
        /// stop the steps after it.
        /// </summary>
        public void SetupCalculatedFieldData(Interfaces.IUser userInfo)
        {
            this.SetFullAddress();
            this.SetupSignatureData();
            this.SetupFullScheduled();
            this.SetupHideContact(userInfo);
            // "s" is the sortable yyyy-MM-ddTHH:mm:ss pattern, taken from local time at the moment
            // of the call.
            this.UserId = string.Format("{0} {1} at {2}",userInfo.UserId,userInfo.EmployeeNo, DateTime.Now.ToString("s"));
        }

    }
}
