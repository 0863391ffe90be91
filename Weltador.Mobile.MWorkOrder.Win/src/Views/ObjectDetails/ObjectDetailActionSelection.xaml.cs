/*
 * Loads its XAML layout only; its bindings run against the DataContext inherited from the
 * containing view.
 */
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.ObjectDetails
{
    public sealed partial class ObjectDetailActionSelection : UserControl
    {
        public ObjectDetailActionSelection()
        {
            this.InitializeComponent();
        }
    }
}
