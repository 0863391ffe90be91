/*
 * Lays out a set of grouped data items as tiles in a grid. Each item carries its own column and
 * row index. Assigning the DataItems property empties the grid's columns, rows and children, then
 * rebuilds them from the new collection. Each item becomes a GridViewItem holding a
 * TwoFieldGroupingUserControl that is bound to that item. Only replacing the whole collection
 * triggers a rebuild, since the change callback fires on assignment.
 */
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Main;
using WelriVio.Framework;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.Win.Views.Main
{
    public sealed partial class TwoFieldGroupingControl : UserControl
    {
        public ObservableCollection<GroupedDataItem> DataItems
        {
            get { return (ObservableCollection<GroupedDataItem>)GetValue(DataItemsProperty); }
            set { SetValue(DataItemsProperty, value); }
        }

        /// <summary>
        /// Passing null as the default means the control starts empty, and setting DataItems back
        /// to null only clears the grid.
        /// </summary>
        public static readonly DependencyProperty DataItemsProperty =
            DependencyProperty.Register(
                "DataItems",
                typeof(ObservableCollection<GroupedDataItem>),
                typeof(TwoFieldGroupingControl),
                new PropertyMetadata(null, OnDataItemsChanged));

        private static void OnDataItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TwoFieldGroupingControl)d).OnDataItemsChanged(e.NewValue as IEnumerable<GroupedDataItem>);
        }

        /// <summary>
        /// The grid is cleared first so that a rebuild never keeps columns, rows or tiles left over
        /// from the previous collection.
        /// </summary>
        private void OnDataItemsChanged(IEnumerable<GroupedDataItem> groupedDataItems)
        {
            ClearDrawGrid();
            if (groupedDataItems != null)
            {
                UpdateDrawGrid();
            }
        }

        /// <summary>
        /// Checks grdContent for null in case the callback runs before InitializeComponent has
        /// created the named grid.
        /// </summary>
        private void ClearDrawGrid()
        {
            if (grdContent != null)
            {
                if (grdContent.ColumnDefinitions.Any())
                {
                    grdContent.ColumnDefinitions.Clear();
                }
                if (grdContent.RowDefinitions.Any())
                {
                    grdContent.RowDefinitions.Clear();
                }
                if (grdContent.Children.Any())
                {
                    grdContent.Children.Clear();
                }
            }
        }

        private void UpdateDrawGrid()
        {
            if (DataItems == null || !DataItems.Any())
            {
                return;
            }

            // The indexes are zero-based, so the grid gets max+1 tracks. For example, column
            // indexes 0 to 2 and row indexes 0 to 1 give three 200-pixel columns and two
            // auto-height rows.
            var columns = DataItems.Max(d => d.ColumnIndex);
            var rows = DataItems.Max(d => d.RowIndex);

            for (int i = 0; i <= columns; i++)
            {
                var column = new ColumnDefinition() { Width = new GridLength(200) };
                grdContent.ColumnDefinitions.Add(column);
            }

            for (int i = 0; i <= rows; i++)
            {
                var row = new RowDefinition
                {
                    Height = GridLength.Auto
                };

                grdContent.RowDefinitions.Add(row);
            }

            foreach (var di in DataItems)
            {
                var gvi = new GridViewItem()
                {
                    Content = CreateTwoFieldGroupingUserControl(di),
                    BorderThickness = new Thickness(-2),
                    IsEnabled = di.Count>0,
                    Opacity = di.Count > 0 ? 1.0 : 0.6,
                    VerticalContentAlignment = VerticalAlignment.Stretch,
                    HorizontalContentAlignment = HorizontalAlignment.Stretch
                };

                // Items that share both indexes land in the same cell and overlap.
                Grid.SetColumn(gvi, di.ColumnIndex);
                Grid.SetRow(gvi, di.RowIndex);

                grdContent.Children.Add(gvi);
            }
        }

        private static TwoFieldGroupingUserControl CreateTwoFieldGroupingUserControl(GroupedDataItem di)
        {
            var control = new TwoFieldGroupingUserControl();

            // The item itself is the binding source, so the inner control's DataContext is the
            // GroupedDataItem.
            var bnd = new Binding() { Source = di, Mode = BindingMode.TwoWay };
            control.SetBinding(TwoFieldGroupingUserControl.DataContextProperty, bnd);

            return control;
        }

        public TwoFieldGroupingControl()
        {
            // The view model is resolved before InitializeComponent so that bindings in the XAML
            // see it when they are first evaluated.
            this.DataContext = Resolver.Resolve<TwoFieldGroupingControlViewModel>();
            this.InitializeComponent();
        }
    }

}
