/*
 * Declares object operations: getting the actions for an object identified by contract and code,
 * and toggling approval of technical data.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;

namespace Weltador.Mobile.MWorkOrder.Core.Interfaces
{
    public interface IObjectHandler
    {
        Task<IEnumerable<ObjectActionType>> GetObjectActionsAsync(string contract, string code);

        Task<bool> ToggleTechnicalDataApproved(long techSpecNo, bool toggled);
    }
}
