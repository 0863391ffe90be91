/*
 * Loads its XAML layout only; with no DataContext of its own, its bindings use the one inherited
 * from its parent.
 */
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.NewWorkOrder
{
    public sealed partial class NWOPlanningDatesUserControl : UserControl
    {
        public NWOPlanningDatesUserControl()
        {
            this.InitializeComponent();
        }
    }
}
