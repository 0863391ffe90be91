/*
 * Quick-links view model with read-only visibility and a data load.
 */
using Windows.UI.Xaml;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IQuickLinksViewModel
    {
        Visibility ControlVisibility { get; }

        void LoadData();
    }
}
