/*
 * Keeps a list of object-parameter summaries sorted by test point ID, then by parameter
 * description or code, and exposes a NoMeasuresFound flag that raises a property change when it
 * flips. The constructor installs the sort on Items, and the static predicates classify a
 * parameter by the date of its last measurement.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Lists;
using WelriVio.Utility;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions
{
    /// <summary>
    /// HashSet of Measurement summaries
    /// </summary>
    public sealed class ParameterMeasurementListData : ListData<ObjectParameterSummary>
    {
        public enum MeasurementFilter
        {
            All,
            Today,
            NotToday,
        }

        private readonly IDataHandler _dataHandler;
        private EquipmentObjectRow _equipmentObject;
        private bool _noMeasuresFound;

        /// <summary>
        /// Gets or sets a value indicating whether there are measures recorded for today for a test point
        /// </summary>
        public bool NoMeasuresFound
        {
            get => _noMeasuresFound;
            set
            {
                // Equal values return early, so bindings are notified only on a real change.
                if (_noMeasuresFound == value)
                {
                    return;
                }

                _noMeasuresFound = value;
                OnPropertyChanged(() => NoMeasuresFound);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterMeasurementListData"/> class.
        /// </summary>
        /// <param name="dataHandler">
        /// The data Handler.
        /// </param>
        /// <param name="uiController">
        /// The UiController instance, to access UI changes.
        /// </param>
        /// <param name="eventAggregator">
        /// The event aggregator.
        /// </param>
        public ParameterMeasurementListData(IDataHandler dataHandler, IUiController uiController, IEventAggregator eventAggregator)
            : base(uiController, eventAggregator)
        {
            _dataHandler = dataHandler;
            // The sort is set in the constructor, so every item added later is ordered by
            // ParameterSort.
            this.Items.Sort = ParameterSort;
        }

        private static bool FilterTodayOnly(ObjectParameterSummary parameter)
        {
            // With no last measurement or no RegDate, this returns false while FilterNotToday
            // returns true, so each parameter passes exactly one of the two predicates.
            if (parameter.LastMeasurement != null && parameter.LastMeasurement.RegDate != null)
            {
                // Only the date part is compared, against the local DateTime.Today: a reading from
                // 23:59 yesterday is not today.
                return parameter.LastMeasurement.RegDate.Value.Date == DateTime.Today;
            }

            return false;
        }

        private static bool FilterNotToday(ObjectParameterSummary parameter)
        {
            if (parameter.LastMeasurement != null && parameter.LastMeasurement.RegDate != null)
            {
                return parameter.LastMeasurement.RegDate.Value.Date != DateTime.Today;
            }

            return true;
        }

        private int ParameterSort(ObjectParameterSummary a, ObjectParameterSummary b)
        {
            // A missing test point is compared as an empty string, so it sorts ahead of an ID such
            // as "TP1".
            var aPoint = a.TestPoint == null ? string.Empty : a.TestPoint.TestPointId;
            var bPoint = b.TestPoint == null ? string.Empty : b.TestPoint.TestPointId;

            var result = Comparer<string>.Default.Compare(aPoint, bPoint);
            if (result != 0)
            {
                return result;
            }

            // When either side lacks a Parameter, both sides fall back to
            // ObjParameter.ParameterCode, so descriptions are compared only when both are present.
            if (a.Parameter == null || b.Parameter == null)
            {
                return Comparer<string>.Default.Compare(a.ObjParameter.ParameterCode, b.ObjParameter.ParameterCode);
            }

            return Comparer<string>.Default.Compare(a.Parameter.Description, b.Parameter.Description);
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The flag is true only when the sending collection holds zero items.
            NoMeasuresFound = ((ViewableCollection<MeasurementSummary>)sender).Count == 0;
        }
    }
}
