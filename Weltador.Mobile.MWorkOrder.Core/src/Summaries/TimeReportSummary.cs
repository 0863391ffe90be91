/*
 * Builds a display summary of one task clocking entry together with the employee and time type it
 * refers to. FromTaskTimeReport or the constructor set the three rows through their property
 * setters, so each raises change notification, and then derive EmployeeName. QuantityHours has no
 * field and is computed on each read from the clocking row, which is why the TaskClocking setter
 * signals it too. DefaultLayout arranges employee number, name, formatted hours, and start and
 * stop times into four rows.
 */
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Models;
using WelriVio.UI.Summaries;
using Weltador.Mobile.MWorkOrder.Localisation;
using Properties = Weltador.Mobile.MWorkOrder.Localisation.Properties.Resources;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    /// <summary>
    /// Represents summary information of TimeReports.
    /// </summary>
    [Summary()]
    public class TimeReportSummary : SummaryBase<TimeReportSummary>
    {
        #region Fields

        MobileTaskClockingRow _taskClocking;
        MaintEmployeeRow _employee;
        MobileTimeTypeRow _timeType;
        string _employeeName = string.Empty;
        string _timeTypeDesc = string.Empty;

        #endregion Fields

        #region Properties

        [SummaryRowItem(IsPrimary = true)]
        public MobileTaskClockingRow TaskClocking
        {
            get { return _taskClocking; }
            set
            {
                if (_taskClocking != value)
                {
                    _taskClocking = value;
                    OnPropertyChanged(() => TaskClocking);
                    // QuantityHours reads _taskClocking, so it is signalled here; without this a
                    // bound view would keep showing the old hours after the clocking row is
                    // replaced.
                    OnPropertyChanged(() => QuantityHours);
                }
            }
        }

        [SummaryRowItem()]
        public MaintEmployeeRow Employee
        {
            get { return _employee; }
            set
            {
                if (_employee != value)
                {
                    _employee = value;
                    OnPropertyChanged(() => Employee);
                }
            }
        }

        [SummaryRowItem()]
        public MobileTimeTypeRow TimeType
        {
            get { return _timeType; }
            set
            {
                if (_timeType != value)
                {
                    _timeType = value;
                    OnPropertyChanged(() => TimeType);
                }
            }
        }

        [SummaryItem()]
        public string EmployeeName
        {
            get { return _employeeName; }
            set
            {
                if (_employeeName != value)
                {
                    _employeeName = value;
                    OnPropertyChanged(() => EmployeeName);
                }
            }
        }

        [SummaryItem(NameResourceType = typeof(LocalisedStrings), NameResourceKey = "TimeTypeDesc")]
        public string TimeTypeDesc
        {
            get { return _timeTypeDesc; }
            set
            {
                if (_timeTypeDesc != value)
                {
                    _timeTypeDesc = value;
                    OnPropertyChanged(() => TimeTypeDesc);
                }
            }
        }

        [SummaryItem(NameResourceType = typeof(LocalisedStrings), NameResourceKey = "Quantity")]
        public string QuantityHours
        {
            get
            {
                // Returns null unless a clocking exists with both StartTime and StopTime set, so
                // an entry missing either time shows no hours. The text shown is Quantity
                // formatted with a localised resource, not a value computed from the two times.
                if (_taskClocking != null && _taskClocking.StopTime != null && _taskClocking.StartTime != null)
                {
                    return string.Format(Properties.TimeReportHours, _taskClocking.Quantity);
                }
                return null;
            }
        }

        #endregion Properties

        #region Constructors

        public TimeReportSummary(MobileTaskClockingRow taskClocking, MaintEmployeeRow employee, MobileTimeTypeRow timeType)
        {
            TaskClocking = taskClocking;
            Employee = employee;
            TimeType = timeType;
            // With no employee row, the clocking's EmployeeId is used; otherwise Name, falling
            // back to EmpNo when Name is null (Name null, EmpNo "E12" gives "E12"). A null
            // taskClocking together with a null employee throws here.
            EmployeeName = employee == null ? taskClocking.EmployeeId : employee.Name ?? employee.EmpNo;
        }

        #endregion Constructors

        #region Methods

        public static TimeReportSummary FromTaskTimeReport(TaskTimeReport taskTimeReport)
        {
            // Returns null rather than a summary when there is no clocking, so callers must handle
            // null; employee and time type may still be null and pass through unchanged.
            if (taskTimeReport.TaskClocking == null) return null;
            return new TimeReportSummary(taskTimeReport.TaskClocking, taskTimeReport.Employee, taskTimeReport.TimeType);
        }

        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            // This path goes through Employee, which is null when no employee row was supplied;
            // EmployeeName on the next row carries the fallback from the clocking.
            builder.AddRow(Path(x => x.Employee.EmpNo));
            builder.AddRow(Path(x => x.EmployeeName));
            builder.AddRow(Path(x => x.QuantityHours));
            builder.AddRow(Path(x => x.TaskClocking.StartTime), Path(x => x.TaskClocking.StopTime));
        }

        #endregion Methods
    }
}
