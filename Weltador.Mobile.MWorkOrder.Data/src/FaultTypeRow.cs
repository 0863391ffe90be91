/*
 * Holds one fault type record as a table row whose identity is the combination of ErrType,
 * FunctionId and ItemClassId. All three are flagged Mandatory and listed in one unique index. The
 * remaining five columns are optional. Each property setter hands a changed value to the inherited
 * SetProperty and ignores assignments of the current value.
 */
using System;
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// Uniqueness applies to the three columns together, so two rows may share ErrType as long as
    /// FunctionId or ItemClassId differs.
    /// </summary>
    [Table]
    [Index(Name = "ix_fault_type", Columns = "ErrType, FunctionId, ItemClassId", Unique = true)]
    public class FaultTypeRow : RowBase
    {
        public FaultTypeRow()
        {
        }

        string _errType;
        [Column(Storage="_errType", Mandatory=true)]
        public string ErrType
        {
            set { if (_errType != value) SetProperty(ref this._errType, value, "ErrType"); }
            get { return this._errType; }
        }

        string _functionId;
        [Column(Storage="_functionId", Mandatory=true)]
        public string FunctionId
        {
            set { if (_functionId != value) SetProperty(ref this._functionId, value, "FunctionId"); }
            get { return this._functionId; }
        }

        string _itemClassId;
        [Column(Storage="_itemClassId", Mandatory=true)]
        public string ItemClassId
        {
            set { if (_itemClassId != value) SetProperty(ref this._itemClassId, value, "ItemClassId"); }
            get { return this._itemClassId; }
        }

        string _note;
        [Column(Storage="_note")]
        public string Note
        {
            set { if (_note != value) SetProperty(ref this._note, value, "Note"); }
            get { return this._note; }
        }

        /// <summary>
        /// ParentItemClassId is optional and not part of the index. Two rows with the same key
        /// triple therefore cannot differ only by parent.
        /// </summary>
        string _parentItemClassId;
        [Column(Storage="_parentItemClassId")]
        public string ParentItemClassId
        {
            set { if (_parentItemClassId != value) SetProperty(ref this._parentItemClassId, value, "ParentItemClassId"); }
            get { return this._parentItemClassId; }
        }

        string _propagated;
        [Column(Storage="_propagated")]
        public string Propagated
        {
            set { if (_propagated != value) SetProperty(ref this._propagated, value, "Propagated"); }
            get { return this._propagated; }
        }

        /// <summary>
        /// The name ServerityCode is used as it stands in the property, the field and the Storage
        /// string. Because NaN != NaN is true, assigning NaN to a field that already holds NaN
        /// still calls SetProperty.
        /// </summary>
        Nullable<double> _serverityCode;
        [Column(Storage="_serverityCode")]
        public Nullable<double> ServerityCode
        {
            set { if (_serverityCode != value) SetProperty(ref this._serverityCode, value, "ServerityCode"); }
            get { return this._serverityCode; }
        }

        string _typeDescription;
        [Column(Storage="_typeDescription")]
        public string TypeDescription
        {
            set { if (_typeDescription != value) SetProperty(ref this._typeDescription, value, "TypeDescription"); }
            get { return this._typeDescription; }
        }
    }
}
