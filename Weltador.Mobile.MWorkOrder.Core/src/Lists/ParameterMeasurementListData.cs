/*
 * Shows the stored measurements for one test point and parameter of a piece of equipment. The
 * constructor subscribes to changes of the initial Measures collection so that NoMeasuresFound
 * follows its item count. LoadData fetches every measurement row for the equipment's contract and
 * MchCode, keeps only the matching ones, and refills that same collection inside a deferred
 * refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework.Profiles;
using WelriVio.Framework.UI;
using WelriVio.UI.Observables;
using WelriVio.Utility;
using System.Collections.Specialized;

namespace Weltador.Mobile.MWorkOrder.Core.Lists
{
    /// <summary>
    /// View data for a measurement list with an empty-state flag for the UI.
    /// </summary>
    public sealed class ParameterMeasurementListData : ObservableBase
    {
        private readonly IDataHandler _dataHandler;
        private readonly IUiController _uiController;
        private readonly IUser _userInfo;
        private readonly ISettings _settings;

        /// <summary>
        /// Created here so the constructor can subscribe to this instance; LoadData refills this
        /// same instance.
        /// </summary>
        private ViewableCollection<MeasurementSummary> _measures = new ViewableCollection<MeasurementSummary>();
        public ViewableCollection<MeasurementSummary> Measures
        {
            get { return _measures; }
            set { SetProperty(ref _measures, value, "Measures"); }
        }

        #region NoMeasuresFound
        private bool _noMeasuresFound;
        public bool NoMeasuresFound
        {
            get { return _noMeasuresFound; }
            set
            {
                if (_noMeasuresFound != value)
                {
                    _noMeasuresFound = value;
                    OnPropertyChanged(() => NoMeasuresFound);
                }
            }
        }
        #endregion

        public ParameterMeasurementListData(IDataHandler dataHandler, IUiController uiController, IUser userInfo, ILocalProfile localProfile)
        {
            _dataHandler = dataHandler;
            _uiController = uiController;
            _userInfo = userInfo;
            // The "Views/WorkOrderList" sub-group is read once and kept for the lifetime of the
            // object.
            _settings = localProfile.Settings.GetSubGroup("Views/WorkOrderList");

            Measures.CollectionChanged += Objects_CollectionChanged;
        }

        private void Objects_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // True when the collection raising the event has no items, for example right after
            // Clear.
            NoMeasuresFound = ((ViewableCollection<MeasurementSummary>)sender).Count == 0;
        }

        public async Task LoadData(EquipmentObjectRow equipmentObj, long testPntSeq, string parameterCode)
        {
            await GetData(equipmentObj, testPntSeq, parameterCode);
        }

        private async Task GetData(EquipmentObjectRow equipmentObj, long testPntSeq, string parameterCode)
        {
            // Rows are fetched per equipment (Contract and MchCode); the test point and parameter
            // filter is applied locally below.
            IEnumerable<MobileObjectMeasurementRow> rows = await _dataHandler.GetMobileObjectMeasurementsAsync(equipmentObj.Contract, equipmentObj.MchCode);

            using (Measures.DeferRefresh())
            {
                // The collection is taken out of Measures while it is rebuilt and assigned back
                // afterwards, so the property setter runs again with the rebuilt content.
                var tempMeasures = Measures;
                Measures = null;

                tempMeasures.Clear();

                // A null result leaves the list empty rather than failing.
                if (rows != null)
                {
                    // Both keys must match; ParameterCode is compared with ==, so it is
                    // case-sensitive.
                    foreach (MobileObjectMeasurementRow measurementRow in rows.Where(x => x.TestPntSeq == testPntSeq && x.ParameterCode == parameterCode))
                        tempMeasures.Add(new MeasurementSummary(measurementRow, equipmentObj));
                }

                Measures = tempMeasures;
            }
        }

    }
}
