/*
 * Loads its XAML only; its bindings work against whatever DataContext its parent passes down.
 */
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.ObjectDetails
{
    public sealed partial class ObjectDetail : UserControl
    {
        public ObjectDetail()
        {
            this.InitializeComponent();
        }
    }
}
