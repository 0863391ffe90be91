using System;
using System.Linq;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// a StackPanel that stretches its children's individual widths or heights
    /// so that the total width or height of the subcontrols exactly equals the
    /// width or height of the panel itself.
    /// </summary>
    /// <remarks>
    /// This panel enables to create mobile '[-]&lt;minus&gt;' buttons for
    /// lists. A grid with rigid widths or heights would have the same top and
    /// bottom margins as well which would give it a rather tall appearance
    /// which is not the purpose of a dense mobile list.
    /// </remarks>
    public class StretchStackPanel : StackPanel
    {
        /// <summary>
        /// Arranges the items so that they have an exactly identical height.
        /// </summary>
        /// <param name="finalSize">
        /// The available size for the item.
        /// </param>
        /// <returns>
        /// The size actually used by the items as identical heights.
        /// </returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (base.Children.Count == 0)
            {
                // With no children the panel reports that it uses no space.
                return new Size(0, 0);
            }

            double factor;
            double position;

            if (base.Orientation == Orientation.Vertical)
            {
                var totalHeight = base.Children.Sum(i => i.DesiredSize.Height);
                // A total desired height of 0 leaves the factor at 1, so no child is stretched.
                factor = totalHeight > 0 ? finalSize.Height / totalHeight : 1;

                // Children are only ever stretched, never shrunk: with a factor below 1 they keep
                // their desired size and may run past the panel.
                factor = Math.Max(1, factor);

                position = 0;

                foreach (var item in base.Children)
                {
                    var rect = new Rect();
                    rect.X = 0;
                    rect.Y = position;
                    rect.Width = finalSize.Width;
                    // Each child keeps its share of the total, for example 200 high with children
                    // of 30 and 70 gives a factor of 2, so heights of 60 and 140.
                    rect.Height = item.DesiredSize.Height * factor;
                    item.Arrange(rect);

                    position += rect.Height;
                }

                // The height used can exceed finalSize.Height when the children do not fit.
                return new Size(finalSize.Width, position);
            }

            var totalWidth = base.Children.Sum(i => i.DesiredSize.Width);
            // Same stretching as the vertical case, across the width, with every child filling the
            // full height.
            factor = totalWidth > 0 ? finalSize.Width / totalWidth : 1;

            factor = Math.Max(1, factor);

            position = 0;

            foreach (var item in base.Children)
            {
                var rect = new Rect();
                rect.X = position;
                rect.Y = 0;
                rect.Width = item.DesiredSize.Width * factor;
                rect.Height = finalSize.Height;
                item.Arrange(rect);

                position += rect.Width;
            }

            return new Size(position, finalSize.Height);
        }
    }
}
