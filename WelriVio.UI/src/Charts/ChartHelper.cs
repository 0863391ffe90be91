/*
 * Trims a time-ordered point list to a window and formats axis values as short labels.
 * GetValidatedData changes the list it is given and returns that same list. It keeps the nearest
 * point just outside each end of the window, so a line drawn from the points can reach both edges.
 */
namespace WelriVio.UI.Charts
{
    using System;
    using System.Collections.Generic;
    using WelriVio.Utility;

    public static class ChartHelper
    {
        /// <summary>
        /// Points must be in ascending X order, because both scans rely on it. Example with X = 1,
        /// 2, 3, 4, 5 and a window from 2.5 to 3.5: the first scan keeps 2 and drops 1. The second
        /// scan keeps 4 and drops 5, which leaves 2, 3, 4. An empty list comes back empty.
        /// </summary>
        public static List<LineChartLinePoint> GetValidatedData(List<LineChartLinePoint> seriesData, DateTime minX, DateTime maxX)
        {
            var indexFrom = 0;
            int indexTo;
            int removeFrom;

            // Scans from the end for the last point before minX. That point stays as the first
            // element, and everything before it is removed.
            for (var i = seriesData.Count - 1; i >= 0; i--)
            {
                if (seriesData[i].X < minX)
                {
                    indexFrom = i;
                    break;
                }
            }

            seriesData.RemoveRange(0, indexFrom);
            indexTo = seriesData.Count - 1;

            // The first point past maxX stays as the last element. If no point is past maxX,
            // indexTo remains the last index and nothing is removed.
            for (var i = 0; i < seriesData.Count; i++)
            {
                if (seriesData[i].X > maxX)
                {
                    indexTo = i;
                    break;
                }
            }

            removeFrom = indexTo + 1;
            if (removeFrom < seriesData.Count)
            {
                seriesData.RemoveRange(removeFrom, (seriesData.Count - removeFrom));
            }

            return seriesData;
        }

        /// <summary>
        /// When maxValue is below 10000, every value is shown in full, rounded to 2 decimals.
        /// Otherwise values of 1000 and above are scaled. For example, 2500 with a max of 50000
        /// gives 2.5 followed by "K". Negative values take the first branch.
        /// </summary>
        public static string ConvertToLabel(double value, double maxValue)
        {
            if (value < 1000 || maxValue < 10000)
            {
                return ObjectConverter.ToString(Math.Round(value, 2));
            }

            if (value >= 1000 && value < 1000000)
            {
                return ObjectConverter.ToString(Math.Round(value / 1000, 1)) + "K";
            }

            if (value >= 1000000 && value < 1000000000)
            {
                return ObjectConverter.ToString(Math.Round(value / 1000000, 1)) + "M";
            }

            if (value >= 1000000000)
            {
                return ObjectConverter.ToString(Math.Round(value / 1000000000, 1)) + "B";
            }

            // Reached only when value is NaN and maxValue is not below 10000, because every other
            // value matches one of the branches above.
            return "Invalid";
        }
    }
}
