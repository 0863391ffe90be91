/*
 * Keeps the high and low priority id lists read from the app parameters and maps a priority id to
 * a category by looking it up in them. The lists are loaded in the constructor and reloaded only
 * by Refresh, so a changed parameter takes effect only after Refresh is called.
 */
using System.Collections.Generic;
using System.Linq;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using WelriVio.Framework.Parameters;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// Sorts priority ids into categories from the HIGH_PRIORITY_ID and LOW_PRIORITY_ID app
    /// parameters; an id in neither list is medium.
    /// </summary>
    public class Priorities : IPriorities
    {
        private readonly IAppParameters _appParams;
        private string[] _high;
        private string[] _low;

        public Priorities(IAppParameters appParams)
        {
            _appParams = appParams;
            Refresh();
        }

        public IEnumerable<string> High => _high;

        public IEnumerable<string> Low => _low;

        public void Refresh()
        {
            _high = _appParams.GetHighPriorityIds();
            _low = _appParams.GetLowPriorityIds();
        }

        public PriorityCategory MapCategory(string priorityId)
        {
            // High is checked first, so an id present in both lists maps to High.
            if (_high.Contains(priorityId))
                return PriorityCategory.High;
            if (_low.Contains(priorityId))
                return PriorityCategory.Low;
            return PriorityCategory.Medium;
        }
    }
}
