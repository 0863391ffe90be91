using System;
using System.Collections.Generic;
using System.Linq;

namespace WelriVio.Framework.Data
{
    public static class MedianCalculator
    {
        /// <summary>
        /// Partitions the inclusive range [start, end] around the value at end. When rnd is given,
        /// a random element is first swapped into the pivot position.
        /// </summary>
        private static int Partition<T>(this IList<T> list, int start, int end, Random rnd = null) where T : IComparable<T>
        {
            if (rnd != null)
                list.Swap(end, rnd.Next(start, end));

            var pivot = list[end];
            var lastLow = start - 1;
            for (var i = start; i < end; i++)
            {
                // Elements less than or equal to the pivot are moved left. For [3,1,2] with pivot
                // 2, 1 moves to index 0 and the pivot lands at index 1.
                if (list[i].CompareTo(pivot) <= 0)
                    list.Swap(i, ++lastLow);
            }
            list.Swap(end, ++lastLow);
            return lastLow;
        }

        /// <summary>
        /// Finds the nth-order statistic of the generic IList list. O(n) expected time.
        /// Invokes the method Partition(list, start, end) which operates on the
        /// subset of list within indices [start, end].
        /// </summary>
        public static T NthOrderStatistic<T>(this IList<T> list, int n, Random rnd = null) where T : IComparable<T>
        {
            // n must lie within 0..Count-1. The list passed in is reordered in place.
            return list.NthOrderStatistic(n, 0, list.Count - 1, rnd);
        }

        private static T NthOrderStatistic<T>(this IList<T> list, int n, int start, int end, Random rnd) where T : IComparable<T>
        {
            while (true)
            {
                var pivotIndex = list.Partition(start, end, rnd);
                if (pivotIndex == n)
                    return list[pivotIndex];

                // Only the side that holds index n is searched next, so the range shrinks on every
                // pass.
                if (n < pivotIndex)
                    end = pivotIndex - 1;
                else
                    start = pivotIndex + 1;
            }
        }

        /// <summary>
        /// Swaps indices i and j in the generic IList list.
        /// </summary>
        public static void Swap<T>(this IList<T> list, int i, int j)
        {
            if (i == j)
                return;
            var tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }

        /// <summary>
        /// Calculates the median of the generic IList list. The lower of the two middle values
        /// if the input has an even length.
        /// Requires the type T have the Generic IComparable interface, similar to what linq queries require.
        /// </summary>
        public static T Median<T>(this IList<T> list) where T : IComparable<T>
        {
            // Count 4 gives index 1, the lower middle. Count 5 gives index 2. An empty list has no
            // element to return, which is why TryMeTools checks Any() first.
            var middleIndex = (list.Count - 1) / 2;
            return list.NthOrderStatistic(middleIndex);
        }

        /// <summary>
        /// Calculates the median of the generic IList list. The lower of the two middle values
        /// if the input has an even length.
        /// Requires parameter getValue to be a function for returning the property value of the input T.
        /// </summary>
        public static double Median<T>(this IEnumerable<T> sequence, Func<T, double> getValue)
        {
            // The values are copied, so the caller's sequence is never reordered.
            var list = sequence.Select(getValue).ToList();
            var middleIndex = (list.Count - 1) / 2;

            return list.NthOrderStatistic(middleIndex);
        }
    }
}
