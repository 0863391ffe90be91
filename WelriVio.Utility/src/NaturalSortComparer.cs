/*
 * Orders strings by removing spaces, splitting them into alternating text and digit runs, and
 * comparing the runs in turn. Runs are compared as integers when both parse and as strings
 * otherwise. Passing false to the constructor negates every result. Split results are cached per
 * instance without locking, so one instance should not be shared between threads.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace WelriVio.Utility
{
    /// <summary>
    /// Natural sorting means that values are alphabetically sorted with special treatment and order for numbers.
    /// E.g. the list "alpha100", "alpha1", "alpha9" would be sorted as "alpha1", "alpha9", "alpha100" because "1" &lt; "9" &lt; "100".
    /// </summary>
    public class NaturalSortComparer : IComparer<string>
    {
        private bool _isAscending;
        /// <summary>
        /// Maps each string seen to its split parts. Entries are never removed.
        /// </summary>
        Dictionary<string, string[]> _table = new Dictionary<string, string[]>();

        public NaturalSortComparer(bool inAscendingOrder = true)
        {
            _isAscending = inAscendingOrder;
        }

        public int Compare(string x, string y)
        {
            if (x == y)
            {
                return 0;
            }

            string[] x1;
            if (!_table.TryGetValue(x, out x1))
            {
                // The capture group keeps the digit runs in the output, so "alpha100" splits into
                // "alpha", "100" and "".
                x1 = Regex.Split(x.Replace(" ", string.Empty), "([0-9]+)", RegexOptions.None, TimeSpan.FromSeconds(10));
                _table.Add(x, x1);
            }

            string[] y1;
            if (!_table.TryGetValue(y, out y1))
            {
                y1 = Regex.Split(y.Replace(" ", string.Empty), "([0-9]+)", RegexOptions.None, TimeSpan.FromSeconds(10));
                _table.Add(y, y1);
            }

            int returnValue;
            for (int i = 0; i < x1.Length && i < y1.Length; i++)
            {
                if (x1[i] != y1[i])
                {
                    returnValue = PartCompare(x1[i], y1[i]);

                    if (!_isAscending)
                        return -returnValue;
                    return returnValue;
                }
            }

            // If every shared part matches, the string with more parts sorts first: "a1" (parts
            // "a", "1", "") comes before "a" (part "a"). "a b" and "ab" compare equal.
            if (y1.Length > x1.Length)
            {
                returnValue = 1;
            }
            else if (x1.Length > y1.Length)
            {
                returnValue = -1;
            }
            else
            {
                returnValue = 0;
            }

            if (!_isAscending)
                return -returnValue;
            return returnValue;
        }

        private static int PartCompare(string left, string right)
        {
            // A run too big for int, such as "3000000000", falls back to string comparison, so it
            // sorts before "9".
            if (!int.TryParse(left, out int x))
                return left.CompareTo(right);

            if (!int.TryParse(right, out int y))
                return left.CompareTo(right);

            return x.CompareTo(y);
        }
    }
}
