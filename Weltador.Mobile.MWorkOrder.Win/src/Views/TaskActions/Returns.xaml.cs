/*
 * A task action panel for returns; it resolves the task return view model by interface before
 * loading the XAML.
 */
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Win.Views.TaskActions
{
    public sealed partial class Returns : UILogic.Win.BaseClasses.TaskActionView
    {
        public Returns()
        {
            DataContext = Resolver.Resolve<UILogic.Win.Interfaces.ITaskReturnViewModel>();
            this.InitializeComponent();
        }
    }
}
