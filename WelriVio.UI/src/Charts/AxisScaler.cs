/*
 * Computes rounded axis bounds and a tick spacing for a numeric range, using values of 1, 2, 5 or
 * 10 times a power of ten. The constructor and UpdateMaxMinPoints both store the points and then
 * call Calculate, so TickSpacing, NiceMin and NiceMax match the latest points after either call.
 * maxTicks is fixed at construction.
 */
namespace WelriVio.UI.Charts
{
    using System;

    public class AxisScaler
    {
        /// <summary>
        /// Calculate divides the range by maxTicks - 1, the number of intervals between maxTicks
        /// ticks.
        /// </summary>
        private readonly double _maxTicks;
        private double _minPoint;
        private double _maxPoint;
        private double _range;

        public double TickSpacing { get; private set; }

        public double NiceMin { get; private set; }

        public double NiceMax { get; private set; }

        public AxisScaler(double minPoint, double maxPoint, double maxTicks)
        {
            this._minPoint = minPoint;
            this._maxPoint = maxPoint;
            this._maxTicks = maxTicks;
            this.Calculate();
        }

        public void UpdateMaxMinPoints(double minPoint, double maxPoint)
        {
            this._minPoint = minPoint;
            this._maxPoint = maxPoint;
            this.Calculate();
        }

        private void Calculate()
        {
            // Worked example: min 0, max 95, maxTicks 10. The range 95 rounds up to 100, and 100 /
            // 9 = 11.1 rounds to a spacing of 10. NiceMin is floor(0 / 10) * 10 = 0 and NiceMax is
            // ceil(95 / 10) * 10 = 100. A zero range makes TickSpacing 0 and NiceMin and NiceMax
            // NaN.
            this._range = this.NiceNum(this._maxPoint - this._minPoint, false);
            this.TickSpacing = this.NiceNum(this._range / (this._maxTicks - 1), true);
            // NiceMin and NiceMax widen outward to whole multiples of the spacing. For example, a
            // min of 3 with spacing 10 becomes 0.
            this.NiceMin = Math.Floor(this._minPoint / this.TickSpacing) * this.TickSpacing;
            this.NiceMax = Math.Ceiling(this._maxPoint / this.TickSpacing) * this.TickSpacing;
        }

        /// <summary>
        /// Splits range into a fraction from 1 up to 10, times 10 to the power exponent. When round
        /// is true the fraction goes to the nearest of 1, 2, 5 or 10. Otherwise it goes to the
        /// smallest of these that is not below the fraction. For example, 2.5 gives 2 when rounding
        /// and 5 otherwise.
        /// </summary>
        private double NiceNum(double range, bool round)
        {
            var exponent = Math.Floor(Math.Log10(range));
            var fraction = range / Math.Pow(10, exponent);
            double niceFraction;

            if (round)
            {
                if (fraction < 1.5)
                {
                    niceFraction = 1;
                }
                else if (fraction < 3)
                {
                    niceFraction = 2;
                }
                else if (fraction < 7)
                {
                    niceFraction = 5;
                }
                else
                {
                    niceFraction = 10;
                }
            }
            else
            {
                if (fraction <= 1.0)
                {
                    niceFraction = 1;
                }
                else if (fraction <= 2)
                {
                    niceFraction = 2;
                }
                else if (fraction <= 5)
                {
                    niceFraction = 5;
                }
                else
                {
                    niceFraction = 10;
                }
            }

            return niceFraction * Math.Pow(10, exponent);
        }
    }
}
