/*
 * Maps a local table row for an on-hold reason, keyed uniquely by ReasonId, with an optional
 * description and type. Each setter hands a value to SetProperty only when it differs from the
 * stored one.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
	/// <summary>
	/// Lookup table of on-hold reasons; OnHoldType says what a reason is used for ("C" for tasks).
	/// </summary>
	[Table]
	[Index(Name = "ix_on_hold_reason", Columns = "ReasonId", Unique = true)]
	public class OnHoldReasonRow : RowBase
	{
        private string _reasonId;
        private string _description;
        private string _onHoldType;

        /// <summary>
        /// ReasonId is mandatory, and the unique index allows one row per id.
        /// </summary>
        [Column(Storage = "_reasonId", Mandatory = true)]
        public string ReasonId
        {
            get { return _reasonId; }
            set
            {
                if (_reasonId != value)
                {
                    SetProperty(ref _reasonId, value, "ReasonId");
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
        /// OnHoldType is optional, so a row stored without a type holds null here.
        /// </summary>
        [Column(Storage = "_onHoldType")]
        public string OnHoldType
        {
            get { return _onHoldType; }
            set
            {
                if (_onHoldType != value)
                {
                    SetProperty(ref _onHoldType, value, "OnHoldType");
                }
            }
        }
	}
}
