/*
 * Loads its XAML only and binds to its inherited DataContext.
 */
namespace Weltador.Mobile.MWorkOrder.Win.Views.ObjectDetails
{
    public sealed partial class ObjectList
    {
        public ObjectList()
        {
            this.InitializeComponent();
        }
    }
}
