namespace Weltador.Mobile.MWorkOrder.Data.Utility
{
    using Enumerations;
    using System.Collections.Generic;

    public class PriorityComparer : IComparer<MaintenancePriorityRow>
    {
        /// <summary>
        /// Nulls sort before any row. Across categories High ranks above all others and an unset
        /// category ranks below all.
        /// </summary>
        public int Compare(MaintenancePriorityRow x, MaintenancePriorityRow y)
        {
            if (x == null && y == null)
                return 0;
            if (x == null)
                return -1;
            if (y == null)
                return 1;

            var result = Comparer<int>.Default.Compare(RatePriorityCategory(x.PriorityCategory), RatePriorityCategory(y.PriorityCategory));

            // Same Categories use PriorityId instead
            if (result == 0)
            {
                result = Comparer<string>.Default.Compare(x.PriorityId, y.PriorityId);

                // use negative result, since we want higher value to be the higher priority
                result = -result;
            }

            return result;
        }

        /// <summary>
        /// Rates sort order. Higher rate = higher priority
        /// </summary>
        private static int RatePriorityCategory(PriorityCategory priority)
        {
            if (priority == PriorityCategory.High)
                return 1;

            // Unset category
            if (priority == default(PriorityCategory))
                return -1;

            return 0;
        }
    }
}
