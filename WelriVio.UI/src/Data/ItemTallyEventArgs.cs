using System;

namespace WelriVio.UI.Data
{
    /// <summary>
    /// The item counts a filter summary shows: Count items shown out of Total. Handlers may
    /// correct either, or clear Total when it is not known.
    /// </summary>
    public class ItemTallyEventArgs : EventArgs
    {
        public ItemTallyEventArgs(int? count, int? total)
        {
            Count = count;
            Total = total;
        }

        public int? Count { get; set; }

        public int? Total { get; set; }
    }
}
