/*
 * A database-mapped lookup row of cancel causes, each identified by its cause code. Each property
 * stores its value in the private field named in its Column attribute and passes real changes to
 * RowBase.SetProperty under the property's own name.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
	/// <summary>
	/// Lookup table of the causes for cancelling work; the flags say whether a cause applies to a work assignment, a task step or both.
	/// </summary>
	[Table]
	[Index(Name = "ix_cancel_work_order_cause", Columns = "CancelWorkOrderCause", Unique = true)]
	public class CancelWorkOrderCauseRow : RowBase
	{
        /// <summary>
        /// Declared Mandatory and covered by the unique index, so the code is the field that tells
        /// one cause row from another.
        /// </summary>
        private string _cancelWorkOrderCause;
        private string _description;
        private FndBoolean? _jtExecutionInstance;
        private FndBoolean? _jtTaskStep;

        [Column(Storage = "_cancelWorkOrderCause", Mandatory = true)]
        public string CancelWorkOrderCause
        {
            get { return _cancelWorkOrderCause; }
            set
            {
                // The equality check means SetProperty runs only on a real change; assigning the
                // same code again does nothing. The other setters follow the same pattern.
                if (_cancelWorkOrderCause != value)
                {
                    SetProperty(ref _cancelWorkOrderCause, value, "CancelWorkOrderCause");
                }
            }
        }

        [Column(Storage = "_description")]
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    SetProperty(ref _description, value, "Description");
                }
            }
        }

        /// <summary>
        /// Nullable, so this flag can be left null on a cause row, separately from JtTaskStep.
        /// </summary>
        [Column(Storage = "_jtExecutionInstance")]
        public FndBoolean? JtExecutionInstance
        {
            get { return _jtExecutionInstance; }
            set
            {
                if (_jtExecutionInstance != value)
                {
                    SetProperty(ref _jtExecutionInstance, value, "JtExecutionInstance");
                }
            }
        }

        [Column(Storage = "_jtTaskStep")]
        public FndBoolean? JtTaskStep
        {
            get { return _jtTaskStep; }
            set
            {
                if (_jtTaskStep != value)
                {
                    SetProperty(ref _jtTaskStep, value, "JtTaskStep");
                }
            }
        }
	}
}
