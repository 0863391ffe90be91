/*
 * A task action panel for measurements, with its view model resolved by interface and set as
 * DataContext before the XAML loads.
 */
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Win.Views.TaskActions
{
    public sealed partial class Measurement : UILogic.Win.BaseClasses.TaskActionView
    {
        public Measurement()
        {
            DataContext = Resolver.Resolve<UILogic.Win.Interfaces.IMeasurementViewModel>();
            this.InitializeComponent();
        }
    }
}
