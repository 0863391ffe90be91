/*
 * Represents an item class as a table row keyed by ItemClassId through a unique index. It also
 * holds an optional description, notes, state and parent class id. Each column is exposed by a
 * property whose setter calls the inherited SetProperty only on a changed value.
 */
using System;
using WelriVio.Data;
using WelriVio.Utility;
using WelriVio.Database;

namespace Weltador.Mobile.MWorkOrder.Data
{
    [Table]
    [Index(Name="ix_item_class", Columns="ItemClassId", Unique=true)]
    public class ItemClassRow : RowBase
    {
        public ItemClassRow()
        {
        }

        string _itemClassDesc;
        [Column(Storage="_itemClassDesc")]
        public string ItemClassDesc
        {
            set { if (_itemClassDesc != value) SetProperty(ref this._itemClassDesc, value, "ItemClassDesc"); }
            get { return this._itemClassDesc; }
        }

        string _itemClassId;
        [Column(Storage="_itemClassId", Mandatory=true)]
        public string ItemClassId
        {
            set { if (_itemClassId != value) SetProperty(ref this._itemClassId, value, "ItemClassId"); }
            get { return this._itemClassId; }
        }

        string _notes;
        [Column(Storage="_notes")]
        public string Notes
        {
            set { if (_notes != value) SetProperty(ref this._notes, value, "Notes"); }
            get { return this._notes; }
        }

        /// <summary>
        /// Objstate is a nullable ItemClassStates, so null means no state. Lifted != compares the
        /// underlying values, and moving from null to any state is a change.
        /// </summary>
        Nullable<ItemClassStates> _objstate;
        [Column(Storage="_objstate")]
        public Nullable<ItemClassStates> Objstate
        {
            set { if (_objstate != value) SetProperty(ref this._objstate, value, "Objstate"); }
            get { return this._objstate; }
        }

        /// <summary>
        /// ParentItemClassId is stored as given. The class neither compares it with ItemClassId nor
        /// looks it up.
        /// </summary>
        string _parentItemClassId;
        [Column(Storage="_parentItemClassId")]
        public string ParentItemClassId
        {
            set { if (_parentItemClassId != value) SetProperty(ref this._parentItemClassId, value, "ParentItemClassId"); }
            get { return this._parentItemClassId; }
        }
    }
}
