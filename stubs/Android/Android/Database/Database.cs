// Stand-in for Android.Database: the data-set observer adapters notify, and the cursor interface.
using Android.Runtime;

namespace Android.Database
{
	public abstract class DataSetObserver : Java.Lang.Object
	{
		public virtual void OnChanged() { }
	}

	public interface ICursor : IJavaObject, System.IDisposable
	{
		bool MoveToFirst();
		int GetColumnIndex(string columnName);
		string GetString(int columnIndex);
		long GetLong(int columnIndex);
		void Close();
	}
}
