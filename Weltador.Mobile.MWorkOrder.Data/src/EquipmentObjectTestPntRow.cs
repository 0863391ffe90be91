/*
 * Maps one equipment object test point record to a table row with eight columns. Each column is
 * held in a private field and exposed through a property whose setter passes the value to the
 * inherited SetProperty only when it actually changes. The declared unique index covers TestPntSeq
 * alone, so that sequence is what tells rows apart.
 */
using System;
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// Index Columns names properties by string, so renaming TestPntSeq means updating this list as
    /// well.
    /// </summary>
    [Table]
    [Index(Name="ix_equipment_object_test_pnt", Columns="TestPntSeq", Unique=true)]
    public class EquipmentObjectTestPntRow : RowBase
    {
        public EquipmentObjectTestPntRow()
        {
        }

        string _contract;
        [Column(Storage="_contract")]
        public string Contract
        {
            set { if (_contract != value) SetProperty(ref this._contract, value, "Contract"); }
            get { return this._contract; }
        }

        string _description;
        [Column(Storage="_description")]
        public string Description
        {
            set { if (_description != value) SetProperty(ref this._description, value, "Description"); }
            get { return this._description; }
        }

        string _location;
        [Column(Storage="_location")]
        public string Location
        {
            set { if (_location != value) SetProperty(ref this._location, value, "Location"); }
            get { return this._location; }
        }

        string _luName;
        [Column(Storage="_luName")]
        public string LuName
        {
            set { if (_luName != value) SetProperty(ref this._luName, value, "LuName"); }
            get { return this._luName; }
        }

        string _mchCode;
        [Column(Storage="_mchCode")]
        public string MchCode
        {
            set { if (_mchCode != value) SetProperty(ref this._mchCode, value, "MchCode"); }
            get { return this._mchCode; }
        }

        /// <summary>
        /// Null here means no resource. The lifted != treats two nulls as equal, so assigning null
        /// to a field that is already null skips SetProperty.
        /// </summary>
        Nullable<long> _resourceSeq;
        [Column(Storage="_resourceSeq")]
        public Nullable<long> ResourceSeq
        {
            set { if (_resourceSeq != value) SetProperty(ref this._resourceSeq, value, "ResourceSeq"); }
            get { return this._resourceSeq; }
        }

        /// <summary>
        /// This is a plain long with no Mandatory flag. A freshly constructed row holds 0 here
        /// until a value is set, and 0 is then the value the unique index sees.
        /// </summary>
        long _testPntSeq;
        [Column(Storage="_testPntSeq")]
        public long TestPntSeq
        {
            set { if (_testPntSeq != value) SetProperty(ref this._testPntSeq, value, "TestPntSeq"); }
            get { return this._testPntSeq; }
        }

        string _testPointId;
        [Column(Storage="_testPointId")]
        public string TestPointId
        {
            set { if (_testPointId != value) SetProperty(ref this._testPointId, value, "TestPointId"); }
            get { return this._testPointId; }
        }
    }
}
