/*
 * InventoryActionView whose DataContext is whatever Resolver supplies for
 * IIncomingTransportTasksViewModel, set before its XAML is loaded.
 */
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Win.Views.InventoryDetails
{
    public sealed partial class IncomingTransportTasks : UILogic.Win.BaseClasses.InventoryActionView
    {
        public IncomingTransportTasks()
        {
            DataContext = Resolver.Resolve<UILogic.Win.Interfaces.IIncomingTransportTasksViewModel>();
            this.InitializeComponent();
        }
    }
}
