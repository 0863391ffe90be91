/*
 * Observable lookup entry holding a display value plus, depending on the constructor, a condition
 * code and material locations or part identities. It offers two summary layouts: the default one
 * shows only Value, and the one named by ConditionCodeLayoutName shows the condition code's
 * description above the value.
 */
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.UI.Observables;
using WelriVio.UI.Summaries;
using System.Collections.Generic;

namespace Weltador.Mobile.MWorkOrder.Core.Interfaces
{
    [Summary]
    public class MaterialLocationLookupItem : ObservableBase
    {
        /// <summary>
        /// The name under which ConditionCodeLayout is registered, exposed so callers can pick that
        /// layout.
        /// </summary>
        public const string ConditionCodeLayoutName = "ConditionCode";

        private string _value;
        private ConditionCodeRow _conditionCode;

        [SummaryItem]
        public string Value
        {
            get { return _value; }
            private set { if (_value != value) { _value = value; OnPropertyChanged(() => Value); } }
        }

        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow("Value");
        }

        [SummaryRowItem]
        public ConditionCodeRow ConditionCode
        {
            get { return _conditionCode; }
            private set
            { if (_conditionCode != value) { _conditionCode = value; OnPropertyChanged(() => ConditionCode); } }
        }

        [SummaryLayout(Name=ConditionCodeLayoutName)]
        public static void ConditionCodeLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow("ConditionCode.Description");
            builder.AddRow("Value");
        }

        public IEnumerable<MobileMaterialLocationRow> Locations { get; private set; }

        public IEnumerable<IPartIdentity> PartIdentities { get; private set; }

        /// <summary>
        /// Constructors set the value field directly, so no change notification is raised for it
        /// during construction.
        /// </summary>
        public MaterialLocationLookupItem(string value)
        {
            _value = value;
        }

        public MaterialLocationLookupItem(string value, IEnumerable<MobileMaterialLocationRow> locations)
        {
            _value = value;
            Locations = locations;
        }

        /// <summary>
        /// Only this constructor fills PartIdentities; it leaves Locations and ConditionCode null.
        /// </summary>
        public MaterialLocationLookupItem(string value, IEnumerable<IPartIdentity> partIdentities)
        {
            _value = value;
            PartIdentities = partIdentities;
        }

        /// <summary>
        /// ConditionCode is set through its property, so unlike Value it raises a change
        /// notification.
        /// </summary>
        public MaterialLocationLookupItem(string value, ConditionCodeRow conditionCode, IEnumerable<MobileMaterialLocationRow> locations)
        {
            _value = value;
            ConditionCode = conditionCode;
            Locations = locations;
        }
    }
}
