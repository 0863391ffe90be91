/*
 * Shows a line chart whose definition is looked up in metadata and whose points come from records
 * queried on a background task. OnInitialize fetches the chart definition into _lineChart and sets
 * the label, height and visibility override from it. OnLoad, reload, stored-data changes,
 * data-source changes and some display-state changes all call LoadData. LoadData queries only the
 * attributes the chart uses, turns each Y column into a series of date/number points and publishes
 * a new LineChartModel. The loading steps all read _lineChart, which only OnInitialize sets.
 */
namespace WelriVio.Framework.UI.Charts
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using WelriVio.AppData;
    using WelriVio.AppData.Expressions;
    using WelriVio.Framework.UI.Elements;
    using WelriVio.Localization;
    using WelriVio.Metadata;
    using WelriVio.Metadata.Cpi;
    using WelriVio.UI.Charts;
    using WelriVio.Utility;
    using MetadataExpr = WelriVio.AppData.Expressions;

    /// <summary>
    /// Line chart element.
    /// Uses metadata of type <see cref="CpiLineChart" />
    /// </summary>
    public class LineChartElement : ElementBase
    {
        /// <summary>
        /// Fallback palette, used in order by series position when a column has no emphasis colour.
        /// </summary>
        private readonly UmaColor[] _lineColors = UmaColors.Complementary.ToArray();
        private readonly IMetadata _metadata;
        private readonly IDataHandler _data;
        private readonly MetadataExpr.IExpressionRunner _expressionRunner;
        /// <summary>
        /// Null until OnInitialize finds the definition; every chart-building helper below
        /// dereferences it.
        /// </summary>
        private CpiLineChart _lineChart;
        private LineChartModel _lineChartModel;
        private string _chartHeight;
        private string _fullscreenButtonText = Strings.Fullscreen;

        /// <summary>
        /// Creates a new instance of <see cref="LineChartElement" />
        /// </summary>
        /// <param name="metadata">Metadata handler</param>
        /// <param name="data">Data handler</param>
        /// <param name="expressionRunner">Expression runner</param>
        public LineChartElement(IMetadata metadata, IDataHandler data, MetadataExpr.IExpressionRunner expressionRunner)
        {
            _metadata = metadata;
            _data = data;
            _expressionRunner = expressionRunner;
        }

        /// <summary>
        /// Line chart model, containing the data which will be visible in the chart
        /// </summary>
        public LineChartModel LineChartModel
        {
            get { return _lineChartModel; }
            set
            {
                // The property is set only when the value differs, so SetProperty is skipped when
                // the same model is assigned again.
                if (value != _lineChartModel)
                {
                    SetProperty(ref _lineChartModel, value);
                }
            }
        }

        /// <summary>
        /// Height in css property i.e. 300px
        /// </summary>
        public string ChartHeight
        {
            get { return _chartHeight; }
            set
            {
                if (value != _chartHeight)
                {
                    SetProperty(ref _chartHeight, value);
                }
            }
        }

        /// <summary>
        /// Fullscreen button text
        /// </summary>
        public string FullscreenButtonText
        {
            get { return _fullscreenButtonText; }
            set
            {
                if (value != _fullscreenButtonText)
                {
                    SetProperty(ref _fullscreenButtonText, value);
                }
            }
        }

        /// <inheritdoc/>
        protected override BindingType BindingPropertyType
        {
            get
            {
                return BindingType.None;
            }
        }

        /// <summary>
        /// Toggle this element to show the chart in full screen
        /// </summary>
        public void ToggleFullScreen()
        {
            // Normal switches to FullScreen, and any other state returns to Normal;
            // OnDisplayStateChanged then adjusts the header, button text and model.
            DisplayState = DisplayState == ElementDisplayState.Normal
                ? ElementDisplayState.FullScreen
                : ElementDisplayState.Normal;
        }

        /// <inheritdoc/>
        protected override bool OnInitialize()
        {
            // The content's own datasource projection takes priority over the element's
            // projection; if no chart matches, initialization reports failure.
            _lineChart = _metadata.FindLineChart(Content.DatasourceProjection ?? ProjectionName, Content.LineChart);
            if (_lineChart == null)
            {
                return false;
            }

            Label = _lineChart.Label;

            // Lowercased, so a metadata height of "300PX" becomes "300px" for use as a CSS value.
            ChartHeight = _lineChart.Height.ToLower();

            // Replaces any existing override with the chart's Visible and Collapsed settings.
            Content.Override = new CpiElementOverride
            {
                Visible = _lineChart.Visible,
                Collapsed = _lineChart.Collapsed
            };

            return true;
        }

        /// <inheritdoc/>
        protected override bool OnLoad()
        {
            LoadData();

            return true;
        }

        private void LoadData()
        {
            // Hands the task to the base class and returns without waiting, so callers continue
            // before the chart is rebuilt.
            ExecuteBackgroundTask(LoadDataAsync());
        }

        private async Task LoadDataAsync()
        {
            try
            {
                // Without a data source nothing is queried and the current model stays as it is.
                if (DataSource != null)
                {
                    var query = new EntityQuery(DataSource)
                    {
                        SelectAttributes = GetChartSelectAttributes()
                    };

                    // Passes CancellationToken.None, so a load that has started is not cancelled
                    // when a newer one begins.
                    var queryResultModel = await _data.GetRecordsAsync(query, System.Threading.CancellationToken.None);

                    // The model is filled completely before it is assigned. Observers of
                    // LineChartModel therefore only see the old model or the finished one, never a
                    // partial one.
                    var series = CreateLineChartSeries(queryResultModel.Records);

                    var chart = new LineChartModel();

                    foreach (var serie in series)
                    {
                        chart.Series.Add(serie);
                    }

                    chart.ChartHeight = ChartHeight;
                    chart.AxisLabels = CreateAxisLabels();
                    // Takes the full-screen flag from DisplayState at load time, because
                    // OnDisplayStateChanged only updates a model that already exists.
                    chart.IsFullscreen = DisplayState == ElementDisplayState.FullScreen;

                    LineChartModel = chart;
                }
            }
            catch (Exception ex)
            {
                // Failures in the query, attribute lookup or value conversion all go to
                // HandleException, and the previous model is left in place.
                await HandleException(ex);
            }
        }

        private AxisLabels CreateAxisLabels()
        {
            return new AxisLabels
            {
                X = _lineChart.Series.XColumn.AxisLabel,
                Y = _lineChart.Series.YColumn.AxisLabel,
            };
        }

        private string[] GetChartSelectAttributes()
        {
            var set = new HashSet<string>();

            // Collects into a set so that an attribute used by several columns is requested once.
            // The projection comes from DataSource first, not from Content as in OnInitialize.
            AttributeFinder.FindInLineChart(set, _metadata, DataSource.ProjectionName ?? ProjectionName, _lineChart);

            return set.ToArray();
        }

        private IEnumerable<LineChartSeries> CreateLineChartSeries(IReadOnlyList<EntityRecord> records)
        {
            var lineChartSeries = new List<LineChartSeries>();

            var xAxisColumn = _lineChart.Series.XColumn.Column.Attribute;
            // Incremented only for series that are kept. With three Y columns where the second has
            // no points, the first uses palette index 0 and the third uses index 1.
            var colorPosition = 0;

            foreach (var contentItem in _lineChart.Series.YColumn.Content)
            {
                var yAxisColumn = contentItem.Column;

                var dataPoints = RecordsToDataPoints(records, xAxisColumn, yAxisColumn.Attribute);

                // A Y column with no usable points produces no series at all.
                if (dataPoints.Count == 0)
                {
                    continue;
                }

                // The series name falls back to the attribute name when the column has no label.
                // Offline emphasis takes precedence over the regular emphasis.
                var lineChartSerie = new LineChartSeries
                {
                    Data = dataPoints,
                    Name = yAxisColumn.Label ?? yAxisColumn.Attribute,
                    Color = GetChartColor(yAxisColumn.OfflineEmphasis ?? yAxisColumn.Emphasis, colorPosition++)
                };

                lineChartSeries.Add(lineChartSerie);
            }

            return lineChartSeries;
        }

        private List<LineChartLinePoint> RecordsToDataPoints(IReadOnlyList<EntityRecord> records, string xAxisColumn, string columnAtrribute)
        {
            var points = new List<LineChartLinePoint>();

            foreach (var record in records)
            {
                // A record is skipped if either value is null. X is converted to a DateTime and Y
                // to a double, and a conversion failure ends the whole load in the catch block.
                if (record.Row[xAxisColumn] != null && record.Row[columnAtrribute] != null)
                {
                    points.Add(new LineChartLinePoint
                    {
                        X = record.Row[xAxisColumn].ToDateTime(),
                        Y = record.Row[columnAtrribute].ToDouble()
                    });
                }
            }

            return points;
        }

        private UmaColor GetChartColor(Dictionary<string, CpiExpression>[] emphasisExpressions, int colorPosition)
        {
            if (emphasisExpressions != null)
            {
                // The emphasis expressions are evaluated against ViewData. If they give no colour,
                // the palette is used instead.
                var color = UmaColor.FromEmphasis(_expressionRunner.GetEmphasis(emphasisExpressions, ViewData));

                if (color != null)
                {
                    return color.Value;
                }
            }

            // The modulo wraps the position around the palette; with four colours, position 5 gets
            // index 1.
            return _lineColors[colorPosition % _lineColors.Length];
        }

        /// <inheritdoc/>
        protected override void OnDisplayStateChanged()
        {
            // The header is hidden while in full screen. IsFullscreen is pushed into an existing
            // model; a model loaded later takes the flag from DisplayState at load time.
            FullscreenButtonText = DisplayState == ElementDisplayState.FullScreen ? Strings.ExitFullscreen : Strings.Fullscreen;
            // The header is shown only in Normal state.
            HasHeader = DisplayState == ElementDisplayState.Normal;
            if (LineChartModel != null)
            {
                LineChartModel.IsFullscreen = DisplayState == ElementDisplayState.FullScreen;
            }

            base.OnDisplayStateChanged();

            // A display change before the first load triggers a load, for example when the element
            // is expanded for the first time.
            if (!HasLoaded)
            {
                LoadData();
            }
        }

        /// <inheritdoc/>
        protected override void OnReloadData()
        {
            base.OnReloadData();

            // Always queries again and replaces the model, even when the data has not changed.
            LoadData();
        }

        /// <inheritdoc/>
        protected override void OnStoredDataChanged(WelriVio.Data.DataChangeSet changeSet)
        {
            base.OnStoredDataChanged(changeSet);
            // Reloads only when the change set affects this element's data source, which avoids a
            // query for unrelated changes.
            if (DataSource != null && DataSource.IsEffectedByChangeSet(changeSet))
            {
                LoadData();
            }
        }

        /// <inheritdoc/>
        protected override void OnDataSourceChanged()
        {
            base.OnDataSourceChanged();

            // A new data source means a new query and projection, so the chart is rebuilt from
            // scratch.
            LoadData();
        }
    }
}
