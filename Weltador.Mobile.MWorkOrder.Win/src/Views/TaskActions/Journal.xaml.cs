/*
 * A task action panel for the journal; it resolves its view model by interface before loading the
 * XAML.
 */
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Win.Views.TaskActions
{
    public sealed partial class Journal : UILogic.Win.BaseClasses.TaskActionView
    {
        public Journal()
        {
            DataContext = Resolver.Resolve<UILogic.Win.Interfaces.IJournalViewModel>();
            this.InitializeComponent();
        }
    }
}
