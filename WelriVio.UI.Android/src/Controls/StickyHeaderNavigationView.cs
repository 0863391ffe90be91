using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Navigation;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// The navigation menu view: child 0 is the area of the menu items, child 1 a header that stays
    /// in place above them.
    /// </summary>
    public class StickyHeaderNavigationView : NavigationView
    {
        public StickyHeaderNavigationView(Context context) : base(context)
        {
            AddView(new FrameLayout(context));
        }

        public StickyHeaderNavigationView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            AddView(new FrameLayout(context));
        }

        /// <summary>
        /// Inflates the header layout into this view.
        /// </summary>
        public View CreateHeader(int headerLayout)
        {
            var header = LayoutInflater.From(Context).Inflate(headerLayout, this, false);
            AddView(header);
            return header;
        }

        /// <summary>
        /// Starts the menu items below the header.
        /// </summary>
        public void SizeMenu(View menuView)
        {
            var header = ChildCount > 1 ? GetChildAt(1) : null;
            if (header == null)
                return;
            header.Measure(MeasureSpec.MakeMeasureSpec(Width, MeasureSpecMode.AtMost), MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
            menuView.SetPadding(menuView.PaddingLeft, header.MeasuredHeight, menuView.PaddingRight, menuView.PaddingBottom);
        }
    }
}
