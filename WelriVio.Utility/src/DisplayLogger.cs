/*
 * Keeps a bounded first-in-first-out queue of log items for display. Log wraps the message with
 * LogItem.Create and passes it to the virtual Log(ILogItem), which a derived logger may override.
 * AddItem skips that override and goes straight to the queue. Every queue access is under one
 * lock, and Trim drops the oldest items until the count fits MaxDisplayItems.
 */
using System.Collections.Generic;
using System.Linq;

namespace WelriVio.Utility
{
    /// <summary>
    /// Keeps the latest log items in memory for display, dropping the oldest past the limit.
    /// </summary>
    public abstract class DisplayLogger : Logger, IDisplayLogger
    {
        private readonly Queue<ILogItem> _items = new Queue<ILogItem>();
        private readonly object _itemsLock = new object();

        protected DisplayLogger(int maxDisplayItems)
        {
            // A limit of zero or less becomes 1, so the latest item is always kept.
            MaxDisplayItems = maxDisplayItems > 0 ? maxDisplayItems : 1;
        }

        public int MaxDisplayItems { get; private set; }

        public override void Log(string message, MessageType messageType)
        {
            var item = LogItem.Create(message, messageType);
            // A null item from LogItem.Create is dropped without logging.
            if (item != null)
            {
                Log(item);
            }
        }

        protected virtual void Log(ILogItem item)
        {
            Add(item);
        }

        /// <summary>
        /// Shows a message in the display list only, without passing it to a derived logger.
        /// </summary>
        protected void AddItem(string message, MessageType messageType)
        {
            var item = LogItem.Create(message, messageType);
            if (item != null)
            {
                Add(item);
            }
        }

        public IEnumerable<ILogItem> GetDisplayItems()
        {
            lock (_itemsLock)
            {
                // Copies under the lock, so callers can enumerate while other threads keep adding.
                return _items.ToList();
            }
        }

        public bool SetMaxItems(int maxDisplayItems)
        {
            // A limit below 1 is refused and the current limit stays.
            if (maxDisplayItems < 1)
            {
                return false;
            }

            lock (_itemsLock)
            {
                MaxDisplayItems = maxDisplayItems;
                // Lowering the limit drops items at once: 100 items under a new limit of 10 leaves
                // the newest 10.
                Trim();
            }
            return true;
        }

        private void Add(ILogItem item)
        {
            lock (_itemsLock)
            {
                _items.Enqueue(item);
                Trim();
            }
        }

        private void Trim()
        {
            while (_items.Count > MaxDisplayItems)
            {
                _items.Dequeue();
            }
        }
    }
}
