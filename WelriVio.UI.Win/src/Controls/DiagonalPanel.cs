/*
 * Stacks its children top to bottom, with each of the first StopLevel children moving the next
 * child right by a fixed indent, which produces a staircase that stops at StopLevel.
 */
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace WelriVio.UI.Controls
{
    public class DiagonalPanel : Panel
    {
        /// <summary>
        /// Horizontal step in pixels added once for each level up to StopLevel.
        /// </summary>
        private int _indentPixels = 40;

        public int StopLevel
        {
            get { return (int)GetValue(StopLevelProperty); }
            set { SetValue(StopLevelProperty, value); }
        }
        
        private static readonly DependencyProperty StopLevelProperty = DependencyProperty.Register("StopLevel", typeof(int), typeof(DiagonalPanel), new PropertyMetadata(0));


        protected override Size MeasureOverride(Size availableSize)
        {
            double width = 0;
            double height = 0;
            for (int i = 0; i < Children.Count; i++)
            {
                UIElement child = Children[i];
                // Children are measured without limits, so each reports its natural size whatever
                // space the panel is given.
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                Size size = child.DesiredSize;
                if (i == 0)
                {
                    width += size.Width;

                    // Only the first child's width plus one indent per level counts toward the
                    // width; a StopLevel of zero or less adds none.
                    for (int j = 0; j < StopLevel; j++)
                    {

                        width += _indentPixels;
                    }
                }
                // The height is the sum of all children's heights, matching the vertical stacking
                // in ArrangeOverride.
                height += size.Height;
            }

            return new Size(width, height);
        }


        protected override Size ArrangeOverride(Size finalSize)
        {
            Point initPoint;
            initPoint = new Point();
            double maxRight = 0;


            for (int i = 0; i < Children.Count; ++i)
            {
                UIElement child = Children[i];
                Rect bounds = new Rect(initPoint, child.DesiredSize);
                child.Arrange(bounds);
                // Indices before StopLevel also step right. With StopLevel 2, children are placed
                // at X = 0, 40, 80, and every later child stays at 80.
                if (i >= StopLevel)
                {
                    initPoint.Y += bounds.Height;
                }
                else
                {
                    initPoint.Y += bounds.Height;
                    initPoint.X += _indentPixels;
                }
                maxRight = System.Math.Max(maxRight, bounds.Right);
            }

            // Returns the size offered by the parent, not the extent of the arranged children.
            return finalSize;
        }
    }
}
