using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.TechnicalData
{
    /// <summary>
    /// Edits the selected technical data value; the object's technical data panel saves it.
    /// </summary>
    public sealed partial class TechnicalAlpha : UserControl
    {
        public TechnicalAlpha()
        {
            DataContext = Resolver.Resolve<UILogic.Win.Interfaces.ITechnicalDataAlpha>();
            this.InitializeComponent();
        }
    }
}
