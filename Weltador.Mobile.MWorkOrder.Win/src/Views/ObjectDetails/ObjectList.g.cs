#pragma warning disable 1591

namespace Weltador.Mobile.MWorkOrder.Win.Views.ObjectDetails
{
    public sealed partial class ObjectList : global::Windows.UI.Xaml.Controls.UserControl
    {
        bool _displayList = false;
        public bool DisplayList
        {
            get { return _displayList; }
            set
            {
                if (_displayList != value)
                {
                    _displayList = value;
                    OnDisplayListChanged();
                }
            }
        }

        private void WorkOrderListUserControl_SizeChanged(object sender, global::Windows.UI.Xaml.SizeChangedEventArgs e)
        {
            this.Clip = new Windows.UI.Xaml.Media.RectangleGeometry { Rect = new Windows.Foundation.Rect(0, 0, this.ActualWidth, this.ActualHeight) };
        }

        private void PopOutStoryboard_Completed(object sender, object e)
        {
            this.WoListContainer.Visibility = global::Windows.UI.Xaml.Visibility.Collapsed;
        }

        private void OnDisplayListChanged()
        {
            if (DisplayList)
            {
                this.MoreSymbol.Symbol = global::Windows.UI.Xaml.Controls.Symbol.ClosePane;
                this.PopOutStoryboard.Stop();
                this.PopInStoryboard.Begin();
                this.WoListContainer.Visibility = global::Windows.UI.Xaml.Visibility.Visible;
            } else
            {
                this.MoreSymbol.Symbol = global::Windows.UI.Xaml.Controls.Symbol.OpenPane;
                this.PopInStoryboard.Stop();
                this.PopOutStoryboard.Begin();
            }
        }

        private void ShowWoList_Click(object sender, global::Windows.UI.Xaml.RoutedEventArgs e)
        {
            DisplayList = !DisplayList;
        }
    }
}

#pragma warning restore 1591
