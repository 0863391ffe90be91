/*
 * Maps a link between equipment and a party, with a unique index over all four of its columns, so
 * each row is a distinct combination and nothing else is stored. Contract, Identity and MchCode
 * are Mandatory strings, and PartyType is a non-nullable enum.
 */
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Framework;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Data
{
    [Table]
    [Index(Name = "ix_equipment_object_party", Columns = "Contract, Identity, MchCode, PartyType", Unique = true)]
    public class EquipmentObjectPartyRow : RowBase
    {
        private System.String _contract;
        private System.String _identity;
        private System.String _mchCode;
        /// <summary>
        /// Non-nullable and not Mandatory: a fresh row holds default(ObjectPartyType), the enum's
        /// zero value, and that value takes part in the unique index.
        /// </summary>
        private global::Weltador.Mobile.MWorkOrder.Data.ObjectPartyType _partyType;

        public EquipmentObjectPartyRow()
            : base()
        {
        }
        
        [Column(Storage="_contract", Mandatory=true)]
        public System.String Contract
        {
            get { return _contract; }
            set { if (_contract != value) SetProperty(ref _contract, value);}
        }
        
        [Column(Storage="_identity", Mandatory=true)]
        public System.String Identity
        {
            get { return _identity; }
            set { if (_identity != value) SetProperty(ref _identity, value);}
        }
        
        [Column(Storage="_mchCode", Mandatory=true)]
        public System.String MchCode
        {
            get { return _mchCode; }
            set { if (_mchCode != value) SetProperty(ref _mchCode, value);}
        }
        
        [Column(Storage="_partyType")]
        public global::Weltador.Mobile.MWorkOrder.Data.ObjectPartyType PartyType
        {
            get { return _partyType; }
            // Enum != compares underlying values, so assigning the current member again skips
            // SetProperty.
            set { if (_partyType != value) SetProperty(ref _partyType, value);}
        }
    }
}
