/*
 * Lays out its children either side by side in equal-width columns or stacked in one full-width
 * column. It stacks them when the available width is below what every child needs at a preferred
 * 75 dp column width with 4 dp padding. OnMeasure and OnLayout compute the same width threshold
 * and item width independently, so a change to one must be matched in the other.
 */
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Helpers;
using Java.Lang;
using Java.Util;

namespace WelriVio.UI.Fields
{
    class DateTimePickerView : ViewGroup
    {
        private int _preferedColumnWidth;
        private int _itemPadding;
        private Context _context;
        public DateTimePickerView(Context context) : base(context)
        {
            _context = context;
            _itemPadding = (int)DisplayHelper.ConvertDpToPixel(4, _context);
            _preferedColumnWidth = (int)DisplayHelper.ConvertDpToPixel(75, _context);
        }
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Compute required height
            int totalHeight = _itemPadding;
            int measuredState = 0;

            int widthSize = MeasureSpec.GetSize(widthMeasureSpec);

            // The preferred width is one column per child plus padding on both outer edges and
            // between columns. With 3 children that is 3×75 + 2×4 + 2×4 = 241 dp.
            int prefferedWidth = _preferedColumnWidth * ChildCount + _itemPadding * 2 + (_itemPadding * (ChildCount - 1));

            bool mustStack = widthSize < prefferedWidth;

            // For example, a width of 300 dp with 3 children gives (300 − 8 − 8) / 3 = 94 dp each
            // after integer division, while 200 dp stacks them at 192 dp each.
            int itemWidth = (mustStack ? widthSize - (_itemPadding * 2) : (widthSize - (_itemPadding * 2) - (_itemPadding * (ChildCount - 1))) / ChildCount);

            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                // A height spec of 0 is UNSPECIFIED, so each child picks its own height within the
                // width limit.
                child.Measure(MeasureSpec.MakeMeasureSpec(itemWidth, MeasureSpecMode.AtMost), 0);

                if (mustStack)
                {
                    // Stacked children add their heights, each followed by one padding.
                    totalHeight += child.MeasuredHeight + _itemPadding;
                }
                else
                {
                    // Side by side, the tallest child sets the height and replaces the starting
                    // padding when it is taller.
                    if (totalHeight < child.MeasuredHeight) totalHeight = child.MeasuredHeight;
                }
                measuredState = CombineMeasuredStates(measuredState, child.MeasuredState);
            }
            totalHeight += _itemPadding;
            int measuredWidth = ResolveSizeAndState(widthMeasureSpec, widthMeasureSpec, measuredState);
            // Shifting the combined state by 16 moves it into the height-state bits that
            // ResolveSizeAndState expects.
            totalHeight = ResolveSizeAndState(totalHeight, heightMeasureSpec, measuredState << 16);

            SetMeasuredDimension(measuredWidth, totalHeight);
        }
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            int preferedWidth = _preferedColumnWidth * ChildCount + _itemPadding * 2 + (_itemPadding * (ChildCount - 1));

            bool mustStack = MeasuredWidth < preferedWidth;


            int itemWidth = mustStack ? MeasuredWidth - (_itemPadding * 2) : (MeasuredWidth - (_itemPadding * 2) - (_itemPadding * (ChildCount - 1))) / ChildCount;

            int totalHeight = _itemPadding;
            int left = _itemPadding;

            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                // Re-measuring with exact specs forces each child to the computed column width
                // while keeping the height it reported in OnMeasure.
                child.Measure(
                    MeasureSpec.MakeMeasureSpec(itemWidth, MeasureSpecMode.Exactly),
                    MeasureSpec.MakeMeasureSpec(child.MeasuredHeight, MeasureSpecMode.Exactly));

                child.Layout(left, totalHeight, left + itemWidth, totalHeight + child.MeasuredHeight);

                if (mustStack)
                {
                    // Stacked rows advance by half the padding here, while OnMeasure reserved a
                    // full padding per row.
                    totalHeight += child.MeasuredHeight + _itemPadding / 2;
                }
                else
                {
                    left += itemWidth + _itemPadding;
                }
            }
        }

        public override void AddView(View child)
        {
            base.AddView(child);
            // Requests a redraw after the child is added; only this single-argument overload does
            // so.
            this.Invalidate();
        }
    }
}
