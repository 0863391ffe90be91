/*
 * InventoryActionView whose DataContext is whatever Resolver supplies for
 * IAddTransportTaskViewModel, set before its XAML is loaded.
 */
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Win.Views.InventoryDetails
{
    public sealed partial class AddTransportTask : UILogic.Win.BaseClasses.InventoryActionView
    {
        public AddTransportTask()
        {
            DataContext = Resolver.Resolve<UILogic.Win.Interfaces.IAddTransportTaskViewModel>();
            this.InitializeComponent();
        }
    }
}
