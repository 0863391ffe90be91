/*
 * Holds the series of a line chart and works out the ranges it displays. Update scans every point
 * of every series, skips points outside the optional MinX/MaxX limits, takes the extremes of the
 * rest and pads the Y maximum. Any limit that is set then replaces the scanned value, and Changed
 * is raised. The series collection calls Update on insert, remove and clear, and also when the
 * Data of a series that implements INotifyCollectionChanged reports a change. Each limit setter
 * calls Update when its value changes. The projection methods map linearly between data values and
 * pixel offsets across the resulting Actual ranges.
 */
namespace WelriVio.UI.Charts
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using Windows.Foundation;

    public class LineChartModel
    {
        /// <summary>
        /// Keeps the collection-change subscriptions in step with membership, so a series that has
        /// been removed or cleared no longer triggers updates. Each change ends with Update, after
        /// the base call, so the new membership is what gets scanned.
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
                // Unhooks every item before the base call, because the items are gone afterwards.
                foreach (var item in this)
                {
                    if (item.Data is INotifyCollectionChanged)
                        ((INotifyCollectionChanged)item.Data).CollectionChanged -= this.DataChanged;
                }

                base.ClearItems();
                this.Model.Update();
            }

            protected override void InsertItem(int index, LineChartSeries item)
            {
                if (item.Data is INotifyCollectionChanged)
                    ((INotifyCollectionChanged)item.Data).CollectionChanged += this.DataChanged;

                base.InsertItem(index, item);
                this.Model.Update();
            }

            protected override void RemoveItem(int index)
            {
                // The item is read before removal so its Data can still be unhooked.
                var item = this[index];

                if (item.Data is INotifyCollectionChanged)
                    ((INotifyCollectionChanged)item.Data).CollectionChanged -= this.DataChanged;

                base.RemoveItem(index);
                this.Model.Update();
            }

            private void DataChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                this.Model.Update();
            }
        }

        public event EventHandler Changed;

        public ICollection<LineChartSeries> Series { get; private set; }

        public double ActualMaxY { get; private set; }
        public double ActualMinY { get; private set; }
        public DateTime ActualMaxX { get; private set; }
        public DateTime ActualMinX { get; private set; }

        private double? _maxY;
        public double? MaxY
        {
            get { return this._maxY; }
            set
            {
                double? x = this._maxY;
                double? y = value;
                // Lifted equality is true when both values are null or both hold equal numbers, so
                // assigning the current value again does not rerun Update.
                if (!(x == y))
                {
                    this._maxY = value;
                    this.Update();
                }
            }
        }

        private double? _minY;
        public double? MinY
        {
            get { return this._minY; }
            set
            {
                double? x = this._minY;
                double? y = value;
                if (!(x == y))
                {
                    this._minY = value;
                    this.Update();
                }
            }
        }

        private DateTime? _maxX;
        public DateTime? MaxX
        {
            get { return this._maxX; }
            set
            {
                DateTime? x = this._maxX;
                var y = value;
                // Lifted inequality: null to null and equal dates count as no change.
                if (x != y)
                {
                    this._maxX = value;
                    this.Update();
                }
            }
        }

        private DateTime? _minX;
        public DateTime? MinX
        {
            get { return this._minX; }
            set
            {
                DateTime? x = this._minX;
                var y = value;
                if (x != y)
                {
                    this._minX = value;
                    this.Update();
                }
            }
        }

        /// <summary>
        /// True only when at least one point lies inside the MinX/MaxX limits during the last
        /// Update.
        /// </summary>
        public bool HasData { get; private set; }

        public LineChartModel()
        {
            this.Series = new SeriesCollection(this);
            // These ranges apply until the first Update. HasData stays false until then, so
            // nothing is drawn.
            this.ActualMinX = DateTime.MaxValue;
            this.ActualMaxX = DateTime.MaxValue;
            this.ActualMinY = double.MaxValue;
            this.ActualMaxY = double.MaxValue;
        }

        private void Update()
        {
            // The starting values are inverted extremes, so the first accepted point sets both the
            // minimum and the maximum.
            DateTime minX = DateTime.MaxValue;
            DateTime maxX = DateTime.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;
            this.HasData = false;

            foreach (var serie in this.Series)
            {
                foreach (var pt in serie.Data)
                {
                    // The limits are inclusive: points exactly at MinX or MaxX are kept.
                    if (this.MinX.HasValue)
                        if (this.MinX.Value > pt.X)
                            continue;

                    if (this.MaxX.HasValue)
                        if (this.MaxX.Value < pt.X)
                            continue;

                    this.HasData = true;

                    if (pt.X < minX) minX = pt.X;
                    if (pt.X > maxX) maxX = pt.X;
                    if (pt.Y < minY) minY = pt.Y;
                    // The maximum is padded by 20% of its size after all points are seen, so 50
                    // becomes 60.
                    if (pt.Y > maxY) maxY = pt.Y;
                }
            }

            // Math.Abs keeps the padding upward for negative maxima as well, so -50 becomes -40.
            if (this.HasData)
                maxY = maxY + Math.Abs(maxY) * 0.2;

            // Explicit limits replace the scanned extremes whether or not any points were found.
            if (this.MinX.HasValue)
                minX = this.MinX.Value;

            if (this.MaxX.HasValue)
                maxX = this.MaxX.Value;

            if (this.MinY.HasValue)
                minY = this.MinY.Value;

            if (this.MaxY.HasValue)
                maxY = this.MaxY.Value;

            // With no data and no limits, minX stays at DateTime.MaxValue and maxX at
            // DateTime.MinValue, so they collapse to one point. The Y values collapse the same
            // way, and the projections then return 0.
            if (maxX < minX)
                maxX = minX;

            if (maxY < minY)
                maxY = minY;

            this.ActualMinX = minX;
            this.ActualMaxX = maxX;
            this.ActualMinY = minY;
            this.ActualMaxY = maxY;

            this.OnChange();
        }

        /// <summary>
        /// Linear mapping from ActualMinX to ActualMaxX onto 0 to width. For 0:00 to 6:00 across
        /// 600 px, 3:00 maps to 300. A zero span returns 0 instead of dividing by zero.
        /// </summary>
        public double ProjectX(DateTime x, double width)
        {
            var dist = (this.ActualMaxX - this.ActualMinX).Ticks;

            if (dist == 0)
                return 0;

            var stepsize = width / dist;
            return (x - this.ActualMinX).Ticks * stepsize;
        }

        /// <summary>
        /// Inverse of ProjectX: 120 px of 600 over 0:00 to 6:00 gives 1:12. Zero width returns
        /// ActualMinX. The date axis uses this to turn pixel spacing into time.
        /// </summary>
        public DateTime ProjectXBack(double x, double width)
        {
            if (width == 0)
                return this.ActualMinX;

            double rel = x / width;

            long ticks = (long)((this.ActualMaxX - this.ActualMinX).Ticks * rel);
            return this.ActualMinX.AddTicks(ticks);
        }

        /// <summary>
        /// Offset of y from ActualMinY, scaled so that ActualMaxY lands at height. A zero range
        /// returns 0.
        /// </summary>
        public double ProjectY(double y, double height)
        {
            var dist = this.ActualMaxY - this.ActualMinY;

            if (dist == 0)
                return 0;

            var stepsize = height / dist;
            return (y - this.ActualMinY) * stepsize;
        }

        /// <summary>
        /// Inverse of ProjectY. Zero height returns ActualMinY.
        /// </summary>
        public double ProjectYBack(double y, double height)
        {
            if (height == 0)
                return this.ActualMinY;

            double rel = y / height;

            return this.ActualMinY + (this.ActualMaxY - this.ActualMinY) * rel;
        }

        /// <summary>
        /// Raised at the end of every Update, after all Actual values have been stored, so handlers
        /// read consistent ranges.
        /// </summary>
        protected virtual void OnChange()
        {
            if (this.Changed != null)
                this.Changed(this, EventArgs.Empty);
        }
    }
}
