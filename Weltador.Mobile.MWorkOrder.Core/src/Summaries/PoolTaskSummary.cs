/*
 * Presents a job task row as one list item, together with its work order, its priority and
 * optional reported and actual equipment objects. The task is the primary row item and the others
 * are attached as secondary row items. Both layouts show the order number, task sequence,
 * assignment type and description rows, and the large one adds the work type and priority
 * identifiers.
 */
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    [Summary]
    public class PoolTaskSummary : SummaryBase<PoolTaskSummary>
    {
        /// <summary>
        /// Because this name is empty, the default layout is also registered under the name used
        /// for small layouts.
        /// </summary>
        public const string SmallLayoutName = "";
        public const string LargeLayoutName = "Large";

        private JtTaskRow _jtTask;
        private MobileWorkOrderRow _mobileWorkOrder;
        private EquipmentObjectRow _reportedObject;
        private EquipmentObjectRow _actualObject;

        [SummaryRowItem(IsPrimary = true)]
        public JtTaskRow JtTask
        {
            get { return _jtTask; }
            set
            {
                if (_jtTask != value)
                {
                    _jtTask = value;
                    OnPropertyChanged(() => JtTask);
                }
            }
        }

        [SummaryRowItem]
        public EquipmentObjectRow ReportedObject
        {
            get { return _reportedObject; }
            set
            {
                if (_reportedObject != value)
                {
                    _reportedObject = value;
                    OnPropertyChanged(() => ReportedObject);
                }
            }
        }

        [SummaryRowItem]
        public EquipmentObjectRow ActualObject
        {
            get { return _actualObject; }
            set
            {
                if (_actualObject != value)
                {
                    _actualObject = value;
                    OnPropertyChanged(() => ActualObject);
                }
            }
        }

        [SummaryRowItem]
        public MobileWorkOrderRow MobileWorkOrder
        {
            get { return _mobileWorkOrder; }
            set
            {
                if (_mobileWorkOrder != value)
                {
                    _mobileWorkOrder = value;
                    OnPropertyChanged(() => MobileWorkOrder);
                }
            }
        }

        /// <summary>
        /// Set once in the constructor; the private setter raises no change notification.
        /// </summary>
        [SummaryRowItem]
        public MaintenancePriorityRow Priority { get; private set; }

        [SummaryRowItem]
        public JtExecutionInstanceRow ExecutionInstanceRow {get; private set;}

        /// <summary>
        /// Only JtTask goes through its notifying setter. The other rows are written straight to
        /// fields or to private setters, so construction raises no notifications for them. The
        /// reported and actual objects may be left out, and then they stay null.
        /// </summary>
        public PoolTaskSummary(JtTaskRow jtTask, MobileWorkOrderRow mobileWorkOrder, MaintenancePriorityRow priority, EquipmentObjectRow reportedObject = null, EquipmentObjectRow actualObject = null)
        {
            JtTask = jtTask;
            _mobileWorkOrder = mobileWorkOrder;
            _reportedObject = reportedObject;
            _actualObject = actualObject;
            Priority = priority;
        }

        [SummaryLayout]
        [SummaryLayout(Name = SmallLayoutName)]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            // The order number and the task sequence share the first row.
            builder.AddRow(Path(x => x.JtTask.WoNo), Path(x => x.JtTask.TaskSeq));
            builder.AddRow(Path(x => x.MobileWorkOrder.AssignmentType));
            builder.AddRow(Path(x => x.JtTask.Description));
        }

        /// <summary>
        /// The priority shown here comes from JtTask.PriorityId, not from the Priority row passed
        /// to the constructor.
        /// </summary>
        [SummaryLayout(Name = LargeLayoutName)]
        public static void LargeLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.JtTask.WoNo), Path(x => x.JtTask.TaskSeq));
            builder.AddRow(Path(x => x.MobileWorkOrder.AssignmentType));
            builder.AddRow(Path(x => x.JtTask.Description));
            builder.AddRow(Path(x => x.JtTask.WorkTypeId));
            builder.AddRow(Path(x => x.JtTask.PriorityId));
        }
    }
}
