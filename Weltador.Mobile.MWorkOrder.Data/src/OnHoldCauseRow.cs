/*
 * Holds an on-hold cause code and its description as a RowBase-derived table row, unique on
 * OnHoldCause, the only column declared Mandatory. Each setter compares with its field and calls
 * SetProperty only on change.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using WelriVio.Data;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Data
{
	[Table]
	[Index(Name = "ix_on_hold_cause", Columns = "OnHoldCause", Unique = true)]
	public class OnHoldCauseRow : RowBase
	{
        private string _onHoldCause;
        private string _onHoldCauseDesc;

        public OnHoldCauseRow()
        {
        }

        [Column(Storage = "_onHoldCause", Mandatory = true)]
        public string OnHoldCause
        {
            get { return _onHoldCause; }
            set
            {
                // Ordinal comparison: "WAIT" assigned over "wait" counts as a change and calls
                // SetProperty.
                if (_onHoldCause != value)
                {
                    SetProperty(ref _onHoldCause, value, "OnHoldCause");
                }
            }
        }

        [Column(Storage = "_onHoldCauseDesc")]
        public string OnHoldCauseDesc
        {
            get { return _onHoldCauseDesc; }
            set
            {
                if (_onHoldCauseDesc != value)
                {
                    SetProperty(ref _onHoldCauseDesc, value, "OnHoldCauseDesc");
                }
            }
        }
	}
}
