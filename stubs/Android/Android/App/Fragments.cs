// Stand-in for the platform's own (android.app) fragments: the same machinery as the AndroidX fragments, hosted by any activity.
using System;
using Android.Runtime;

namespace Android.App
{
	public class Fragment : AndroidX.Fragment.App.Fragment
	{
		public Fragment() { }
	}

	public class DialogFragment : AndroidX.Fragment.App.DialogFragment
	{
		public DialogFragment() { }
		public new Activity Activity => Manager?.Host;
	}

	/// <summary>Also a Support fragment manager, so it passes wherever the stand-in's managers go.</summary>
	public class FragmentManager : Android.Support.V4.App.FragmentManager
	{
		internal FragmentManager(Activity activity) : base(activity) { }
	}
}
