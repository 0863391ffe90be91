using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// Represents a group of items that can have columns or rows of the same
    /// size.
    /// </summary>
    public class SizingGroup : DependencyObject
    {
        #region Events

        /// <summary>
        /// Occurs when the desired size of the group has been changed.
        /// </summary>
        public event EventHandler DesiredSizeChanged;

        /// <summary>
        /// Occurs when the maximum size has been changed.
        /// </summary>
        public event EventHandler MaxDesiredSizeChanged;

        #endregion

        #region DesiredSize property

        /// <summary>
        /// Identifies the DesiredSize dependency property.
        /// </summary>
        public readonly static DependencyProperty DesiredSizeProperty =
                            DependencyProperty.Register("DesiredSize",
                                                        typeof(double),
                                                        typeof(SizingGroup),
                                                        new PropertyMetadata((double)0, OnDesiredSizeChanged));

        /// <summary>
        /// Gets or sets the current actual desired size.
        /// </summary>
        /// <value>
        /// An System.Double instance.
        /// </value>
        public double DesiredSize
        {
            // Kept in step with the registered sizes by RegisterDesiredSize, Remove and a change
            // of MaxDesiredSize; a value set directly here lasts only until the next of those.
            get { return (double)GetValue(DesiredSizeProperty); }
            set { SetValue(DesiredSizeProperty, value); }
        }

        /// <summary>
        /// Called when the desired size has been changed. Notifies
        /// an attached event listener.
        /// </summary>
        /// <param name="d">
        /// The source dependency object.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private static void OnDesiredSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sizingGroup = (SizingGroup)d;
            // Because the property raises its callback only when the value changes, setting the
            // same size again sends no event.
            if (sizingGroup.DesiredSizeChanged != null)
            {
                sizingGroup.DesiredSizeChanged(sizingGroup, EventArgs.Empty);
            }
        }
        #endregion

        #region MaxDesiredSize property

        /// <summary>
        /// Identifies the MaxDesiredSize dependency property.
        /// </summary>
        public readonly static DependencyProperty MaxDesiredSizeProperty =
                            DependencyProperty.Register("MaxDesiredSize",
                                                        typeof(double),
                                                        typeof(SizingGroup),
                                                        new PropertyMetadata(double.NaN, OnMaxDesiredSizeChanged));

        /// <summary>
        /// Gets or sets the maximum desired size.
        /// </summary>
        /// <value>
        /// An System.Double instance.
        /// </value>
        public double MaxDesiredSize
        {
            get { return (double)GetValue(MaxDesiredSizeProperty); }
            set { SetValue(MaxDesiredSizeProperty, value); }
        }

        /// <summary>
        /// Called when the desired size has been changed. Notifies
        /// an attached event listener.
        /// </summary>
        /// <param name="d">
        /// The source dependency object.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private static void OnMaxDesiredSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sizingGroup = (SizingGroup)d;
            // A new cap takes effect at once: the size is recomputed before listeners are told, so
            // they read the capped DesiredSize.
            sizingGroup.DesiredSize = sizingGroup.CalculateDesiredSize();

            if (sizingGroup.MaxDesiredSizeChanged != null)
            {
                sizingGroup.MaxDesiredSizeChanged(sizingGroup, EventArgs.Empty);
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Registers an item with the sizing group.
        /// </summary>
        /// <param name="item">
        /// The element to register.
        /// </param>
        /// <param name="size">
        /// The element's desired size.
        /// </param>
        public void RegisterDesiredSize(object item, double size)
        {
            // Registering the same item again replaces its size, so each item counts once; for
            // example, sizes of 80 then 60 for one item leave 60.
            _sizes[item] = size;
            this.DesiredSize = CalculateDesiredSize();
        }

        #endregion

        #region private methods/properties

        /// <summary>
        /// Holds the current desired sizes.
        /// </summary>
        private Dictionary<object, double> _sizes = new Dictionary<object, double>();

        /// <summary>
        /// Calculates the maximum desired size.
        /// </summary>
        /// <returns>The maximum desired size, or zero if no element have been registered.</returns>
        private double CalculateDesiredSize()
        {
            // With nothing registered the size is 0, never NaN and never the cap.
            if (_sizes.Count == 0)
            {
                return 0;
            }

            var maxDesiredSize = _sizes.Select(x => x.Value).Max();

            // NaN, the default, means no cap. Sizes 80 and 120 with a cap of 100 give 100; with no
            // cap they give 120.
            return double.IsNaN(this.MaxDesiredSize) ?
                        maxDesiredSize :
                        Math.Min(this.MaxDesiredSize, maxDesiredSize);
        }

        /// <summary>
        /// Removes the item from the list of items affecting size calculations.
        /// </summary>
        /// <param name="item">
        /// The element to remove.
        /// </param>
        public void Remove(object item)
        {
            // The recompute and change event happen only when the item was actually registered.
            if (_sizes.Remove(item))
            {
                this.DesiredSize = CalculateDesiredSize();
            }
        }
        #endregion
    }
}
