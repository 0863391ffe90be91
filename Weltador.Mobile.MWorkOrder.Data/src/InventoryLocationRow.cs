/*
 * Describes an inventory location as a table row identified by the pair Contract and LocationNo,
 * the two columns flagged Mandatory and covered by a unique index. The other columns hold bay,
 * row, tier and bin identifiers, bin measurements, and minimum and maximum temperature and
 * humidity values, all optional. Each setter forwards a changed value to the inherited SetProperty
 * and skips assignments that leave the value as it is, so repeated writes of the same data cause
 * no calls.
 */
using System;
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// Uniqueness is per pair. The same LocationNo may appear under different Contract values, but
    /// not twice under one.
    /// </summary>
    [Table]
    [Index(Name="ix_inventory_location", Columns="Contract, LocationNo", Unique=true)]
    public class InventoryLocationRow : RowBase
    {
        public InventoryLocationRow()
        {
        }

        string _bayNo;
        [Column(Storage="_bayNo")]
        public string BayNo
        {
            set { if (_bayNo != value) SetProperty(ref this._bayNo, value, "BayNo"); }
            get { return this._bayNo; }
        }

        /// <summary>
        /// Bin measurements are nullable doubles with no unit or range check here. Null means not
        /// given, and any value, including a negative one, is stored as set.
        /// </summary>
        Nullable<double> _binCarryingCapacity;
        [Column(Storage="_binCarryingCapacity")]
        public Nullable<double> BinCarryingCapacity
        {
            set { if (_binCarryingCapacity != value) SetProperty(ref this._binCarryingCapacity, value, "BinCarryingCapacity"); }
            get { return this._binCarryingCapacity; }
        }

        Nullable<double> _binDepth;
        [Column(Storage="_binDepth")]
        public Nullable<double> BinDepth
        {
            set { if (_binDepth != value) SetProperty(ref this._binDepth, value, "BinDepth"); }
            get { return this._binDepth; }
        }

        Nullable<double> _binHeight;
        [Column(Storage="_binHeight")]
        public Nullable<double> BinHeight
        {
            set { if (_binHeight != value) SetProperty(ref this._binHeight, value, "BinHeight"); }
            get { return this._binHeight; }
        }

        string _binNo;
        [Column(Storage="_binNo")]
        public string BinNo
        {
            set { if (_binNo != value) SetProperty(ref this._binNo, value, "BinNo"); }
            get { return this._binNo; }
        }

        string _contract;
        [Column(Storage="_contract", Mandatory=true)]
        public string Contract
        {
            set { if (_contract != value) SetProperty(ref this._contract, value, "Contract"); }
            get { return this._contract; }
        }

        /// <summary>
        /// IsRemote is a string rather than a bool. Whatever value arrives is kept verbatim and
        /// compared as text by the setter.
        /// </summary>
        string _isRemote;
        [Column(Storage="_isRemote")]
        public string IsRemote
        {
            set { if (_isRemote != value) SetProperty(ref this._isRemote, value, "IsRemote"); }
            get { return this._isRemote; }
        }

        string _locationGroup;
        [Column(Storage="_locationGroup")]
        public string LocationGroup
        {
            set { if (_locationGroup != value) SetProperty(ref this._locationGroup, value, "LocationGroup"); }
            get { return this._locationGroup; }
        }

        string _locationName;
        [Column(Storage="_locationName")]
        public string LocationName
        {
            set { if (_locationName != value) SetProperty(ref this._locationName, value, "LocationName"); }
            get { return this._locationName; }
        }

        string _locationNo;
        [Column(Storage="_locationNo", Mandatory=true)]
        public string LocationNo
        {
            set { if (_locationNo != value) SetProperty(ref this._locationNo, value, "LocationNo"); }
            get { return this._locationNo; }
        }

        /// <summary>
        /// LocationSequence is nullable and outside the key, so it takes no part in uniqueness.
        /// </summary>
        Nullable<long> _locationSequence;
        [Column(Storage="_locationSequence")]
        public Nullable<long> LocationSequence
        {
            set { if (_locationSequence != value) SetProperty(ref this._locationSequence, value, "LocationSequence"); }
            get { return this._locationSequence; }
        }

        string _locationType;
        [Column(Storage="_locationType")]
        public string LocationType
        {
            set { if (_locationType != value) SetProperty(ref this._locationType, value, "LocationType"); }
            get { return this._locationType; }
        }

        /// <summary>
        /// The four min and max fields are independent. Nothing here requires MinHumidity to be at
        /// most MaxHumidity, or MinTemperature to be at most MaxTemperature, so a row can hold an
        /// inverted range.
        /// </summary>
        Nullable<double> _maxHumidity;
        [Column(Storage="_maxHumidity")]
        public Nullable<double> MaxHumidity
        {
            set { if (_maxHumidity != value) SetProperty(ref this._maxHumidity, value, "MaxHumidity"); }
            get { return this._maxHumidity; }
        }

        /// <summary>
        /// Comparing nullable doubles with != means a stored NaN is never equal to itself, so
        /// re-assigning NaN calls SetProperty every time.
        /// </summary>
        Nullable<double> _maxTemperature;
        [Column(Storage="_maxTemperature")]
        public Nullable<double> MaxTemperature
        {
            set { if (_maxTemperature != value) SetProperty(ref this._maxTemperature, value, "MaxTemperature"); }
            get { return this._maxTemperature; }
        }

        Nullable<double> _minHumidity;
        [Column(Storage="_minHumidity")]
        public Nullable<double> MinHumidity
        {
            set { if (_minHumidity != value) SetProperty(ref this._minHumidity, value, "MinHumidity"); }
            get { return this._minHumidity; }
        }

        Nullable<double> _minTemperature;
        [Column(Storage="_minTemperature")]
        public Nullable<double> MinTemperature
        {
            set { if (_minTemperature != value) SetProperty(ref this._minTemperature, value, "MinTemperature"); }
            get { return this._minTemperature; }
        }

        /// <summary>
        /// RowNo and TierNo are strings, so values like 01 and 1 are different. An update from one
        /// to the other reaches SetProperty.
        /// </summary>
        string _rowNo;
        [Column(Storage="_rowNo")]
        public string RowNo
        {
            set { if (_rowNo != value) SetProperty(ref this._rowNo, value, "RowNo"); }
            get { return this._rowNo; }
        }

        string _tierNo;
        [Column(Storage="_tierNo")]
        public string TierNo
        {
            set { if (_tierNo != value) SetProperty(ref this._tierNo, value, "TierNo"); }
            get { return this._tierNo; }
        }

        /// <summary>
        /// Warehouse is optional and not in the unique index. Two locations in one Contract with
        /// the same LocationNo clash even if their Warehouse differs.
        /// </summary>
        string _warehouse;
        [Column(Storage="_warehouse")]
        public string Warehouse
        {
            set { if (_warehouse != value) SetProperty(ref this._warehouse, value, "Warehouse"); }
            get { return this._warehouse; }
        }
    }
}
