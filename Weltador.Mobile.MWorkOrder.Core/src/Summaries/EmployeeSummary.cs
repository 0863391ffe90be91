using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    /// <summary>
    /// A summary of a Maintenance Employee
    /// </summary>
    [Summary]
    public class EmployeeSummary : SummaryBase<EmployeeSummary>
    {
        /// <summary>
        /// This is the only row the summary holds, and both layouts read it.
        /// </summary>
        private MaintEmployeeRow _employee;

        /// <summary>
        /// Employee information
        /// </summary>
        [SummaryRowItem(IsPrimary = true)]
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

        /// <summary>
        /// Constructor Method
        /// </summary>
        /// <param name="employee">The <see cref="MaintEmployeeRow"/> data</param>
        public EmployeeSummary(MaintEmployeeRow employee)
        {
            // Assigned through the property so that change notification fires.
            Employee = employee;
        }

        /// <summary>
        /// The Default Layout for the Lists
        /// </summary>
        /// <param name="builder"></param>
        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            // List layout: one value per row, in the order name, signature, employee number.
            builder.AddRow(
                Path(x => x.Employee.Name));

            builder.AddRow(
                Path(x => x.Employee.Signature));

            builder.AddRow(
                Path(x => x.Employee.EmpNo));
        }

        /// <summary>
        /// Layout when used for a lookupfield
        /// </summary>
        /// <param name="builder"></param>
        [SummaryLayout(Name = "LookupField")]
        public static void LookupFieldLayout(ISummaryLayoutBuilder builder)
        {
            // The lookup layout compresses name and number onto a single row, suited to a compact
            // field display. Signature is left out.
            builder.AddRow(
                Path(x => x.Employee.Name),
                Path(x => x.Employee.EmpNo));
        }
    }
}
