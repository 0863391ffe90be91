using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace WelriVio.Utility
{
    public static class UsefulExtensions
    {
        /// <summary>
        /// Dispose an object and set it to null if it exposes the IDisposable interface
        /// </summary>
        /// <param name="item"></param>
        public static void SafeDispose<T>(ref T item) where T : class, IDisposable
        {
            // The field is nulled before Dispose runs, so a Dispose that throws or re-enters still
            // leaves the reference cleared and a second call does nothing.
            var tmp = item;
            item = null;
            tmp?.Dispose();
        }

        /// <summary>
        /// Dispose an object in a thread-safe manner and set it to null if it exposes the IDisposable interface
        /// </summary>
        /// <param name="item"></param>
        public static void ThreadSafeDispose<T>(ref T item) where T : class, IDisposable
        {
            // Only one thread can take the non-null value out of the reference, so the object is
            // disposed at most once however many threads race here.
            var temp = Interlocked.Exchange(ref item, null);
            temp?.Dispose();
        }

        /// <summary>
        /// Dispose an object in a thread-safe manner and all its items that expose the IDisposable interface
        /// </summary>
        /// <param name="item"></param>
        public static void ThreadSafeDisposeAll<T>(ref ICollection<T> item) where T : class, IDisposable
        {
            var temp = Interlocked.Exchange(ref item, null);
            if (temp == null)
                return;

            // Null elements are skipped. If one Dispose throws, the remaining items are not
            // disposed, but the reference is already null.
            foreach (var dispose in temp.Where(x => x != null))
                dispose.Dispose();
        }

        public static IDictionary<K, V> ToSafeDictionary<E, K, V>(
            this IEnumerable<E> source,
            Func<E, K> keySelector,
            Func<E, V> valueSelector)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (keySelector == null)
            {
                throw new ArgumentNullException("keySelector");
            }
            if (valueSelector == null)
            {
                throw new ArgumentNullException("valueSelector");
            }

            var d = new Dictionary<K, V>();

            foreach (var element in source)
            {
                // Duplicate keys overwrite instead of throwing, so the last element with a given
                // key wins.
                d[keySelector(element)] = valueSelector(element);
            }

            return d;
        }

        public static bool IsNullOrValue(this double? value, double valueToCheck)
        {
            // A null value counts as a match. For example, null and 3.0 against 3.0 give true, and
            // 2.0 gives false.
            return (value ?? valueToCheck) == valueToCheck;
        }

        /// <summary>
        /// The batching is eager and the whole source is read before returning. Ten items with a
        /// batch size of 4 give batches of 4, 4 and 2. A batch size of zero or less puts everything
        /// into one batch.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> Batch<T>(this IEnumerable<T> source, int batchSize)
        {
            ICollection<IEnumerable<T>> results = new List<IEnumerable<T>>();
            if (source != null)
            {
                int counter = 0;
                ICollection<T> batch = null;
                foreach (T t in source)
                {
                    if (counter == 0)
                    {
                        batch = new List<T>(Math.Max(batchSize, 0));
                        // The batch goes into the results before it is filled, because Add works
                        // on the same list instance.
                        results.Add(batch.AsEnumerable());
                    }
                    batch?.Add(t);
                    counter++;
                    if (batchSize > 0 && counter >= batchSize)
                    {
                        counter = 0;
                    }
                }
            }
            return results.AsEnumerable();
        }

        /// <summary>
        /// Provides a null check on the IEnumerable and calls any on it
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        /// <returns></returns>
        public static bool IsAny<T>(this IEnumerable<T> data)
        {
            return data != null && data.Any();
        }

        /// <summary>
        /// Reverses the direction of an IList. Used to minimize the number of separate collections that we create when we need a reversed sorted list
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <returns></returns>
        public static IEnumerable<T> Reverse<T>(this IList<T> list)
        {
            // This runs lazily against the live list, so changing the list during enumeration
            // changes what is yielded.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                yield return list[i];
            }
        }

        /// <summary>
        /// Concatenate IEnumerable to params array
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="tail"></param>
        /// <returns></returns>
        public static IEnumerable<T> Append<T>(this IEnumerable<T> source, params T[] tail)
        {
            return source.Concat(tail);
        }

        /// <summary>
        /// Reads the stream from its current position to the end.
        /// </summary>
        public static byte[] ToByteArray(this Stream stream)
        {
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
