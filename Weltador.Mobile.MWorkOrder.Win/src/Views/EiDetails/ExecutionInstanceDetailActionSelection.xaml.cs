using System;
using System.ComponentModel;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Shapes;

namespace Weltador.Mobile.MWorkOrder.Win.Views.EiDetails
{
    /// <summary>
    /// This control is a dropdown selection menu for selecting the action state of the passed object.
    /// In scenario where the control has a horizontal scroll bar, its width will be fix and no longer
    /// to move with the scroll bar, thus hiding the buttons continuously.
    /// This class and its design were created to address the issue
    /// </summary>
    public sealed partial class ExecutionInstanceDetailActionSelection : UserControl
    {
        public ExecutionInstanceDetailActionSelection()
        {
            this.InitializeComponent();
        }

        private INotifyPropertyChanged _dataContext = null;

        /// <summary>
        /// Moves the PropertyChanged handler from the old context to the new one, so an old context
        /// never keeps resizing this control.
        /// </summary>
        private void OnDataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            if (_dataContext != null)
            {
                _dataContext.PropertyChanged -= DataContext_PropertyChanged;
            }
            _dataContext = this.DataContext as INotifyPropertyChanged;
            if (_dataContext != null)
            {
                _dataContext.PropertyChanged += DataContext_PropertyChanged;
            }

        }

        private void DataContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ActionControl")
            {
                double winWidth = Window.Current.Bounds.Width;
                // X is this control's left edge in window coordinates; it grows past the window
                // width once the control is scrolled off to the right.
                double leftPos = this.TransformToVisual(Window.Current.Content).TransformPoint(new Point()).X;
                if (leftPos > winWidth)
                {
                    Spacer.Width = 0;
                }
                else
                {
                    // Sizes the spacer to the visible part of the window from the control's left
                    // edge, e.g. 1280 - 400 = 880.
                    double difference = winWidth - leftPos;
                    Spacer.Width = Math.Max(0, difference);
                }
            }
        }


        private void Content_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The 80 adds room beyond both children. The spacer only grows here, so width already
            // reserved is kept when content shrinks.
            double requried = MainListView.ActualWidth + ActionControl.ActualWidth + 80;
            if (requried > Spacer.Width)
            {
                Spacer.Width = requried;
            }
        }
    }
}
