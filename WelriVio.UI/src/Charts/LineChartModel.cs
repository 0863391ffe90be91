/*
 * Holds chart series, derives visible time and value bounds from their points, and maps values to
 * pixel offsets and back. Update recomputes the ActualMin and ActualMax values and raises Changed.
 * It runs when a bound override property changes, when the Series collection gains, loses or
 * clears items, and when a series' Data collection raises CollectionChanged. The four Project
 * methods read only the Actual values, so they reflect the latest Update.
 */
namespace WelriVio.UI.Charts
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;

    public class LineChartModel
    {
        /// <summary>
        /// Optional bound overrides. Null means the bound is taken from the data.
        /// </summary>
        private double? _maxY;
        private double? _minY;
        private DateTime? _maxX;
        private DateTime? _minX;

        /// <summary>
        /// Raised after every recomputation of the bounds.
        /// </summary>
        public event EventHandler Changed;

        public ICollection<LineChartSeries> Series { get; private set; }

        public double ActualMaxY { get; private set; }

        public double ActualMinY { get; private set; }

        public DateTime ActualMaxX { get; private set; }

        public DateTime ActualMinX { get; private set; }

        public double? MaxY
        {
            get
            {
                return this._maxY;
            }

            // Update runs only when the value actually changes, so assigning the same value does
            // not raise Changed. The other three overrides follow the same pattern.
            set
            {
                if (this._maxY != value)
                {
                    this._maxY = value;
                    this.Update();
                }
            }
        }

        public double? MinY
        {
            get
            {
                return this._minY;
            }

            set
            {
                if (this._minY != value)
                {
                    this._minY = value;
                    this.Update();
                }
            }
        }

        public DateTime? MaxX
        {
            get
            {
                return this._maxX;
            }

            set
            {
                if (this._maxX != value)
                {
                    this._maxX = value;
                    this.Update();
                }
            }
        }

        public DateTime? MinX
        {
            get
            {
                return this._minX;
            }

            set
            {
                if (this._minX != value)
                {
                    this._minX = value;
                    this.Update();
                }
            }
        }

        /// <summary>
        /// True when at least one point lies inside the MinX to MaxX filter. The Y overrides do not
        /// affect it.
        /// </summary>
        public bool HasData { get; private set; }

        public bool IsFullscreen { get; set; }

        public string ChartHeight { get; set; }

        public List<LineChartLinePoint> PointsToHighlight { get; set; }

        public AxisLabels AxisLabels { get; set; }

        /// <summary>
        /// All four Actual values start at MaxValue. Both ranges are therefore zero, so ProjectX
        /// and ProjectY return 0 until the first Update.
        /// </summary>
        public LineChartModel()
        {
            this.Series = new SeriesCollection(this);
            this.ActualMinX = DateTime.MaxValue;
            this.ActualMaxX = DateTime.MaxValue;
            this.ActualMinY = double.MaxValue;
            this.ActualMaxY = double.MaxValue;
        }

        /// <summary>
        /// Points outside the MinX to MaxX overrides are skipped for both axes, so the Y bounds
        /// cover only the visible points. The Y overrides replace the bounds but do not filter
        /// points.
        /// </summary>
        private void Update()
        {
            // 1. Find max/min values
            var minX = DateTime.MaxValue;
            // The starting values are reversed so that the first point sets both ends. With no
            // points and no overrides, the sanity step turns this into MaxValue for all four
            // bounds, which is the same as the constructor's state.
            var maxX = DateTime.MinValue;
            var minY = double.MaxValue;
            var maxY = double.MinValue;

            this.HasData = false;
            foreach (var series in this.Series)
            {
                foreach (var point in series.Data)
                {
                    if (this.MinX.HasValue && this.MinX.Value > point.X)
                    {
                        continue;
                    }

                    if (this.MaxX.HasValue && this.MaxX.Value < point.X)
                    {
                        continue;
                    }

                    this.HasData = true;
                    if (point.X < minX)
                    {
                        minX = point.X;
                    }

                    if (point.X > maxX)
                    {
                        maxX = point.X;
                    }

                    if (point.Y < minY)
                    {
                        minY = point.Y;
                    }

                    if (point.Y > maxY)
                    {
                        maxY = point.Y;
                    }
                }
            }

            // When an override is set, it replaces the data bound even if the data lies inside it.
            if (this.MinX.HasValue)
            {
                minX = this.MinX.Value;
            }

            if (this.MaxX.HasValue)
            {
                maxX = this.MaxX.Value;
            }

            if (this.MinY.HasValue)
            {
                minY = this.MinY.Value;
            }

            if (this.MaxY.HasValue)
            {
                maxY = this.MaxY.Value;
            }

            // 2. Sanity
            if (maxX < minX)
            {
                // Reversed bounds collapse onto the minimum. For example, MinY 10 with MaxY 5
                // gives a range of 10 to 10, and ProjectY then returns 0.
                maxX = minX;
            }

            if (maxY < minY)
            {
                maxY = minY;
            }

            // 3. Sets
            this.ActualMinX = minX;
            this.ActualMaxX = maxX;
            // Y is widened to whole numbers. For example, 2.7 to 9.4 becomes 2 to 10.
            this.ActualMinY = Math.Floor(minY);
            this.ActualMaxY = Math.Ceiling(maxY);
            // Raised on every Update, even when the bounds did not change.
            this.Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Linear map over ticks: (x - ActualMinX) * width / (ActualMaxX - ActualMinX). For
        /// example, over a 10-day range with width 500, a point 4 days after the minimum maps to
        /// 200. Times outside the range give values below 0 or above width.
        /// </summary>
        public double ProjectX(DateTime x, double width)
        {
            var xMax = this.ActualMaxX.Subtract(this.ActualMinX).Ticks;
            if (xMax == 0)
            {
                return 0;
            }

            var scale = width / xMax;
            return x.Subtract(this.ActualMinX).Ticks * scale;
        }

        /// <summary>
        /// Inverse of ProjectX. For example, 200 of 500 is 0.4 of 10 days, which gives the minimum
        /// plus 4 days. The cast to long drops any fractional tick.
        /// </summary>
        public DateTime ProjectXBack(double x, double width)
        {
            if (width == 0)
            {
                return this.ActualMinX;
            }

            var scale = x / width;
            var ticks = (long)(this.ActualMaxX.Subtract(this.ActualMinX).Ticks * scale);
            return this.ActualMinX.AddTicks(ticks);
        }

        /// <summary>
        /// Gives the offset up from ActualMinY, so larger values give larger offsets. For example,
        /// with bounds 2 to 10 and height 400, 6 maps to 4 * 50 = 200. No flip into screen
        /// coordinates happens here.
        /// </summary>
        public double ProjectY(double y, double height)
        {
            var yMax = this.ActualMaxY - this.ActualMinY;
            if (yMax == 0)
            {
                return 0;
            }

            var scale = height / yMax;
            return (y - this.ActualMinY) * scale;
        }

        /// <summary>
        /// Inverse of ProjectY. For example, 200 of 400 is 0.5 of the range 8, and adding the
        /// minimum 2 gives 6.
        /// </summary>
        public double ProjectYBack(double y, double height)
        {
            if (height == 0)
            {
                return this.ActualMinY;
            }

            var scale = y / height;
            var ticks = (this.ActualMaxY - this.ActualMinY) * scale;
            return this.ActualMinY + ticks;
        }

        /// <summary>
        /// Collection that keeps change subscriptions in step with its items. When a series' Data
        /// implements INotifyCollectionChanged, adding the series subscribes DataChanged to it, and
        /// removing or clearing unsubscribes. Data that only implements IEnumerable is picked up
        /// only on the next Update.
        /// </summary>
        private class SeriesCollection : Collection<LineChartSeries>
        {
            public LineChartModel Model { get; private set; }

            public SeriesCollection(LineChartModel model)
            {
                this.Model = model;
            }

            protected override void ClearItems()
            {
                // Unsubscribes before base.ClearItems, because the items can no longer be
                // enumerated once they are cleared.
                foreach (var series in this)
                {
                    var collection = series.Data as INotifyCollectionChanged;
                    if (collection != null)
                    {
                        collection.CollectionChanged -= this.DataChanged;
                    }
                }

                base.ClearItems();

                this.Model.Update();
            }

            protected override void InsertItem(int index, LineChartSeries item)
            {
                // LineChartSeries is a struct, but Data is a reference, so the handler attaches to
                // the same collection object the caller holds.
                var collection = item.Data as INotifyCollectionChanged;
                if (collection != null)
                {
                    collection.CollectionChanged += this.DataChanged;
                }

                base.InsertItem(index, item);

                this.Model.Update();
            }

            protected override void RemoveItem(int index)
            {
                // The series is read before base.RemoveItem, because the index no longer refers to
                // it afterwards.
                var series = this[index];
                var collection = series.Data as INotifyCollectionChanged;
                if (collection != null)
                {
                    collection.CollectionChanged -= this.DataChanged;
                }

                base.RemoveItem(index);

                this.Model.Update();
            }

            private void DataChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // Any change in any series recomputes the bounds across all series.
                this.Model.Update();
            }
        }
    }
}
