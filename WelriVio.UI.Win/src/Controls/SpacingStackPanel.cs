using System.Linq;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// A StackPanel that stretches space between its children's individual
    /// heights so that the total height of the subcontrols exactly equals the
    /// height of the panel itself.
    /// </summary>
    /// <remarks>
    /// This panel enables to create effects like button bars where there are
    /// buttons at fixed top and bottom positions and all controls are
    /// vertically aligned. A similar functionality could be achieved with a
    /// grid without spacing by assigning the rigidly positioned controls to
    /// auto rows and all others to * rows.
    /// </remarks>
    public class SpacingStackPanel : StackPanel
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
            // With no children there is nothing to arrange, so the whole size is reported as used.
            if (base.Children == null || base.Children.Count == 0)
            {
                return finalSize;
            }

            double childrenHeights = base.Children.Cast<UIElement>().Sum(child => child.DesiredSize.Height);
            double remainingSpace = finalSize.Height - childrenHeights;

            // When the children fill or overflow the height, or a size is not a number, the normal
            // StackPanel layout is used with no extra spacing.
            if (remainingSpace <= 0 || double.IsNaN(remainingSpace))
            {
                return base.ArrangeOverride(finalSize);
            }

            double heightSoFar = 0;
            // The spare height is split evenly: 300 high with children of 100 and 80 leaves 120,
            // so each child gains 60.
            double extraSpacePerChild = remainingSpace / base.Children.Count;

            foreach (UIElement child in base.Children)
            {
                double height = child.DesiredSize.Height + extraSpacePerChild;
                // Children are placed at their desired width and height from the left edge, not
                // stretched across the panel; the extra height is left as space below each child.
                child.Arrange(new Rect(0, heightSoFar, child.DesiredSize.Width, child.DesiredSize.Height));
                heightSoFar += height;
            }

            return finalSize;
        }
    }
}
