/*
 * An object action panel for the type designation; it resolves its view model by interface and
 * sets it before the XAML loads.
 */
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Win.Views.ObjectDetails
{
    public sealed partial class ObjectTypeDesignation : UILogic.Win.BaseClasses.ObjectActionView
    {
        public ObjectTypeDesignation()
        {
            DataContext = Resolver.Resolve<UILogic.Win.Interfaces.IObjectTypeDesignationViewModel>();
            this.InitializeComponent();
        }
    }
}
