/*
 * Loads its XAML layout only; its bindings use the DataContext inherited from the view that
 * contains it.
 */
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.ObjectDetails
{
    public sealed partial class ObjectStructureDetail : UserControl
    {
        public ObjectStructureDetail()
        {
            this.InitializeComponent();
        }
    }
}
