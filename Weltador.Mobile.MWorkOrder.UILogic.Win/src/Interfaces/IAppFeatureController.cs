/*
 * Contract for listing app features and the actions available for work tasks, objects, stock and
 * inventory.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Features;
using Weltador.Mobile.MWorkOrder.Data.Models;
using WelriVio.UI.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IAppFeatureController
    {
        /// <summary>
        /// With no types passed, the params array is empty and nothing is excluded.
        /// </summary>
        Task<IEnumerable<AppFeature>> GetAppFeaturesAsync(params AppFeatureType[] excludeFeatureType);
        Task<IEnumerable<ActionFeature>> GetExecutionInstanceActionsAsync(WorkTask wt);
        Task<IEnumerable<ObjectActionFeature>> GetObjectActionsAsync(string contract, string code);
        /// <summary>
        /// The stock and inventory lists are synchronous, unlike the others.
        /// </summary>
        IEnumerable<StockActionFeature> GetStockActions();
        IEnumerable<StockMoveActionFeature> GetInventoryActions();
    }
}
