using Android.Content;
using Android.Util;
using AndroidX.CoordinatorLayout.Widget;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// Keeps a list screen's floating action button in place within the coordinator layout.
    /// </summary>
    public class FloatingActionButtonBehaviour : CoordinatorLayout.Behavior
    {
        public FloatingActionButtonBehaviour(Context context, IAttributeSet attrs)
        {
        }
    }
}
