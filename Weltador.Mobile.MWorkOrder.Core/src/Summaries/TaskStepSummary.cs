using System;
using System.Linq.Expressions;
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    /// <summary>
    /// Main summary about task step.
    /// </summary>
    [Summary]
    public class TaskStepSummary : SummaryBase<TaskStepSummary>
    {
        JtTaskStepRow _taskStep;
        EquipmentObjectRow _equipmentObject;
        bool _isEnabled;
        bool _canCompleteTaskSteps;

        /// <summary>
        /// Task Step.
        /// </summary>
        [SummaryRowItem(IsPrimary = true)]
        public JtTaskStepRow TaskStep
        {
            get { return _taskStep; }
            set
            {
                // Assigning the same row again raises no notification.
                if (_taskStep != value)
                {
                    _taskStep = value;
                    OnPropertyChanged(() => TaskStep);
                }
            }
        }

        /// <summary>
        /// Equipment Object. 
        /// It can be null if there is no contract or if part and location relation check was successful.
        /// </summary>
        [SummaryRowItem]
        public EquipmentObjectRow EquipmentObject
        {
            get { return _equipmentObject; }
            set
            {
                if (_equipmentObject != value)
                {
                    _equipmentObject = value;
                    // This setter raises the notification by property name string, unlike the
                    // expression form used by the other setters.
                    OnPropertyChanged("EquipmentObject");
                }
            }
        }

        /// <summary>
        /// Is the Task enabled.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            // The setter is private, so IsEnabled is fixed at construction from the task step
            // state.
            private set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    OnPropertyChanged(() => IsEnabled);
                }
            }
        }

        /// <summary>
        /// Indicates whether user can complete task steps.
        /// </summary>
        public bool CanCompleteTaskSteps
        {
            get { return _canCompleteTaskSteps; }
            private set
            {
                if (_canCompleteTaskSteps != value)
                {
                    _canCompleteTaskSteps = value;
                    OnPropertyChanged(() => CanCompleteTaskSteps);
                }
            }
        }

        /// <summary>
        /// Indicates an icon state of measurements for this task step.
        /// </summary>
        public MeasurementIconState MeasurementIcon { get; set; }

        /// <summary>
        /// Task step site coordinate latitude value.
        /// </summary>
        public double? MapLatitude { get; private set; }

        /// <summary>
        /// Task step site coordinate longitude value.
        /// </summary>
        public double? MapLongitude { get; private set; }

        /// <summary>
        /// MeasurementTaskStepSummary Constructor.
        /// Measurements available.
        /// </summary>
        /// <param name="taskStep">Task Step</param>
        /// <param name="msrIcon">State of Measurement icon.</param>
        /// <param name="canCompleteTaskSteps">User can complete this task steps.</param>
        /// <param name="equipmentObject">Equipment Object of the current task step</param>
        public TaskStepSummary(JtTaskStepRow taskStep, MeasurementIconState msrIcon, bool canCompleteTaskSteps, EquipmentObjectRow equipmentObject = null)
            : this(taskStep, equipmentObject)
        {
            // The chained constructor runs first, so TaskStep, EquipmentObject, IsEnabled and the
            // map coordinates are already set here.
            MeasurementIcon = msrIcon;
            // Only this constructor sets CanCompleteTaskSteps; the other leaves it false.
            CanCompleteTaskSteps = canCompleteTaskSteps;
        }

        /// <summary>
        /// JT_TASK_STEP Constructor.
        /// </summary>
        /// <param name="taskStep">Task Step</param>
        /// <param name="equipmentObject">Equipment Object of the current task step</param>
        public TaskStepSummary(JtTaskStepRow taskStep, EquipmentObjectRow equipmentObject = null)
        {
            TaskStep = taskStep;
            EquipmentObject = equipmentObject;
            // A null task step counts as enabled; only a step whose state is Completed is
            // disabled.
            IsEnabled = (TaskStep == null || TaskStep.Objstate != JtTaskStepStates.Done);
            // The null-conditional keeps both coordinates null when there is no task step.
            MapLatitude = TaskStep?.Latitude;
            MapLongitude = TaskStep?.Longitude;
        }

        /// <summary>
        /// Sets the default layout.
        /// </summary>
        /// <param name="builder">The summary layout builder.</param>
        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(
                Path((TaskStepSummary x) => x.TaskStep.Description)
            );

            builder.AddRow(
                Path((TaskStepSummary x) => x.TaskStep.Objstate)
            );

            // The description is limited to three lines on the default card.
            builder.SetMaxLines(Path((TaskStepSummary x) => x.TaskStep.Description), 3);
        }

        /// <summary>
        /// Sets the layout of the lookup field.
        /// </summary>
        [SummaryLayout(Name = "LookupField")]
        public static void LookupFieldLayout(ISummaryLayoutBuilder builder)
        {
            // The lookup field shows only the description, without the state row.
            builder.AddRow(
                Path((TaskStepSummary x) => x.TaskStep.Description));
        }
    }
}
