namespace Weltador.Mobile.MWorkOrder.Data.Utility
{
    using WelriVio.Utility;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Keeps recent IDs as one pipe-separated string under a single settings key, newest first.
    /// </summary>
    public sealed class RecentDataStore
    {
        /// <summary>
        /// Stored items must not contain the pipe, or they split into several entries when read
        /// back.
        /// </summary>
        private static readonly char[] DelimitersArray = { '|' };
        private const char Delimiter = '|';

        private readonly ISettings _recentData;
        private int? _maximumDataCount;

        public int? MaximumDataCount
        {
            get
            {
                return _maximumDataCount;
            }
            set
            {
                _maximumDataCount = value;
            }
        }

        public RecentDataStore(ISettings settings)
        {
            _recentData = settings.GetSubGroup("RecentData");
            // Set Default limit
            _maximumDataCount = 6;
        }

        /// <summary>
        /// Reads the recent work order ID's (using <see cref="_recentData"/>
        /// </summary>
        /// <returns></returns>
        private string GetFromRecentHistory()
        {
            return _recentData.Get("RecentWorkOrders");
        }

        /// <summary>
        /// Saves weltador apps task list ids to <see cref="_recentData"/>.
        /// </summary>
        private void AddToRecentHistory(string item)
        {
            _recentData.Set("RecentWorkOrders", item);
        }

        /// <summary>
        /// Gets all work order history available as ItemId values.
        /// </summary>
        /// <param name="overrideMaxCount">if set to <c>true</c> the limit of results usually applied won't be applied.</param>
        /// <returns>string[] if data could be found. null otherwise.</returns>
        public string[] GetRecentHistoryData(bool overrideMaxCount = false)
        {
            var itemsData = GetFromRecentHistory();
            // Empty or missing history gives null, not an empty array.
            if (!string.IsNullOrEmpty(itemsData))
            {
                // Split our history, using the delimiter
                string[] items = itemsData.Split(DelimitersArray);
                if (!overrideMaxCount)
                {
                    // Don't return more than our limit
                    if (
                        MaximumDataCount != null &&
                        items.Count() > MaximumDataCount.Value)
                    {
                        // Keeps the first entries, which are the newest, e.g. eight stored with a
                        // limit of six returns the first six.
                        var trimmed = new string[MaximumDataCount.Value];
                        for (int i = 0; i < items.Length; i++)
                        {
                            if (i >= MaximumDataCount)
                                break;

                            trimmed[i] = items[i];
                        }

                        return trimmed;
                    }
                }

                return items;
            }
            return null;
        }

        /// <summary>
        /// Add to recent history data.
        /// </summary>
        /// <param name="itemIds">The order number to be added to history.</param>
        public void AddToRecentHistoryData(List<string> itemIds, bool overrideMaxCount = false)
        {
            if (itemIds == null || !itemIds.Any())
                return;

            // Need to reverse, since we remove duplicates as we do the import, and we're adding one by one
            itemIds.Reverse();

            // Read our history
            var recentItems = GetRecentHistoryData();

            if(recentItems != null && recentItems.Any())
            {
                // Since we import, we need to remove duplicates prior to importing them
                for (int i = recentItems.Length; i > 0; i--)
                {
                    if (itemIds.Contains(recentItems[i-1]))
                        recentItems[i - 1] = null;
                }

                // Now add remaining items
                foreach (var item in recentItems)
                {
                    if (item != null)
                        itemIds.Add(item);
                }
            }

            if (!overrideMaxCount)
            {
                // Make sure the list are not longer than MaximumDataCount
                if (MaximumDataCount != null)
                {
                    // Trims the tail, which holds the oldest entries.
                    if (itemIds.Count() > MaximumDataCount.GetValueOrDefault())
                    {
                        itemIds.RemoveRange(MaximumDataCount.Value, itemIds.Count() - MaximumDataCount.Value);
                    }
                }
            }

            // Create a new history
            var sb = new StringBuilder();
            // No trailing delimiter, so reading back yields no empty final entry.
            for (int i = 0; i < itemIds.Count(); i++)
            {
                sb.Append(itemIds[i]);
                if (i + 1 < itemIds.Count())
                {
                    sb.Append(Delimiter);
                }
            }
            var newHistory = sb.ToString();

            // Save history
            AddToRecentHistory(newHistory);
        }
    }
}
