using System;
using System.Collections.Generic;

namespace WelriVio.Utility
{
    /// <summary>
    /// A queue that raises an event when an item is enqueued.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class WatchableQueue<T>
    {
        private readonly Queue<T> _queue = new Queue<T>();

        public event EventHandler Changed;

        protected virtual void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Enqueue(T item)
        {
            _queue.Enqueue(item);
            // Changed is raised only on Enqueue. Dequeue raises nothing, and handlers run on the
            // thread that enqueues.
            OnChanged();
        }

        public int Count => _queue.Count;

        public virtual T Dequeue()
        {
            // This throws InvalidOperationException when the queue is empty, so check Count first.
            return _queue.Dequeue();
        }
    }
}
