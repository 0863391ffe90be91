/*
 * Loads the technical data of one object, turns its alphanumeric and numeric specifications into
 * summaries and offers them as a filterable list. LoadData awaits GetData, which fetches the data
 * through the data handler, rebuilds the sorted Summaries collection and sets Approved. LoadData
 * then copies Summaries into the base list's Items. Changing Approved sends the new value to the
 * object handler, but only while the _isLoaded flag is set. A filter group lets the list show all
 * rows, only alphanumeric rows or only numeric rows, and NoDataFound follows the size of
 * Summaries.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using WelriVio.Framework;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Lists;
using WelriVio.UI.Filters;
using WelriVio.UI.Summaries;
using WelriVio.Utility;
using Microsoft.Practices.ObjectBuilder2;
using Prism.Events;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;

namespace Weltador.Mobile.MWorkOrder.Core.Lists
{
    public sealed class TechnicalDataListData : ListData<ObjectTechnicalSummary>
    {
        [DataContract]
        public enum TechDataType
        {
            [EnumMember]
            All,

            [EnumMember]
            Alphanumeric,

            [EnumMember]
            Numeric,
        }

        /// <summary>
        /// Set to true only at the end of a GetData call that got data, and set to false when the
        /// fetch returns null. UpdateApproved checks it, so on a first load Approved can be set
        /// from the fetched data without a call back to the handler.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// Holds the last fetched data, or null after a null fetch. UpdateApproved reads its
        /// TechnicalObject to find the specification number.
        /// </summary>
        ObjectTechnicalData _technicalData;

        #region Properties

        /// <summary>
        /// Rebuilt on every GetData call. NoDataFound is updated from the CollectionChanged handler
        /// attached in the constructor, which is attached only to the instance created here.
        /// </summary>
        private ViewableCollection<ObjectTechnicalSummary> _summaries = new ViewableCollection<ObjectTechnicalSummary>();
        public ViewableCollection<ObjectTechnicalSummary> Summaries
        {
            get
            {
                return _summaries;
            }

            set
            {
                SetProperty(ref _summaries, value);
            }
        }

        private bool _approved;
        public bool Approved
        {
            get
            {
                return _approved;
            }
            set
            {
                if (_approved != value)
                {
                    // UpdateApproved is async void, so the setter does not wait for the handler
                    // call before it stores the value and raises the change.
                    UpdateApproved(value);
                    SetProperty(ref _approved, value);
                }
            }
        }

        private async void UpdateApproved(bool value)
        {
            if (!_isLoaded)
            {
                return;
            }

            // The change is sent under the TechnicalSpecNo of the TechnicalObject currently
            // loaded.
            await _objectHandler.ToggleTechnicalDataApproved(_technicalData.TechnicalObject.TechnicalSpecNo, value);
        }

        private bool _noDataFound;
        public bool NoDataFound
        {
            get { return _noDataFound; }
            set
            {
                if (_noDataFound != value)
                {
                    _noDataFound = value;
                    OnPropertyChanged(() => NoDataFound);
                }
            }
        }

        #endregion

        #region Fields

        private readonly IDataHandler _dataHandler;
        private readonly IObjectHandler _objectHandler;

        private SummaryDef _numericSummaryDef;
        private SummaryDef _alphaSummaryDef;

        #endregion

        public TechnicalDataListData(IDataHandler dataHandler, IUiController uiController, IObjectHandler objectHandler, IEventAggregator eventAggregator)
            : base(uiController, eventAggregator)
        {
            _dataHandler = dataHandler;
            _objectHandler = objectHandler;

            // Both definitions are looked up once here and returned by GetSummaryDefForItem for
            // each row.
            _numericSummaryDef = uiController.GetSummaryDef(typeof(ObjectTechnicalNumericSummary));
            _alphaSummaryDef = uiController.GetSummaryDef(typeof(ObjectTechnicalAlphaSummary));

            Summaries.CollectionChanged += SummaryData_CollectionChanged;

            // The first filter has no predicate, so it shows every row. The other two use the
            // static predicates below.
            FilterGroup<ObjectTechnicalSummary> group = new FilterGroup<ObjectTechnicalSummary>(" ");
            group.AddFilter(Resources.All);
            group.AddFilter(Resources.ShowAlphanumericTypeDesignations, FilterAlphanumeric);
            group.AddFilter(Resources.ShowNumericTypeDesignations, FilterNumeric);
            FilterManager.AddFilter(group);
        }

        private void SummaryData_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NoDataFound = ((ViewableCollection<ObjectTechnicalSummary>)sender).Count == 0;
        }

        #region LoadData

        /// <summary>
        /// Items is replaced even when the fetch returns null: GetData has then cleared Summaries,
        /// so the list ends up empty.
        /// </summary>
        public async Task LoadData(string contract, string objectNo)
        {
            await GetData(contract, objectNo);

            // Deferring the refresh lets the clear and all the adds reach the view as one update.
            using (Items.DeferRefresh())
            {
                Items.Clear();
                foreach (var item in Summaries)
                {
                    Items.Add(item);
                }
            }
        }

        private async Task GetData(string contract, string mchCode)
        {
            var technicalData = await _dataHandler.GetObjectTechnicalData(contract, mchCode);
            // On a null result the summaries, Approved value and loaded flag are all reset.
            if (technicalData == null)
            {
                // Got no technical data
                _isLoaded = false;
                _technicalData = null;
                Approved = false;
                Summaries.Clear();
                return;
            }
            _technicalData = technicalData;

            // Approved is true only when a TechnicalObject exists and its OkYesNo equals Approved.
            // A missing object gives false.
            Approved = _technicalData.TechnicalObject != null && _technicalData.TechnicalObject.OkYesNo == TechnicalObjRefApproved.Approved;

            using (Summaries.DeferRefresh())
            {
                Summaries.Clear();

                // Both kinds of row go into one list so they can be sorted together instead of
                // grouped by kind.
                var tempList = new List<PreSort>();

                if (_technicalData != null)
                {
                    // Alphanum
                    if (_technicalData.TechnicalSpecAlphanums != null)
                    {
                        foreach (var item in _technicalData.TechnicalSpecAlphanums.OrderBy(x => x.AttribNumber))
                        {
                            // The description comes from the first standard attribute whose
                            // Attribute matches. It is null if there is no match.
                            var attrDesc = _technicalData.TechnicalAttribStd.Where(x => x.Attribute == item.Attribute).Select(x => x.AttribDesc).FirstOrDefault();
                            // AttribNumber is carried as a nullable double, so a missing number
                            // stays null as a sort key.
                            tempList.Add(new PreSort(item.AttribNumber == null ? null : (double?)item.AttribNumber, item.Attribute, new ObjectTechnicalAlphaSummary(item, attrDesc)));
                        }
                    }

                    // Numeric
                    if (_technicalData.TechnicalSpecNumerics != null)
                    {
                        foreach (var item in _technicalData.TechnicalSpecNumerics.OrderBy(x => x.AttribNumber))
                        {
                            string attrDesc = _technicalData.TechnicalAttribStd.Where(x => x.Attribute == item.Attribute).Select(x => x.AttribDesc).FirstOrDefault();
                            tempList.Add(new PreSort(item.AttribNumber == null ? null : (double?)item.AttribNumber, item.Attribute, new ObjectTechnicalNumericSummary(item, attrDesc)));
                        }
                    }
                }


                // Nullable keys sort with null first, then ascending, and ties are broken by the
                // Attribute string. For example, an alphanumeric row numbered 2 and numeric rows
                // numbered null and 1 come out in the order null, 1, 2. OrderBy is stable, so rows
                // equal in both keys keep their insertion order, with alphanumeric rows before
                // numeric ones.
                tempList.OrderBy(x => x.AttributeNumber).ThenBy(x => x.Attribute).ForEach(x => Summaries.Add(x.Data as ObjectTechnicalSummary));
            }
            // Set only after the summaries are built, so any Approved change from this point on is
            // sent to the handler.
            _isLoaded = true;
        }

        #endregion

        #region Filtering

        /// <summary>
        /// Any TechDataType value outside the three cases falls through and returns false.
        /// </summary>
        private static bool FilterTechDataType(ObjectTechnicalSummary item, TechDataType selectedType)
        {
            bool show = false;

            switch (selectedType)
            {
                case TechDataType.All:
                    show = true;
                    break;
                case TechDataType.Alphanumeric:
                    show = item is ObjectTechnicalAlphaSummary;
                    break;
                case TechDataType.Numeric:
                    show = item is ObjectTechnicalNumericSummary;
                    break;
            }

            return show;
        }

        public static bool FilterAlphanumeric(ObjectTechnicalSummary item)
        {
            return FilterTechDataType(item, TechDataType.Alphanumeric);
        }

        public static bool FilterNumeric(ObjectTechnicalSummary item)
        {
            return FilterTechDataType(item, TechDataType.Numeric);
        }

        #endregion

        /// <summary>
        /// Every item that is not an alphanumeric summary gets the numeric definition.
        /// </summary>
        public override SummaryDef GetSummaryDefForItem(ObjectTechnicalSummary item)
        {
            if (item is ObjectTechnicalAlphaSummary)
            {
                return _alphaSummaryDef;
            }
            return _numericSummaryDef;
        }
    }

    /// <summary>
    /// Pairs a summary with its two sort keys for the merged ordering in GetData. Data is typed as
    /// object and is cast back with as when it is added to Summaries.
    /// </summary>
    public class PreSort
    {
        public double? AttributeNumber { get; set; }
        public string Attribute { get; set; }
        public object Data { get; set; }

        public PreSort(double? attrNo, string attr, object data)
        {
            AttributeNumber = attrNo;
            Attribute = attr;
            Data = data;
        }
    }
}
