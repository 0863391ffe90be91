using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.EiDetails
{
    /// <summary>
    /// On the work order's detail page: the work order's object form (DataContext: ObjectUserControlViewModel).
    /// </summary>
    public sealed partial class ObjectUserControl : UserControl
    {
        public ObjectUserControl()
        {
            this.InitializeComponent();
        }
    }
}
