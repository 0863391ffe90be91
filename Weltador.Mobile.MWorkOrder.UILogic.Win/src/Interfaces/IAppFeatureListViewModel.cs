/*
 * Home-panel view model that refreshes its counts and exposes a settable visibility.
 */
using System.Threading.Tasks;
using Windows.UI.Xaml;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IAppFeatureListViewModel
    {
        Task UpdateCounts();

        Visibility ControlVisibility { get; set; }
    }
}
