/*
 * A database-mapped row that ties an error symptom to an error type and an item class. Each
 * property writes through RowBase.SetProperty only when its value changes.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// A symptom analysed for an item class and error type; the symptom lists offer the symptoms
    /// that have one.
    /// </summary>
    [Table]
    [Index(Name = "ix_error_analysis", Columns = "ErrSymptom, ErrType, ItemClassId", Unique = true)]
    public class ErrorAnalysisRow : RowBase
    {
        /// <summary>
        /// The fields have no access modifier, so they are private. All three columns are mandatory
        /// and together form the unique index, so a given symptom can appear once per error type
        /// and item class pair.
        /// </summary>
        string _errSymptom;
        [Column(Storage="_errSymptom", Mandatory=true)]
        public string ErrSymptom
        {
            set { if (_errSymptom != value) SetProperty(ref this._errSymptom, value, "ErrSymptom"); }
            get { return this._errSymptom; }
        }

        string _errType;
        [Column(Storage="_errType", Mandatory=true)]
        public string ErrType
        {
            set { if (_errType != value) SetProperty(ref this._errType, value, "ErrType"); }
            get { return this._errType; }
        }

        string _itemClassId;
        [Column(Storage="_itemClassId", Mandatory=true)]
        public string ItemClassId
        {
            set { if (_itemClassId != value) SetProperty(ref this._itemClassId, value, "ItemClassId"); }
            get { return this._itemClassId; }
        }
    }
}
