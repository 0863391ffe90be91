/*
 * Maps a two-column lookup table whose Mandatory Criticality column carries a unique index, with
 * Description as free text; both setters call SetProperty only on a changed value.
 */
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Framework;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Data
{
    [Table]
    [Index(Name = "ix_equipment_criticality", Columns = "Criticality", Unique = true)]
    public class EquipmentCriticalityRow : RowBase
    {
        private System.String _criticality;
        private System.String _description;

        public EquipmentCriticalityRow()
            : base()
        {
        }
        
        /// <summary>
        /// The table's unique key; a fresh row leaves it null despite the Mandatory flag.
        /// </summary>
        [Column(Storage="_criticality", Mandatory=true)]
        public System.String Criticality
        {
            get { return _criticality; }
            set { if (_criticality != value) SetProperty(ref _criticality, value);}
        }
        
        [Column(Storage="_description")]
        public System.String Description
        {
            get { return _description; }
            set { if (_description != value) SetProperty(ref _description, value);}
        }
    }
}
