/*
 * A ListView that acts as a nested-scrolling child, offering each vertical drag distance to a
 * scrolling parent before and after the list scrolls itself. OnTouchEvent works on a copy of each
 * event, shifted by the total amount the parent has moved this view since Down, so the list sees
 * steady coordinates. Down starts a vertical nested scroll, Move dispatches pre-scroll and then
 * scroll, and Up or Cancel stops it. Every nested-scroll override forwards to one helper, created
 * with nested scrolling enabled in each constructor.
 */
using Android.Content;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace WelriVio.UI.Controls
{
   public class NestedScrollingListView : ListView, INestedScrollingChild
   {
      /// <summary>
      /// Holds the link to the nested-scrolling parent; all nested-scroll calls of this view go
      /// through it.
      /// </summary>
      private readonly NestedScrollingChildHelper _nestedScrollingChildHelper;

      public override bool NestedScrollingEnabled
      {
         get { return _nestedScrollingChildHelper.NestedScrollingEnabled; }
         set { _nestedScrollingChildHelper.NestedScrollingEnabled = value; }
      }

      public override bool HasNestedScrollingParent => _nestedScrollingChildHelper.HasNestedScrollingParent;

      /// <summary>
      /// Sum of the window offsets the parent reported during the current gesture; reset on Down
      /// and added to the Y of every copied event.
      /// </summary>
      private int _nestedOffsetY;
      /// <summary>
      /// Y of the previous event in shifted coordinates, the baseline for each Move's delta.
      /// </summary>
      private int _lastY;
      /// <summary>
      /// Reused output arrays filled by the dispatch calls; index 1 holds the vertical value.
      /// </summary>
      private readonly int[] _scrollConsumed = new int[2];
      private readonly int[] _scrollOffset = new int[2];

      public NestedScrollingListView(Context context) : base(context)
      {
         _nestedScrollingChildHelper = new NestedScrollingChildHelper(this) { NestedScrollingEnabled = true };
      }

      public NestedScrollingListView(Context context, IAttributeSet attrs) : base(context, attrs)
      {
         _nestedScrollingChildHelper = new NestedScrollingChildHelper(this) { NestedScrollingEnabled = true };
      }

      public NestedScrollingListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
      {
         _nestedScrollingChildHelper = new NestedScrollingChildHelper(this) { NestedScrollingEnabled = true };
      }

      public override bool OnTouchEvent(MotionEvent e)
      {
         bool controlTaken = false;
         // A copy, so shifting its location leaves the caller's event untouched.
         MotionEvent mEvent = MotionEvent.Obtain(e);
         MotionEventActions action = (MotionEventActions)MotionEventCompat.GetActionMasked(mEvent);
         if (action == MotionEventActions.Down)
         {
            // Cleared before the offset is applied, so a new gesture starts from raw coordinates.
            _nestedOffsetY = 0;
         }
         mEvent.OffsetLocation(0, _nestedOffsetY);
         int y = (int)mEvent.GetY();
         switch (action)
         {
            case MotionEventActions.Move:
               // Positive when the finger moves up; for example _lastY 300 and y 280 give 20.
               int externalDeltaY = _lastY - y;
               if (DispatchNestedPreScroll(0, externalDeltaY, _scrollConsumed, _scrollOffset))
               {
                  // Removes what the parent took: if it consumed 15 of 20, 5 remain for the list.
                  externalDeltaY -= _scrollConsumed[1];
                  // The parent moved this view in the window, so the baseline is shifted by the
                  // same amount; otherwise the next Move would count that movement again as a
                  // finger drag.
                  _lastY = y - _scrollOffset[1];
                  mEvent.OffsetLocation(0, _scrollOffset[1]);
                  _nestedOffsetY += _scrollOffset[1];
               }

               // The list scrolls using the shifted copy.
               controlTaken = base.OnTouchEvent(mEvent);
               // Reports the vertical value held in _scrollConsumed as consumed and the remaining
               // delta as unconsumed, so the parent can take what is left.
               if (DispatchNestedScroll(0, _scrollConsumed[1], 0,
                     externalDeltaY, _scrollOffset))
               {
                  mEvent.OffsetLocation(0, _scrollOffset[1]);
                  _nestedOffsetY += _scrollOffset[1];
                  _lastY -= _scrollOffset[1];
               }
               break;
            case MotionEventActions.Down:

               controlTaken = base.OnTouchEvent(mEvent);
               // Baseline for the first Move of the gesture.
               _lastY = y;
               // start NestedScroll
               StartNestedScroll(ScrollAxis.Vertical);
               break;
            // Up and Cancel both stop the nested scroll.
            case MotionEventActions.Up:
               controlTaken = base.OnTouchEvent(mEvent);

               // end NestedScroll
               StopNestedScroll();
               break;
            case MotionEventActions.Cancel:
               controlTaken = base.OnTouchEvent(mEvent);

               // end NestedScroll
               StopNestedScroll();
               break;
         }

         return controlTaken;
      }

      public override bool StartNestedScroll(ScrollAxis axes)
      {
         // The enum is cast to int for the overload that calls the helper.
         return StartNestedScroll((int)axes);
      }

      public bool StartNestedScroll(int axes)
      {
         return _nestedScrollingChildHelper.StartNestedScroll(axes);
      }

      public override void StopNestedScroll()
      {
         _nestedScrollingChildHelper.StopNestedScroll();
      }

      public override bool DispatchNestedFling(float velocityX, float velocityY, bool consumed)
      {
         return _nestedScrollingChildHelper.DispatchNestedFling(velocityX, velocityY, consumed);
      }

      public override bool DispatchNestedPreFling(float velocityX, float velocityY)
      {
         return _nestedScrollingChildHelper.DispatchNestedPreFling(velocityX, velocityY);
      }


      public override bool DispatchNestedPreScroll(int dx, int dy, int[] consumed, int[] offsetInWindow)
      {
         return _nestedScrollingChildHelper.DispatchNestedPreScroll(dx, dy, consumed, offsetInWindow);
      }

      public override bool DispatchNestedScroll(int dxConsumed, int dyConsumed, int dxUnconsumed, int dyUnconsumed, int[] offsetInWindow)
      {
         return _nestedScrollingChildHelper.DispatchNestedScroll(dxConsumed, dyConsumed, dxUnconsumed, dyUnconsumed, offsetInWindow);
      }
   }
}
