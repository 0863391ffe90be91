using System.Collections;
using System.Collections.Generic;
using Android.OS;

namespace WelriVio.Utility.Android
{
    /// <summary>
    /// A list that can be kept in a Bundle; the items stay in this process.
    /// </summary>
    public class ParcelableList<T> : Java.Lang.Object, IParcelable, IEnumerable<T>
    {
        private readonly List<T> _items = new List<T>();

        public int Count => _items.Count;

        public T this[int index] => _items[index];

        public void Add(T item) => _items.Add(item);

        public int DescribeContents() => 0;

        public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags)
        {
        }

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
    }
}
