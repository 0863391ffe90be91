/*
 * New-work-order picture control that sets no DataContext in code and labels its header button
 * from localised resources.
 */
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.NewWorkOrder
{
    public sealed partial class NWOPictureUserControl : UserControl
    {
        public NWOPictureUserControl()
        {
            this.InitializeComponent();
            // HeaderButton is only assigned inside InitializeComponent, so this line must come
            // after it.
            HeaderButton.Content = Localisation.Properties.Resources.Pictures;
        }
    }
}
