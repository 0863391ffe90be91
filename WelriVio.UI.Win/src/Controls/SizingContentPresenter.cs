using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// SizingContentPresenters bind their widths and heights to their
    /// containing SizingGrids to make them all the same size.
    /// </summary>
    public class SizingContentPresenter : ContentPresenter
    {
        /// <summary>
        /// Identifies the HorizontalSizingGroup dependency property.
        /// </summary>
        public readonly static DependencyProperty HorizontalSizingGroupProperty =
                            DependencyProperty.Register("HorizontalSizingGroup",
                                                        typeof(SizingGroup),
                                                        typeof(SizingContentPresenter),
                                                        new PropertyMetadata(null, OnHorizontalSizingGroupChanged));

        /// <summary>
        /// Identifies the VerticalSizingGroup dependency property.
        /// </summary>
        public readonly static DependencyProperty VerticalSizingGroupProperty =
                            DependencyProperty.Register("VerticalSizingGroup",
                                                        typeof(SizingGroup),
                                                        typeof(SizingContentPresenter),
                                                        new PropertyMetadata(null, OnVerticalSizingGroupChanged));

        /// <summary>
        /// True if the HorizontalSizingGroup event handers are already attached.
        /// </summary>
        private bool _horizontalEventsAttached;

        /// <summary>
        /// True if the VerticalSizingGroup event handers are already attached.
        /// </summary>
        private bool _verticalEventsAttached;

        /// <summary>
        /// True if the element has already been measured.
        /// </summary>
        private bool _hasMeasured = false;

        /// <summary>
        /// Gets or sets the horizontal SizingGroup.
        /// </summary>
        /// <value>
        /// A SizingGroup instance.
        /// </value>
        public SizingGroup HorizontalSizingGroup
        {
            get { return (SizingGroup)GetValue(HorizontalSizingGroupProperty); }
            set { SetValue(HorizontalSizingGroupProperty, value); }
        }

        /// <summary>
        /// Called when the HorizontalSizingGroup property is changed.
        /// </summary>
        /// <param name="d">
        /// The dependency object.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private static void OnHorizontalSizingGroupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SizingContentPresenter)d).OnHorizontalSizingGroupChanged((SizingGroup)e.OldValue, (SizingGroup)e.NewValue);
        }

        /// <summary>
        /// Called when the SizingGroup property is changed.
        /// </summary>
        /// <param name="oldValue">
        /// The old value.
        /// </param>
        /// <param name="newValue">
        /// The new value.
        /// </param>
        private void OnHorizontalSizingGroupChanged(SizingGroup oldValue, SizingGroup newValue)
        {
            // Handlers are detached only when the flag says they were attached, so a group that
            // never got them is not unsubscribed or removed from here.
            if (oldValue != null && _horizontalEventsAttached)
            {
                oldValue.DesiredSizeChanged -= HorizontalSizingGroup_DesiredSizeChanged;
                oldValue.MaxDesiredSizeChanged -= HorizontalSizingGroup_MaxDesiredSizeChanged;
                // Removing this presenter makes the old group recompute its DesiredSize from the
                // remaining registered items, so the others can shrink.
                oldValue.Remove(this);
                this._horizontalEventsAttached = false;
            }

            // The new group is not subscribed here; remeasuring is what lets the presenter's size
            // reflect the group it now belongs to.
            this.InvalidateMeasure();
        }

        /// <summary>
        /// Updates the presenters width if the desired size has been changed.
        /// </summary>
        /// <param name="sender">
        /// The event source.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void HorizontalSizingGroup_DesiredSizeChanged(object sender, EventArgs e)
        {
            // Remeasure only when the group size differs from this presenter's current width,
            // which avoids a measure pass for a change that would not alter its layout.
            if (this.HorizontalSizingGroup.DesiredSize != this.DesiredSize.Width)
            {
                this.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Updates the listeners if the maximum desired size has been changed.
        /// </summary>
        /// <param name="sender">
        /// The event source.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void HorizontalSizingGroup_MaxDesiredSizeChanged(object sender, EventArgs e)
        {
            // A new cap can change the group size while this presenter's width stays the same, so
            // remeasure unconditionally.
            this.InvalidateMeasure();
        }

        /// <summary>
        /// Gets or sets the vertical SizingGroup.
        /// </summary>
        /// <value>
        /// An SizingGroup instance.
        /// </value>
        public SizingGroup VerticalSizingGroup
        {
            get { return (SizingGroup)GetValue(VerticalSizingGroupProperty); }
            set { SetValue(VerticalSizingGroupProperty, value); }
        }

        /// <summary>
        /// Called when the VerticalSizingGroup property is changed.
        /// </summary>
        /// <param name="d">
        /// The dependency object.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private static void OnVerticalSizingGroupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SizingContentPresenter)d).OnVerticalSizingGroupChanged((SizingGroup)e.OldValue, (SizingGroup)e.NewValue);
        }

        /// <summary>
        /// Called when the SizingGroup property is changed.
        /// </summary>
        /// <param name="oldValue">
        /// The old value.
        /// </param>
        /// <param name="newValue">
        /// The new value.
        /// </param>
        private void OnVerticalSizingGroupChanged(SizingGroup oldValue, SizingGroup newValue)
        {
            // Same rule as the horizontal case: detach and remove only when this presenter's
            // handlers are recorded as attached.
            if (oldValue != null && _verticalEventsAttached)
            {
                oldValue.DesiredSizeChanged -= VerticalSizingGroup_DesiredSizeChanged;
                oldValue.MaxDesiredSizeChanged -= VerticalSizingGroup_MaxDesiredSizeChanged;
                oldValue.Remove(this);
                this._verticalEventsAttached = false;
            }

            // Remeasure so the height follows the newly assigned vertical group, or its own
            // content when the group was cleared.
            InvalidateMeasure();
        }

        /// <summary>
        /// Updates the presenters height if the desired size has been changed.
        /// </summary>
        /// <param name="sender">
        /// The event source.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void VerticalSizingGroup_DesiredSizeChanged(object sender, EventArgs e)
        {
            // Height is compared here, not width, because the vertical group governs rows.
            if (this.VerticalSizingGroup.DesiredSize != this.DesiredSize.Height)
            {
                this.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Updates the listeners if the maximum desired size has been changed.
        /// </summary>
        /// <param name="sender">
        /// The event source.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void VerticalSizingGroup_MaxDesiredSizeChanged(object sender, EventArgs e)
        {
            this.InvalidateMeasure();
        }

        /// <summary>
        /// Called when the presenter is unloaded.
        /// </summary>
        /// <param name="sender">
        /// The event source.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void Element_Unloaded(object sender, RoutedEventArgs e)
        {
            RemoveFromSizingGroups();
        }

        /// <summary>
        /// Removes the presenter from the sizing groups and ensures that it
        /// no longer receives notifications about desired size changes.
        /// </summary>
        private void RemoveFromSizingGroups()
        {
            // Leaving the groups on unload lets the remaining siblings lose this presenter's size,
            // and stops the group events from reaching an element that is no longer shown.
            if (HorizontalSizingGroup != null)
            {
                // Handlers are detached only when the flag is set, but the item is removed either
                // way, since Remove does nothing for an unknown item.
                if (this._horizontalEventsAttached)
                {
                    HorizontalSizingGroup.DesiredSizeChanged -= HorizontalSizingGroup_DesiredSizeChanged;
                    HorizontalSizingGroup.MaxDesiredSizeChanged -= HorizontalSizingGroup_MaxDesiredSizeChanged;
                    this._horizontalEventsAttached = false;
                }

                HorizontalSizingGroup.Remove(this);
            }

            if (VerticalSizingGroup != null)
            {
                if (this._verticalEventsAttached)
                {
                    VerticalSizingGroup.DesiredSizeChanged -= VerticalSizingGroup_DesiredSizeChanged;
                    VerticalSizingGroup.MaxDesiredSizeChanged -= VerticalSizingGroup_MaxDesiredSizeChanged;
                    this._verticalEventsAttached = false;
                }

                // Removing the item recomputes the group's DesiredSize, which raises
                // DesiredSizeChanged for the presenters still subscribed.
                VerticalSizingGroup.Remove(this);
            }
        }
    }
}
