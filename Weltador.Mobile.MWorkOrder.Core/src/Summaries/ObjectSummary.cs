/*
 * Presents one equipment object, optionally with a location address, as a summary with four
 * layouts: default, LookupField, Large and Structure. The object and the address are row items
 * behind setters that compare references, and Width and CanNavigateTo are notifying properties
 * that hold no row. ConcatinatedAddress is computed on each read from the current address row. The
 * constructors write backing fields directly, so no change notification fires while an instance is
 * built, and the two LogicalFetchedItem properties are only stored here.
 */
using System;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Localisation;
using WelriVio.UI.Observables;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    [Summary]
    public class ObjectSummary : SummaryBase<ObjectSummary>
    {
        /// <summary>
        /// These constants are passed to the SummaryLayout attributes below, so callers can pick a
        /// layout by constant instead of a literal.
        /// </summary>
        public const string SmallLayoutName = "";
        public const string LargeLayoutName = "Large";
        public const string StructureLayoutName = "Structure";
        private EquipmentObjectRow _object;
        private double _width;
        /// <summary>
        /// CanNavigateTo starts as true, and no constructor changes it.
        /// </summary>
        private bool _canNavigateTo = true;
        private LocationPartyAddressRow _objectAddress;

        [SummaryRowItem(IsPrimary = true)]
        public EquipmentObjectRow Object
        {
            get { return this._object; }
            set
            {
                if (this._object != value)
                {
                    this._object = value;
                    this.OnPropertyChanged(() => this.Object);
                }
            }
        }

        public double Width
        {
            get { return _width; }
            // Unlike the other properties, Width hands the compare-and-notify step to SetProperty
            // instead of checking explicitly.
            set { this.SetProperty(ref _width, value); }
        }

        public bool CanNavigateTo
        {
            get { return this._canNavigateTo; }
            set
            {
                if (this._canNavigateTo != value)
                {
                    this._canNavigateTo = value;
                    this.OnPropertyChanged(() => this.CanNavigateTo);
                }
            }
        }

        [SummaryRowItem]
        public LocationPartyAddressRow ObjectAddress
        {
            get { return this._objectAddress; }
            set
            {
                if (this._objectAddress != value)
                {
                    this._objectAddress = value;
                    this.OnPropertyChanged(() => this.ObjectAddress);
                }
            }
        }

        [SummaryItem(NameResourceType = typeof(LocalisedStrings), NameResourceKey = nameof(LocalisedStrings.Address))]
        public string ConcatinatedAddress
        {
            get 
            {
                // A missing address row gives an empty string rather than null.
                if (ObjectAddress == null)
                    return string.Empty;

                // Address1 starts the text without any check, and each later line is appended
                // after ", " only when it is non-empty; for example Address1 "X", an empty
                // Address2 and Address3 "Z" give "X, Z".
                string concatinatedAddress = ObjectAddress.Address1;
                if (!string.IsNullOrEmpty(ObjectAddress.Address2))
                    concatinatedAddress += ", " + ObjectAddress.Address2;
                if (!string.IsNullOrEmpty(ObjectAddress.Address3))
                    concatinatedAddress += ", " + ObjectAddress.Address3;
                if (!string.IsNullOrEmpty(ObjectAddress.Address4))
                    concatinatedAddress += ", " + ObjectAddress.Address4;
                if (!string.IsNullOrEmpty(ObjectAddress.Address5))
                    concatinatedAddress += ", " + ObjectAddress.Address5;
                if (!string.IsNullOrEmpty(ObjectAddress.Address6))
                    concatinatedAddress += ", " + ObjectAddress.Address6;
                return concatinatedAddress;
            }
        }
        
        public string LogicalFetchedItemClassId { get; set; }
        public ItemClassSource LogicalFetchedItemClassSource { get; set; }

        /// <summary>
        /// Leaves Width at zero and ObjectAddress null.
        /// </summary>
        public ObjectSummary(EquipmentObjectRow objectWELTADOR)
        {
            this._object = objectWELTADOR;
        }

        /// <summary>
        /// The indent value becomes Width. A call with exactly two arguments binds to this
        /// overload, because C# prefers the candidate that needs no omitted optional parameters.
        /// </summary>
        public ObjectSummary(EquipmentObjectRow objectWELTADOR, double indent)
        {
            this._object = objectWELTADOR;
            this._width = indent;
        }

        /// <summary>
        /// Adds the address row, which is written to the field without a notification.
        /// </summary>
        public ObjectSummary(EquipmentObjectRow objectWELTADOR, double indent, LocationPartyAddressRow objectAddress = null)
        {
            this._object = objectWELTADOR;
            this._width = indent;
            this._objectAddress = objectAddress;
        }

        /// <summary>
        /// This is the only constructor that sets the logical fetched item class id and source.
        /// </summary>
        public ObjectSummary(EquipmentObjectRow objectWELTADOR, double indent, string logicalFetchedItemClassId, ItemClassSource logicalFetchedItemClassSource, LocationPartyAddressRow objectAddress = null)
        {
            this._object = objectWELTADOR;
            this._width = indent;
            this._objectAddress = objectAddress;
            this.LogicalFetchedItemClassId = logicalFetchedItemClassId;
            this.LogicalFetchedItemClassSource = logicalFetchedItemClassSource;
        }

        [SummaryLayout]
        [SummaryLayout(Name = SmallLayoutName)]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            // DefaultLayout is registered both without a name and under SmallLayoutName, and
            // places code, name and contract on separate rows.
            builder.AddRow(Path(x => x.Object.MchCode));
            builder.AddRow(Path(x => x.Object.MchName));
            builder.AddRow(Path(x => x.Object.Contract));
            builder.SetMaxLines(Path(x => x.Object.MchName), 0);
        }

        [SummaryLayout(Name = "LookupField")]
        public static void LookupFieldLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.Object.MchCode), Path(x => x.Object.MchName));
        }

        [SummaryLayout(Name = LargeLayoutName)]
        public static void LargeLayout(ISummaryLayoutBuilder builder)
        {
            // The Large layout replaces the object name row with the superior object's code and
            // name, and adds the joined address, capped at four lines.
            builder.AddRow(Path(x => x.Object.MchCode));
            builder.AddRow(Path(x => x.Object.Contract));
            builder.AddRow(Path(x => x.Object.SupMchCode));
            builder.AddRow(Path(x => x.Object.SupMchName));
            builder.AddRow(Path(x => x.ConcatinatedAddress));
            builder.SetMaxLines(Path(x => x.ConcatinatedAddress), 4);
            builder.SetMaxLines(Path(x => x.Object.MchName), 0);
        }

        [SummaryLayout(Name = StructureLayoutName)]
        public static void StructureLayout(ISummaryLayoutBuilder builder)
        {
            // Builds the same rows and MchName line setting as DefaultLayout, but registers them
            // under the Structure name.
            builder.AddRow(Path(x => x.Object.MchCode));
            builder.AddRow(Path(x => x.Object.MchName));
            builder.AddRow(Path(x => x.Object.Contract));
            builder.SetMaxLines(Path(x => x.Object.MchName), 0);
        }
    }
}
