/*
 * A task action panel for linked tasks, with its view model resolved by interface before
 * InitializeComponent.
 */
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Win.Views.TaskActions
{
    public sealed partial class LinkedTask : UILogic.Win.BaseClasses.TaskActionView
    {
        public LinkedTask()
        {
            DataContext = Resolver.Resolve<UILogic.Win.Interfaces.ILinkedTaskViewModel>();
            this.InitializeComponent();
        }
    }
}
