/*
 * A task action panel for expenses; its view model is resolved by interface and set before the
 * XAML loads.
 */
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Win.Views.TaskActions
{
    public sealed partial class Expenses : UILogic.Win.BaseClasses.TaskActionView
    {
        public Expenses()
        {
            DataContext = Resolver.Resolve<UILogic.Win.Interfaces.IExpensesViewModel>();
            this.InitializeComponent();
        }
    }
}
