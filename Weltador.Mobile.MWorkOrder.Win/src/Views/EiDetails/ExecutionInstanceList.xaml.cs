/*
 * Shows or hides an execution instance list with pop-in and pop-out storyboards, toggled by a
 * button click through the DisplayList property. The control subscribes to its data context's
 * PropertyChanged and replays the pop-in when HasMultipleExecutionInstances changes while the list
 * is open. On every resize it clips drawing to its own bounds.
 */
using System.ComponentModel;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Weltador.Mobile.MWorkOrder.Core.Summaries;

namespace Weltador.Mobile.MWorkOrder.Win.Views.EiDetails
{
    public sealed partial class ExecutionInstanceList : UserControl
    {
        public ExecutionInstanceList()
        {
            this.InitializeComponent();
        }

        private bool _displayList;
        /// <summary>
        /// Kept so the handler can be detached from the previous context when the data context
        /// changes.
        /// </summary>
        private INotifyPropertyChanged _dataContext;

        public bool DisplayList
        {
            get => _displayList;
            set
            {
                // Skips assignments of the current value, so animations only run on a real change.
                if (_displayList != value)
                {
                    _displayList = value;
                    OnDisplayListChanged();
                }
            }
        }

        private void ExecutionInstanceListUserControl_DataContextChanged(FrameworkElement sender,  DataContextChangedEventArgs args)
        {
            if (_dataContext != null)
            {
                // Detaching first stops a replaced context from still triggering animations.
                _dataContext.PropertyChanged -= DataContext_PropertyChanged;
            }

            // A context without INotifyPropertyChanged leaves this null and nothing is subscribed.
            _dataContext = DataContext as INotifyPropertyChanged;
            if (_dataContext != null)
            {
                _dataContext.PropertyChanged += DataContext_PropertyChanged;
            }
        }

        private void DataContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(UILogic.Win.ViewModels.EiDetails.ExecutionInstanceListViewModel.HasMultipleExecutionInstances) && DisplayList)
            {
                PopOutStoryboard.Stop();
                // Replays the pop-in when HasMultipleExecutionInstances changes while the list is open, so
                // the list reappears with the new data.
                PopInStoryboard.Begin();
            }
        }

        private void ExecutionInstanceListUserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var clipArea = new RectangleGeometry();
            // The rectangle is fixed at creation, so it is rebuilt on every size change to match
            // the new bounds.
            clipArea.Rect = new Windows.Foundation.Rect(0, 0, ActualWidth, ActualHeight);
            Clip = clipArea;
        }

        private void PopOutStoryboard_Completed(object sender, object e)
        {
            // Collapsing waits for the pop-out to finish so the animation stays visible.
            EiListContainer.Visibility = Visibility.Collapsed;
        }
        
        private void OnDisplayListChanged()
        {
            if (DisplayList)
            {
                MoreSymbol.Symbol = Symbol.ClosePane;
                // The opposite storyboard is stopped first so both never run at once.
                PopOutStoryboard.Stop();
                PopInStoryboard.Begin();
                EiListContainer.Visibility = Visibility.Visible;
            }
            else
            {
                MoreSymbol.Symbol = Symbol.OpenPane;
                PopInStoryboard.Stop();
                PopOutStoryboard.Begin();
            }
        }

        private void ShowWoList_Click(object sender, RoutedEventArgs e)
        {
            // Each click flips the state, and the setter starts the matching animation.
            DisplayList = !DisplayList;
        }
    }
}
