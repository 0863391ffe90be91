namespace Weltador.Mobile.MWorkOrder.Core.Utility
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class ExtensionMethods
    {
        // http://stackoverflow.com/a/1103548
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            HashSet<TKey> seenKeys = new HashSet<TKey>();
            foreach (var element in source)
            {
                if (seenKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }

        public static bool HasAny<T>(this IEnumerable<T> list)
        {
            // A null sequence gives false instead of throwing.
            return (list != null && list.Any());
        }

        public static bool HasAny<T>(this IEnumerable<T> list, Func<T, bool> predicate)
        {
            return (list != null && list.Any(predicate));
        }

        public static bool IsIn<T>(this T value, params T[] values) where T : struct
        {
            return values.Contains(value);
        }

        public static bool IsIn<T>(this T value, IEnumerable<T> values) where T : struct
        {
            return values.Contains(value);
        }

        /// <summary>
        /// Test if this <see cref="DateTime"/> is equal to <paramref name="other"/> ignoring greedy part(second and millsecond, etc)
        /// </summary>
        public static bool EqualsToMinute(this DateTime? self, DateTime? other)
        {
            // Either side null gives false, even when both are null.
            if (!self.HasValue || !other.HasValue)
            {
                return false;
            }

            return self.Value.EqualsToMinute(other.Value);
        }

        /// <summary>
        /// Test if this <see cref="DateTime"/> is equal to <paramref name="other"/> ignoring greedy part(second and millsecond, etc)
        /// </summary>
        public static bool EqualsToMinute(this DateTime self, DateTime other)
        {
            // Only date, hour and minute are compared, and Kind is ignored. 10:15:01 and 10:15:59
            // on the same day are equal, while 10:15:59.9 and 10:16:00.0 are not.
            return self.Date == other.Date
                   && self.Hour == other.Hour
                   && self.Minute == other.Minute;
        }

        public static void Each<T>(this IEnumerable<T> ie, Action<T, int> action)
        {
            var i = 0;

            foreach (var e in ie)
            {
                // The index is zero-based and counts elements in enumeration order.
                action(e, i++);
            }
        }

        public static bool HasValueCloseToNumber(this double? originValue, double number, double espilon = double.Epsilon)
        {
            // Null always gives false. With the default epsilon only an exact match passes, so
            // pass a larger tolerance to allow rounding.
            return originValue.HasValue && Math.Abs(originValue.Value - number) < espilon;
        }

        /// <summary>
        /// Finds the first item in an <see cref="IEnumerable{T}"/> sequence which
        /// matches the given predicate, together with its adjecent items.
        /// </summary>
        /// <typeparam name="T">Type of the sequence elements.</typeparam>
        /// <param name="items">Sequence to search in.</param>
        /// <param name="match">
        /// Predicate to match the item to search for.
        /// </param>
        /// <returns>
        /// The item before the first match, the match itself and the item after it,
        /// where a missing item is the default value. Without a match, three default values.
        /// </returns>
        public static IEnumerable<T> FindAdjecentItems<T>(this IEnumerable<T> items,
                                                          Predicate<T> match)
        {
            // Validated here, outside the iterator, so that bad arguments throw at the call rather
            // than on first enumeration.
            if (items == null) throw new ArgumentNullException("items");
            if (match == null) throw new ArgumentNullException("matchFilling");
            return FindAdjecentItemsImpl(items, match);
        }

        private static IEnumerable<T> FindAdjecentItemsImpl<T>(IEnumerable<T> items,
                                                               Predicate<T> match)
        {
            // Always yields exactly three items, and only the first match counts. For [a,b,c]:
            // matching b gives a,b,c; matching a gives default,a,b; no match gives three defaults.
            using (var enumerator = items.GetEnumerator())
            {
                var previousItem = default(T);
                while (enumerator.MoveNext())
                {
                    if (match(enumerator.Current))
                    {
                        yield return previousItem;
                        yield return enumerator.Current;
                        if (enumerator.MoveNext())
                        {
                            yield return enumerator.Current;
                        }
                        else
                        {
                            yield return default(T);
                        }
                        yield break;
                    }

                    previousItem = enumerator.Current;
                }
            }

            // Reached only when nothing matched.
            yield return default(T);
            yield return default(T);
            yield return default(T);
        }
    }
}
