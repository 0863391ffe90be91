// Stand-in for the old Android Support library names: each type is the AndroidX/Material type under its old name, so Support fragments live in AndroidX hosts.
using System;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.App
{
	public class Fragment : AndroidX.Fragment.App.Fragment
	{
		public Fragment() { }
	}

	/// <summary>Every fragment manager the stand-in makes is of this type, so it passes as both names.</summary>
	public class FragmentManager : AndroidX.Fragment.App.FragmentManager
	{
		internal FragmentManager(Android.App.Activity activity) : base(activity) { }
		internal FragmentManager(AndroidX.Fragment.App.Fragment parent) : base(parent) { }
	}

	public class FragmentTransaction : AndroidX.Fragment.App.FragmentTransaction
	{
		internal FragmentTransaction(AndroidX.Fragment.App.FragmentManager manager) : base(manager) { }
	}

	public abstract class FragmentPagerAdapter : AndroidX.Fragment.App.FragmentPagerAdapter
	{
		protected FragmentPagerAdapter(AndroidX.Fragment.App.FragmentManager fm) : base(fm) { }
	}

	public abstract class FragmentStatePagerAdapter : AndroidX.Fragment.App.FragmentStatePagerAdapter
	{
		protected FragmentStatePagerAdapter(AndroidX.Fragment.App.FragmentManager fm) : base(fm) { }
	}
}

namespace Android.Support.V4.Content
{
	public static class ContextCompat
	{
		public static int GetColor(Context context, int id) => AndroidX.Core.Content.ContextCompat.GetColor(context, id);
		public static global::Android.Graphics.Drawables.Drawable GetDrawable(Context context, int id) => AndroidX.Core.Content.ContextCompat.GetDrawable(context, id);
		public static ColorStateList GetColorStateList(Context context, int id) => AndroidX.Core.Content.ContextCompat.GetColorStateList(context, id);
		public static int CheckSelfPermission(Context context, string permission) => (int)AndroidX.Core.Content.ContextCompat.CheckSelfPermission(context, permission);
	}

	public class FileProvider : AndroidX.Core.Content.FileProvider { }
}

namespace Android.Support.V4.Graphics.Drawable
{
	public static class DrawableCompat
	{
		public static Android.Graphics.Drawables.Drawable Wrap(Android.Graphics.Drawables.Drawable drawable) => AndroidX.Core.Graphics.Drawable.DrawableCompat.Wrap(drawable);
		public static void SetTint(Android.Graphics.Drawables.Drawable drawable, int tint) => AndroidX.Core.Graphics.Drawable.DrawableCompat.SetTint(drawable, tint);
	}
}

namespace Android.Support.V4.View
{
	public class ViewPager : AndroidX.ViewPager.Widget.ViewPager
	{
		public ViewPager(Context context) : base(context) { }
		public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public interface INestedScrollingChild : AndroidX.Core.View.INestedScrollingChild { }

	public class NestedScrollingChildHelper : AndroidX.Core.View.NestedScrollingChildHelper
	{
		public NestedScrollingChildHelper(Views.View view) : base(view) { }
	}

	public static class MotionEventCompat
	{
		public static int GetActionMasked(Views.MotionEvent e) => AndroidX.Core.View.MotionEventCompat.GetActionMasked(e);
	}
}

namespace Android.Support.V4.Util
{
	/// <summary>
	/// Has no members in this stub; the Support library's Pair holds First and Second values and
	/// has a Create factory.
	/// </summary>
	public class Pair : Java.Lang.Object
	{
	}
}

namespace Android.Support.V7.App
{
	public class AppCompatDialogFragment : AndroidX.AppCompat.App.AppCompatDialogFragment
	{
		public AppCompatDialogFragment() { }
	}

	public class AlertDialog : AndroidX.AppCompat.App.AlertDialog
	{
		protected AlertDialog(Context context) : base(context) { }

		public new class Builder : AndroidX.AppCompat.App.AlertDialog.Builder
		{
			public Builder(Context context) : base(context) { }
			internal override AndroidX.AppCompat.App.AlertDialog MakeDialog(Context context) => new AlertDialog(context);
			public new AlertDialog Create() => (AlertDialog)base.Create();
			public new AlertDialog Show() => (AlertDialog)base.Show();
		}
	}
}

namespace Android.Support.V7.View
{
	public class ContextThemeWrapper : Android.Views.ContextThemeWrapper
	{
		public ContextThemeWrapper(Context @base, int themeResId) : base(@base, themeResId) { }
	}
}

namespace Android.Support.V7.Widget
{
	public class Toolbar : AndroidX.AppCompat.Widget.Toolbar
	{
		public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class RecyclerView : AndroidX.RecyclerView.Widget.RecyclerView
	{
		public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class CardView : AndroidX.CardView.Widget.CardView
	{
		public CardView(Context context) : base(context) { }
		public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		/// <summary>
		/// The defStyleAttr argument is dropped here, so no default style attribute is applied; the
		/// library's CardView passes it on.
		/// </summary>
		public CardView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
	}

	public class AppCompatButton : AndroidX.AppCompat.Widget.AppCompatButton
	{
		public AppCompatButton(Context context) : base(context) { }
		public AppCompatButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
		/// <summary>
		/// As with CardView, defStyleAttr is ignored in this stub, unlike the library's button.
		/// </summary>
		public AppCompatButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
	}

	public class AppCompatTextView : AndroidX.AppCompat.Widget.AppCompatTextView
	{
		public AppCompatTextView(Context context) : base(context) { }
		public AppCompatTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		/// <summary>
		/// defStyleAttr is ignored here, unlike the library's text view.
		/// </summary>
		public AppCompatTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
	}

	public class AppCompatEditText : AndroidX.AppCompat.Widget.AppCompatEditText
	{
		public AppCompatEditText(Context context) : base(context) { }
		public AppCompatEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
		/// <summary>
		/// defStyleAttr is ignored here, unlike the library's edit text.
		/// </summary>
		public AppCompatEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
	}

	public class AppCompatImageView : AndroidX.AppCompat.Widget.AppCompatImageView
	{
		public AppCompatImageView(Context context) : base(context) { }
		public AppCompatImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class AppCompatImageButton : AndroidX.AppCompat.Widget.AppCompatImageButton
	{
		public AppCompatImageButton(Context context) : base(context) { }
		public AppCompatImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class AppCompatRadioButton : AndroidX.AppCompat.Widget.AppCompatRadioButton
	{
		public AppCompatRadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
	}

	public class SwitchCompat : AndroidX.AppCompat.Widget.SwitchCompat
	{
		public SwitchCompat(Context context) : base(context) { }
	}
}

namespace Android.Support.V7.Widget.Helper
{
	public class ItemTouchHelper : AndroidX.RecyclerView.Widget.ItemTouchHelper
	{
		public ItemTouchHelper(Callback callback) : base(callback) { }
	}
}

namespace Android.Support.Design.Widget
{
	public class TabLayout : Google.Android.Material.Tabs.TabLayout
	{
		public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class FloatingActionButton : Google.Android.Material.FloatingActionButton.FloatingActionButton
	{
		public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class AppBarLayout : Google.Android.Material.AppBar.AppBarLayout
	{
		public AppBarLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public static class Snackbar
	{
		public const int LengthLong = Google.Android.Material.Snackbar.Snackbar.LengthLong;
		public static Google.Android.Material.Snackbar.Snackbar Make(Views.View view, string text, int duration) => Google.Android.Material.Snackbar.Snackbar.Make(view, text, duration);
	}
}

namespace Android.Support.Graphics.Drawable
{
	public class VectorDrawableCompat : Android.Graphics.Drawables.Drawable
	{
		private VectorDrawableCompat(string name) { Name = name; }
		public string Name { get; }
		/// <summary>
		/// Only looks up the drawable's resource name and ignores res and theme; the library's
		/// Create inflates the vector drawable from the resource.
		/// </summary>
		public static VectorDrawableCompat Create(Resources res, int resId, Resources.Theme theme) => new VectorDrawableCompat(StandIn.ResourceTable.NameOf("drawable", resId));
	}
}
