/*
 * InventoryActionView whose DataContext is whatever Resolver supplies for
 * IPlannedIncomingTasksViewModel, set before its XAML is loaded.
 */
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Win.Views.InventoryDetails
{
    public sealed partial class PlannedIncomingTasksUserControl : UILogic.Win.BaseClasses.InventoryActionView
    {
        public PlannedIncomingTasksUserControl()
        {
            DataContext = Resolver.Resolve<UILogic.Win.Interfaces.IPlannedIncomingTasksViewModel>();
            this.InitializeComponent();
        }
    }
}
