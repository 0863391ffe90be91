// Stand-in for Android.OS.Bundle: a keyed bag of values.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.OS
{
	public sealed class Bundle : Java.Lang.Object, IParcelable
	{
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public Bundle() { }

		public Bundle(Bundle b)
		{
			PutAll(b);
		}

		public bool ContainsKey(string key) => _values.ContainsKey(key);
		public void Remove(string key) => _values.Remove(key);

		public void PutAll(Bundle b)
		{
			// A null bundle adds nothing in this stub, while Android's putAll dereferences it and
			// throws NullPointerException.
			if (b == null)
				return;
			foreach (var kv in b._values)
				_values[kv.Key] = kv.Value;
		}

		internal void Put(string key, object value) => _values[key] = value;

		private T Read<T>(string key, T defaultValue) => _values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

		public Java.Lang.Object Get(string key)
		{
			if (!_values.TryGetValue(key, out var v) || v == null)
				return null;
			switch (v)
			{
				case Java.Lang.Object o: return o;
				case string s: return new Java.Lang.String(s);
				case int i: return new Java.Lang.Integer(i);
				case long l: return new Java.Lang.Long(l);
				case bool b: return new Java.Lang.Boolean(b);
				default: return new Java.Lang.String(v.ToString());
			}
		}

		public void PutString(string key, string value) => _values[key] = value;
		public string GetString(string key) => Read<string>(key, null);
		public void PutInt(string key, int value) => _values[key] = value;
		public int GetInt(string key) => Read(key, 0);
		public int GetInt(string key, int defaultValue) => Read(key, defaultValue);
		public void PutBoolean(string key, bool value) => _values[key] = value;
		public bool GetBoolean(string key) => Read(key, false);
		public void PutStringArray(string key, string[] value) => _values[key] = value;
		public string[] GetStringArray(string key) => Read<string[]>(key, null);
		public void PutStringArrayList(string key, IList<string> value) => _values[key] = value;
		public IList<string> GetStringArrayList(string key) => Read<IList<string>>(key, null);
		public void PutParcelable(string key, IParcelable value) => _values[key] = value;
		public IParcelable GetParcelable(string key) => Read<IParcelable>(key, null);

		/// <summary>
		/// Writes nothing to the parcel in this stub, while Android writes every entry of the
		/// bundle.
		/// </summary>
		public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags) { }
		public int DescribeContents() => 0;
	}

	public interface IParcelable : IJavaObject
	{
		int DescribeContents();
		void WriteToParcel(Parcel dest, ParcelableWriteFlags flags);
	}

	[Flags]
	public enum ParcelableWriteFlags
	{
		None = 0,
	}

	/// <summary>A parcel is a queue of values written and read in order.</summary>
	public sealed class Parcel : Java.Lang.Object
	{
		private readonly Queue<object> _values = new Queue<object>();

		public void WriteString(string value) => _values.Enqueue(value);
		public void WriteList(System.Collections.IList value) => _values.Enqueue(value);
	}
}
