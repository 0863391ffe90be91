/*
 * A task action panel for pictures; it resolves its view model by interface before loading its
 * XAML.
 */
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Win.Views.TaskActions
{
    public sealed partial class Pictures : UILogic.Win.BaseClasses.TaskActionView
    {
        public Pictures()
        {
            DataContext = Resolver.Resolve<UILogic.Win.Interfaces.IPicturesViewModel>();
            this.InitializeComponent();
        }
    }
}
