/*
 * A task action panel for purchase requests, with its view model resolved by interface and set
 * before InitializeComponent runs.
 */
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Win.Views.TaskActions
{
    public sealed partial class PurchaseRequest : UILogic.Win.BaseClasses.TaskActionView
    {
        public PurchaseRequest()
        {
            DataContext = Resolver.Resolve<UILogic.Win.Interfaces.IPurchaseRequestViewModel>();
            this.InitializeComponent();
        }
    }
}
