/*
 * Plots the history of one measured parameter as a chart. The tab reads its navigation parameter
 * and fetches that measurement to find the owning object. It then fetches every measurement of
 * that object and keeps only the rows for the same test point and parameter code. The data handler
 * is injected through Resolver.BuildUp in OnCreate, so the chart load in OnCreateTabView relies on
 * that having run first.
 */
using System.Linq;
using Android.OS;
using Android.Views;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Screens.Graph;
using WelriVio.Framework;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using Unity;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.Data;

namespace Weltador.Mobile.MWorkOrder.Screens.Measurements
{
    public class GraphViewTab : UmaTabView
    {
        private IDataHandler _dataHandler;
        private ChartView _chart;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Resolver.BuildUp(this);
        }

        [InjectionMethod]
        public void Initialize(IDataHandler data)
        {
            _dataHandler = data;
        }

        public override View OnCreateTabView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The chart is returned empty straight away; LoadData fills it later, once its awaits
            // complete.
            _chart = new ChartView(Context, null);
            LoadData();
            return _chart;
        }

        private async void LoadData()
        {
            var navParam = NavigationHelper.GetNavigationParameter<MeasurementNavParam>(Arguments);
            var measurement = await _dataHandler.GetMeasurementData(navParam.ParameterCode, navParam.TestPntSeq, navParam.ValueSeq);
            var obj = measurement.ObjParameter;
            // The measurement itself only supplies the object's contract and machine code; the
            // history is loaded for the whole object and narrowed below.
            var measurements = await _dataHandler.GetMobileObjectMeasurementsAsync(obj.Contract, obj.MchCode);
            var viewData = new ChartViewData() { LabelX = Localisation.Properties.Resources.Date, LabelY = Localisation.Properties.Resources.Measurement };
            // Rows with no value, no date or with string values are dropped, because they cannot be
            // plotted as numbers.
            viewData.Data = measurements
                .Where(row => row.TestPntSeq == navParam.TestPntSeq && row.ParameterCode == navParam.ParameterCode && row.RecordedValue != null && row.RegDate != null && row.MeasurementType != Data.MeasurementType.StringValue)
                .OrderBy(row => row.RegDate)
                .Select(row => new ChartViewDataRow()
                {
                    ValueY = (double)row.RecordedValue.Value,
                    ValueX = (row.RegDate.Value.Subtract(System.DateTime.MinValue)).TotalMilliseconds,
                    LabelX = row.RegDate.Value.ToString("yy-MMM-dd hh:mm")
                });

            // Rows are sorted by date ascending, and X is the number of milliseconds since
            // DateTime.MinValue, so later readings lie further right; two readings one hour apart
            // differ by 3,600,000 in X.
            _chart.SetData(viewData);
        }
    }
}
