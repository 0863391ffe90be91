/*
 * Compares two entity records by one attribute for sorting. The attribute is resolved through the
 * data source's metadata, and the result is reversed for descending sorts.
 */
using System;
using WelriVio.Database;
using WelriVio.Metadata;

namespace WelriVio.AppData
{
    /// <summary>
    /// Order a query by the values of the given attribute.
    /// </summary>
    public struct AttributeSort
    {
        /// <summary>
        /// The name of the entity attribute on which to sort.
        /// </summary>
        public string AttributeName { get; }
        public ESortOrder SortOrder { get; }

        public AttributeSort(string attributeName, ESortOrder sortOrder)
        {
            AttributeName = attributeName;
            SortOrder = sortOrder;
        }

        internal int Compare(EntityDataSource dataSource, EntityRecord x, EntityRecord y)
        {
            if(dataSource == null)
                throw new ArgumentNullException(nameof(dataSource));

            if(x == null)
                throw new ArgumentNullException(nameof(x));

            if(y == null)
                throw new ArgumentNullException(nameof(y));

            AttributePathInfo attPath = AttributePathInfo.Get(dataSource.Metadata, dataSource.ProjectionName, dataSource.EntityName, AttributeName);
            // An attribute that cannot be resolved makes every pair compare equal, so it has no
            // effect on the order.
            if(attPath == null)
                return 0;

            // Values that are not IComparable become null and are ordered like missing values.
            IComparable left = x[attPath] as IComparable;
            IComparable right = y[attPath] as IComparable;

            var result = Compare(left, right);

            if(SortOrder == ESortOrder.Descending)
                return -result;

            return result;
        }

        internal static int Compare(IComparable left, IComparable right)
        {
            // Null sorts before any non-null value: null against 5 gives -1, so a descending sort
            // moves nulls to the end.
            if(left == null)
            {
                if(right == null)
                    return 0;

                return -1;
            }

            if(right == null)
                return 1;

            return left.CompareTo(right);
        }
    }
}
