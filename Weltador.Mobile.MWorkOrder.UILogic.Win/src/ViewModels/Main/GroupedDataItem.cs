/*
 * Describes one cell of a grouped work-order grid: its column and row, two labels, a count shown
 * as text, the filter it stands for, a command and a background brush derived from count and
 * column.
 */
using Weltador.Mobile.MWorkOrder.Core.Utility;
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.Utility;
using Windows.UI.Xaml.Media;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Main
{
    public class GroupedDataItem
    {

        public int ColumnIndex { get; set; }
        public int RowIndex { get; set; }
        public string HeaderLabel { get; set; }
        public string SubheaderLabel { get; set; }
        public string ContentLabel { get { return Count.ToString(); } }
        public int Count { get; set; }
        public object Filter { get; set; }

        public Windows.UI.Xaml.Media.SolidColorBrush Background
        {
            get
            {
                // A cell with Count 0 gets rank 0 whatever its column; otherwise the rank is
                // column plus one, so a non-empty cell in column 2 gets rank 3.
                return new SolidColorBrush(FilterHelper.GetRankColor(Count > 0 ? ColumnIndex + 1 : 0).ToColor()); //Using Core class and the method from Core->Utility->FilterHelper to get color according to priority
            }
        }

        public WelriVio.UI.Command SelectedGroupedDataItemCommand { get; set; }

        public GroupedDataItem(int columnIndex, int rowIndex)
        {
            this.ColumnIndex = columnIndex;
            this.RowIndex = rowIndex;
        }
    }
}
