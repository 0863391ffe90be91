namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// Where a survey is started from: a workflow step of an execution instance, the employee, an
    /// object or a new work order. The entry point decides which surveys apply.
    /// </summary>
    public class SurveyEntryPoint
    {
        public MobileWorkflowType Workflow { get; set; }
        public long? ExecutionInstanceSeq { get; set; }
        public long? TaskSeq { get; set; }
        public long? MobileWorkOrderSeq { get; set; }
        public long? WoNo { get; set; }
        public long? RoundActionSeq { get; set; }
        public string MchCodeContract { get; set; }
        public string MchCode { get; set; }
        public NewWorkOrderCriteria NewWorkOrder { get; set; }

        /// <summary>
        /// Values of a work order that is being created, matched against the survey criteria.
        /// </summary>
        public class NewWorkOrderCriteria
        {
            public string Contract { get; set; }
            public string Company { get; set; }
            public string MchCode { get; set; }
            public string MchCodeContract { get; set; }
            public string OrgCode { get; set; }
            public string WorkTypeId { get; set; }
            public string PriorityId { get; set; }
            public string CustomerNo { get; set; }
            public double? LineNo { get; set; }
            public long? PmNo { get; set; }
            public string PmRevision { get; set; }
        }

        /// <summary>
        /// The surveys of a workflow step of an execution instance; with no workflow given they are
        /// the work assignment's own surveys. A transition that has no workflow gives null. Task
        /// and ExecutionInstance name the work assignment surveys, NewAssignment those of a new
        /// task.
        /// </summary>
        public static SurveyEntryPoint ForExecutionInstance(long? executionInstanceSeq, long? taskSeq, long? mobileWorkOrderSeq = null,
            MobileWorkflowType? workType = MobileWorkflowType.WorkAssignment)
        {
            if (workType == null)
            {
                return null;
            }

            var workflow = workType.Value;
            if (workflow == MobileWorkflowType.WorkAssignment || workflow == MobileWorkflowType.ExecutionInstance)
            {
                workflow = MobileWorkflowType.WorkAssignment;
            }
            else if (workflow == MobileWorkflowType.NewTask)
            {
                workflow = MobileWorkflowType.NewTask;
            }

            return new SurveyEntryPoint
            {
                Workflow = workflow,
                ExecutionInstanceSeq = executionInstanceSeq,
                TaskSeq = taskSeq,
                MobileWorkOrderSeq = mobileWorkOrderSeq
            };
        }

        public static SurveyEntryPoint ForEmployee()
        {
            return new SurveyEntryPoint { Workflow = MobileWorkflowType.Employee };
        }

        public static SurveyEntryPoint ForObject(string mchCodeContract, string mchCode)
        {
            return new SurveyEntryPoint
            {
                Workflow = MobileWorkflowType.ObjectInformation,
                MchCodeContract = mchCodeContract,
                MchCode = mchCode
            };
        }

        public static SurveyEntryPoint ForNewWorkOrder(ActiveWorkOrderRow workOrder)
        {
            return new SurveyEntryPoint
            {
                Workflow = MobileWorkflowType.NewWorkOrder,
                WoNo = workOrder.WoNo,
                NewWorkOrder = new NewWorkOrderCriteria
                {
                    Contract = workOrder.Contract,
                    Company = workOrder.Company,
                    MchCode = workOrder.MchCode,
                    MchCodeContract = workOrder.MchCodeContract,
                    OrgCode = workOrder.OrgCode,
                    WorkTypeId = workOrder.WorkTypeId,
                    PriorityId = workOrder.PriorityId,
                    CustomerNo = workOrder.CustomerNo
                }
            };
        }
    }
}
