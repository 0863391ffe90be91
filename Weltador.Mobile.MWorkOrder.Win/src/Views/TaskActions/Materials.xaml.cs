/*
 * A task action panel for materials; its view model is resolved by interface and set before the
 * XAML loads.
 */
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Win.Views.TaskActions
{
    public sealed partial class Materials : UILogic.Win.BaseClasses.TaskActionView
    {
        public Materials()
        {
            DataContext = Resolver.Resolve<UILogic.Win.Interfaces.IMaterialsViewModel>();
            this.InitializeComponent();
        }
    }
}
