/*
 * Describes an equipment object type as a table row keyed by MchType through a unique index. Every
 * column is held in a private field and written through a setter that calls the inherited
 * SetProperty only on a real change.
 */
using System;
using WelriVio.Data;
using WelriVio.Utility;
using WelriVio.Database;

namespace Weltador.Mobile.MWorkOrder.Data
{
    [Table]
    [Index(Name = "ix_equipment_object_type", Columns = "MchType", Unique = true)]
    public class EquipmentObjectTypeRow : RowBase
    {
        public EquipmentObjectTypeRow()
        {
        }

        string _iconFileName;
        [Column(Storage="_iconFileName")]
        public string IconFileName
        {
            set { if (_iconFileName != value) SetProperty(ref this._iconFileName, value, "IconFileName"); }
            get { return this._iconFileName; }
        }

        string _inMchType;
        [Column(Storage="_inMchType")]
        public string InMchType
        {
            set { if (_inMchType != value) SetProperty(ref this._inMchType, value, "InMchType"); }
            get { return this._inMchType; }
        }

        string _itemClassId;
        [Column(Storage="_itemClassId")]
        public string ItemClassId
        {
            set { if (_itemClassId != value) SetProperty(ref this._itemClassId, value, "ItemClassId"); }
            get { return this._itemClassId; }
        }

        /// <summary>
        /// MchType is the only column here flagged Mandatory, which matches its role as the sole
        /// unique index column. A new row starts with it null.
        /// </summary>
        string _mchType;
        [Column(Storage="_mchType", Mandatory=true)]
        public string MchType
        {
            // String != compares contents, so assigning an equal but separate string instance does
            // not call SetProperty.
            set { if (_mchType != value) SetProperty(ref this._mchType, value, "MchType"); }
            get { return this._mchType; }
        }

        string _positionType;
        [Column(Storage="_positionType")]
        public string PositionType
        {
            set { if (_positionType != value) SetProperty(ref this._positionType, value, "PositionType"); }
            get { return this._positionType; }
        }
    }
}
