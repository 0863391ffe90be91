/*
 * Holds one symptom record whose four identifying columns, ErrSymptom, ErrType, FunctionId and
 * ItemClassId, are all marked mandatory and together form a unique index. Each property reads its
 * backing field and forwards only a differing value to the inherited SetProperty under its own
 * name. All eight columns are strings, so null, empty and differently cased values each count as
 * distinct, both in the change check and as key parts.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    using System;
    using Weltador.Mobile.MWorkOrder.Localisation;
    using WelriVio.Data;

    /// <summary>
    /// The index is unique over four string columns. Repeating ErrSymptom "E1", ErrType "T1",
    /// FunctionId "F1" and ItemClassId "I1" in full gives the same key, while changing only
    /// ItemClassId to "I2" gives a new one.
    /// </summary>
    [Table]
    [Index(Name = "ix_symptom", Columns = "ErrSymptom, ErrType, FunctionId, ItemClassId", Unique = true)]
    public class SymptomRow : RowBase
    {
        private string _errSymptom;

        private string _errType;

        private string _functionId;

        private string _itemClassId;

        private string _note;

        private string _parentItemClassId;

        private string _propagated;

        private string _symptonDescription;

        #region Properties

        [Column(Storage = "_errSymptom", Mandatory = true)]
        public string ErrSymptom
        {
            get { return this._errSymptom; }
            set
            {
                if (this._errSymptom != value)
                {
                    this.SetProperty(ref this._errSymptom, value, "ErrSymptom");
                }
            }
        }

        [Column(Storage = "_errType", Mandatory = true)]
        public string ErrType
        {
            get { return this._errType; }
            set
            {
                if (this._errType != value)
                {
                    this.SetProperty(ref this._errType, value, "ErrType");
                }
            }
        }

        [Column(Storage = "_functionId", Mandatory = true)]
        public string FunctionId
        {
            get { return this._functionId; }
            set
            {
                if (this._functionId != value)
                {
                    this.SetProperty(ref this._functionId, value, "FunctionId");
                }
            }
        }

        [Column(Storage = "_itemClassId", Mandatory = true)]
        public string ItemClassId
        {
            get { return this._itemClassId; }
            set
            {
                if (this._itemClassId != value)
                {
                    this.SetProperty(ref this._itemClassId, value, "ItemClassId");
                }
            }
        }

        [Column(Storage = "_note")]
        public string Note
        {
            get { return this._note; }
            set
            {
                if (this._note != value)
                {
                    this.SetProperty(ref this._note, value, "Note");
                }
            }
        }

        /// <summary>
        /// ParentItemClassId lies outside the index, so two rows that differ only here still share
        /// the same key.
        /// </summary>
        [Column(Storage = "_parentItemClassId")]
        public string ParentItemClassId
        {
            get { return this._parentItemClassId; }
            set
            {
                if (this._parentItemClassId != value)
                {
                    this.SetProperty(ref this._parentItemClassId, value, "ParentItemClassId");
                }
            }
        }

        /// <summary>
        /// Propagated is stored as a plain string rather than a FndBoolean, so any text, including
        /// null, passes through unchecked.
        /// </summary>
        [Column(Storage = "_propagated")]
        public string Propagated
        {
            get { return this._propagated; }
            set
            {
                if (this._propagated != value)
                {
                    this.SetProperty(ref this._propagated, value, "Propagated");
                }
            }
        }

        /// <summary>
        /// The column and its backing field keep the SymptonDescription spelling. The Storage
        /// string and the name passed to SetProperty both have to match it.
        /// </summary>
        [Column(Storage = "_symptonDescription")]
        public string SymptonDescription
        {
            get { return this._symptonDescription; }
            set
            {
                if (this._symptonDescription != value)
                {
                    this.SetProperty(ref this._symptonDescription, value, "SymptonDescription");
                }
            }
        }

        #endregion
    }
}
