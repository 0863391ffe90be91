/*
 * Draws a divider drawable under every visible child of a RecyclerView, spanning the parent's
 * width minus its horizontal padding. The drawable comes either from the theme's list divider
 * attribute or from a resource id through ImageHelper.
 */
using Android.Content;
using Android.Graphics;
using AndroidX.RecyclerView.Widget;
using WelriVio.UI.Helpers;

namespace WelriVio.Framework.UI.Adapters
{
   public class DividerItemDecoration : RecyclerView.ItemDecoration
   {
      private readonly Android.Graphics.Drawables.Drawable _divider;

      // Use the default divider
      public DividerItemDecoration(Context context)
      {
         var styledAttributes = context.ObtainStyledAttributes(new[]
         {
            Android.Resource.Attribute.ListDivider
         });

         _divider = styledAttributes.GetDrawable(0);
         // The TypedArray is recycled once the drawable has been read from it.
         styledAttributes.Recycle();
      }

      // Define your own
      public DividerItemDecoration(Context context, int resId)
      {
         ImageHelper.TryGetDrawable(out _divider, context, resId);
      }

      public override void OnDraw(Canvas c, RecyclerView parent, RecyclerView.State state)
      {
         var left = parent.PaddingLeft;
         var right = parent.Width - parent.PaddingRight;

         var childCount = parent.ChildCount;

         for (int i = 0; i < childCount; i++)
         {
            var child = parent.GetChildAt(i);
            var layoutParams = (RecyclerView.LayoutParams)child.LayoutParameters;

            // The divider starts below the child's bottom margin and is as tall as the drawable's
            // intrinsic height. For a child bottom of 200, a margin of 8 and a height of 2, the
            // bounds run from 208 to 210.
            var top = child.Bottom + layoutParams.BottomMargin;
            var bottom = top + _divider.IntrinsicHeight;

            _divider.SetBounds(left, top, right, bottom);
            _divider.Draw(c);
         }
      }
   }
}
