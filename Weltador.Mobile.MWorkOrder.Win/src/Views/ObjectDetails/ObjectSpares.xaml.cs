/*
 * An object action panel showing spares; its view model is resolved by interface and set before
 * the XAML loads.
 */
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Win.Views.ObjectDetails
{
    public sealed partial class ObjectSpares : UILogic.Win.BaseClasses.ObjectActionView
    {
        public ObjectSpares()
        {
            DataContext = Resolver.Resolve<UILogic.Win.Interfaces.IObjectSparesViewModel>();
            this.InitializeComponent();
        }
    }
}
