/*
 * Holds the object measurements shown in a list, either unfiltered or for one task, each as a
 * summary of the measurement and its equipment object. LoadData fetches the measurements, then
 * refills the existing collection while the Measures property is briefly null. It then assigns the
 * same collection back. The collection's change events keep NoMeasuresFound in step with whether
 * the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using WelriVio.UI.Observables;
using WelriVio.Framework.Profiles;
using WelriVio.Framework.UI;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Core.Lists
{
	public sealed class MeasurementListData : ObservableBase
    {
        private readonly IDataHandler _dataHandler;
        private readonly IUiController _uiController;
        private readonly IUser _userInfo;
        private readonly ISettings _settings;
        /// <summary>
        /// Created at construction so the constructor can subscribe to its change events before any
        /// load.
        /// </summary>
        private ViewableCollection<MeasurementSummary> _measures = new ViewableCollection<MeasurementSummary>();

		public ViewableCollection<MeasurementSummary> Measures
		{
			get { return _measures; }
			set { SetProperty(ref _measures, value); }
		}

        private bool _noMeasuresFound;

        public bool NoMeasuresFound
        {
            get
            {
                return _noMeasuresFound;
            }
            set
            {
                // The notification is raised only when the value actually flips, so repeated empty
                // or non-empty updates stay quiet.
                if (_noMeasuresFound != value)
                {
                    _noMeasuresFound = value;
                    OnPropertyChanged(() => NoMeasuresFound);
                }
            }
        }

        public MeasurementListData(IDataHandler dataHandler, IUiController uiController, IUser userInfo, ILocalProfile localProfile)
        {
            _dataHandler = dataHandler;
            _uiController = uiController;
            _userInfo = userInfo;
            _settings = localProfile.Settings.GetSubGroup("Views/WorkOrderList");
            // LoadData refills and reassigns this same collection instance, so this single
            // subscription stays attached across loads.
            Measures.CollectionChanged += CollectionChanged;
        }

        private void CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The flag is recomputed from the count on each change event: zero items gives true,
            // and one or more gives false.
            NoMeasuresFound = ((ViewableCollection<MeasurementSummary>)sender).Count == 0;
        }

        /// <summary>
        /// With no task, the unfiltered measurement query is used; with a task, only measurements
        /// for that task are fetched.
        /// </summary>
        public async Task LoadData(JtTaskRow task = null)
        {
            IEnumerable<ObjectMeasurement> measures;
            if (task == null)
            {
                measures = await _dataHandler.GetObjectMeasurementsAsync();
            }
            else
            {
                measures = await _dataHandler.GetObjectMeasurementsForTaskAsync(task);
            }
            using (Measures.DeferRefresh())
            {
                var measurementList = Measures;
                // Setting the property to null and then back raises two property changes, so bound
                // views pick up the collection again after the refill.
                Measures = null;
                measurementList.Clear();
                // A null result leaves the collection empty, which sets NoMeasuresFound to true.
                if (measures != null)
                {
                    foreach (var measurement in measures)
                    {
                        measurementList.Add(new MeasurementSummary(measurement.Measurement, measurement.EquipmentObject));
                    }
                }
                Measures = measurementList;
            }
        }
	}
}
