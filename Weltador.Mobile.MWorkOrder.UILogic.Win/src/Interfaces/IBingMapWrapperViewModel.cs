/*
 * Navigation-aware map view model holding a centre pushpin, the pushpins to show and the execution
 * instances they relate to.
 */
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.EiDetails;
using WelriVio.Utility;
using WelriVio.UI.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IBingMapWrapperViewModel : INavigationAware
    {
        PushpinItem CenterPoint { get; set; }

        ViewableCollection<PushpinItem> PushpinItems { get; set; }

        /// <summary>
        /// Read-only, so callers change its contents rather than replace it.
        /// </summary>
        ViewableCollection<ExecutionInstanceSummary> ExecutionInstances { get; }
    }
}
