/*
 * Describes how a linked job task is shown as a summary. It holds the task row together with its
 * mobile work order, its active work order, and the reported and actual equipment objects. It also
 * declares two layouts that pick cells from these by property path. Each setter stores a new value
 * and raises a change notification only when the value differs from the current one by !=, so
 * reassigning the same value is silent. The constructor fills all five slots once, and the static
 * layout methods read values only through the paths they register.
 */
using System.Linq.Expressions;
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    [Summary]
    public class LinkedTaskSummary : SummaryBase<LinkedTaskSummary>
    {
        public const string SmallLayoutName = "";
        public const string LargeLayoutName = "Large";

        /// <summary>
        /// Backing fields for the properties below; the constructor writes most of them directly
        /// rather than through the setters.
        /// </summary>
        private JtTaskRow _jtTask;
        private MobileWorkOrderRow _mobileWorkOrder;
        private ActiveWorkOrderRow _activeWorkOrder;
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
        public ActiveWorkOrderRow ActiveWorkOrder
        {
            get { return _activeWorkOrder; }
            set
            {
                if (_activeWorkOrder != value)
                {
                    _activeWorkOrder = value;
                    OnPropertyChanged(() => ActiveWorkOrder);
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
                    OnPropertyChanged(()=>MobileWorkOrder);
                }
            }
        }

        public LinkedTaskSummary(JtTaskRow jtTask, MobileWorkOrderRow mobileWorkOrder, ActiveWorkOrderRow activeWorkOrder, EquipmentObjectRow reportedObject, EquipmentObjectRow actualObject)
        {
            // Only JtTask is set through its property, so it is the only value that raises a
            // change notification during construction; the other four are stored straight into
            // their fields.
            JtTask = jtTask;
            _mobileWorkOrder = mobileWorkOrder;
            _activeWorkOrder = activeWorkOrder;
            _reportedObject = reportedObject;
            _actualObject = actualObject;
        }

        /// <summary>
        /// Registered twice, as the unnamed layout and under SmallLayoutName. The first row puts
        /// the originating system id and the task's mobile task id side by side.
        /// </summary>
        [SummaryLayout]
		[SummaryLayout(Name = SmallLayoutName)]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path<string>(x => x.ActiveWorkOrder.OriginatingSystemId), Path<string>(x => x.JtTask.MobileTaskId));
			builder.AddRow(Path<MobileAssignmentType?>(x =>x.MobileWorkOrder.AssignmentType));
			builder.AddRow(Path<string>(x => x.JtTask.Description));
        }

        /// <summary>
        /// Keeps the default layout's first row and the description row, drops the assignment type,
        /// and adds three rows: the reported object's name, the work type and the priority.
        /// </summary>
        [SummaryLayout(Name = LargeLayoutName)]
        public static void LargeLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path<string>(x => x.ActiveWorkOrder.OriginatingSystemId), Path<string>(x => x.JtTask.MobileTaskId));
            builder.AddRow(Path<string>(x => x.JtTask.Description));
            builder.AddRow(Path<string>(x => x.ReportedObject.MchName));
            builder.AddRow(Path<string>(x => x.JtTask.WorkTypeId));
            builder.AddRow(Path<string>(x => x.JtTask.PriorityId));
        }
    }
}
