/*
 * An object action panel for technical data, with its view model resolved by interface and set
 * before InitializeComponent so bindings see it.
 */
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Win.Views.ObjectDetails
{
    public sealed partial class ObjectTechnicalData : UILogic.Win.BaseClasses.ObjectActionView
    {
        public ObjectTechnicalData()
        {
            DataContext = Resolver.Resolve<UILogic.Win.Interfaces.IObjectTechnicalDataViewModel>();
            this.InitializeComponent();
        }
    }
}
