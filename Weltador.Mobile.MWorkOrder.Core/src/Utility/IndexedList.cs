/*
 * A cursor over a fixed array copied from the given sequence, with a zero-based Index that moves
 * one step at a time and stays within the array's bounds. The item accessors return default(T)
 * instead of throwing when the list is empty or the neighbour would fall outside it.
 */
namespace Weltador.Mobile.MWorkOrder.Core.Utility
{
    using System.Collections.Generic;
    using System.Linq;

    public class IndexedList<T>
    {
        public IndexedList(IEnumerable<T> items)
        {
            // Null input yields an empty array, so Items is never null.
            this.Items = items != null
                ? items.ToArray()
                : new T[] { };
        }

        public T[] Items { get; private set; }

        public bool IsEmpty => !Items.HasAny();

        public int Index { get; private set; }

        public bool IsFirst => this.Index == 0;

        /// <summary>
        /// An empty list counts as last, which keeps NextItem and StepForwards from reading past
        /// the end. Example: three items at Index 2 give IsLast true and NextItem default.
        /// </summary>
        public bool IsLast => (this.IsEmpty || this.Index == this.Items.Count() - 1);

        public T CurrentItem => this.IsEmpty
            ? default(T)
            : this.Items[this.Index];

        public T FirstItem => this.IsEmpty
            ? default(T)
            : this.Items.First();

        public T LastItem => this.IsEmpty
            ? default(T)
            : this.Items.Last();

        public T NextItem => this.IsLast
            ? default(T)
            : this.Items[this.Index + 1];

        public T PreviousItem => this.IsFirst
            ? default(T)
            : this.Items[this.Index - 1];

        public void MoveFirst()
        {
            this.Index = 0;
        }

        public void MoveLast()
        {
            if (!this.IsEmpty)
            {
                this.Index = this.Items.Count() - 1;
            }
        }

        public void StepForwards()
        {
            if (!this.IsEmpty && !this.IsLast)
            {
                this.Index++;
            }
        }

        public void StepBackwards()
        {
            if (!this.IsEmpty && !this.IsFirst)
            {
                this.Index--;
            }
        }
    }
}
