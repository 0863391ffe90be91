/*
 * A task action panel for document management, with its view model resolved by interface and set
 * before InitializeComponent so bindings see it.
 */
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Win.Views.TaskActions
{
    public sealed partial class DocumentManagement : UILogic.Win.BaseClasses.TaskActionView
    {
        public DocumentManagement()
        {
            DataContext = Resolver.Resolve<UILogic.Win.Interfaces.IDocumentManagementViewModel>();
            this.InitializeComponent();
        }
    }
}
