/*
 * An object action panel for the object's structure; it resolves its view model by interface
 * before loading the XAML.
 */
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Win.Views.ObjectDetails
{
    public sealed partial class ObjectStructure : UILogic.Win.BaseClasses.ObjectActionView
    {
        public ObjectStructure()
        {
            DataContext = Resolver.Resolve<UILogic.Win.Interfaces.IObjectStructureViewModel>();
            this.InitializeComponent();
        }
    }
}
