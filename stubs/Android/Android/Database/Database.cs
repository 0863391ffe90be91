// Stand-in for Android.Database: the data-set observer adapters notify, and the cursor interface.
using Android.Runtime;

namespace Android.Database
{
	public abstract class DataSetObserver : Java.Lang.Object
	{
		public virtual void OnChanged() { }
		public virtual void OnInvalidated() { }
	}

	public interface ICursor : IJavaObject, System.IDisposable
	{
		int Count { get; }
		bool MoveToFirst();
		bool MoveToNext();
		int GetColumnIndex(string columnName);
		int GetColumnIndexOrThrow(string columnName);
		string GetString(int columnIndex);
		long GetLong(int columnIndex);
		int GetInt(int columnIndex);
		bool IsNull(int columnIndex);
		void Close();
	}
}
