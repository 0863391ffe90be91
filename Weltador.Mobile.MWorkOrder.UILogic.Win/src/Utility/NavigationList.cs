/*
 * A list with a cursor index that starts at 0; moving past the end stops at the last item, moving
 * before the start wraps to the last item.
 */
namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Utility
{
    using System.Collections.Generic;
    using System.Linq;

    public class NavigationList<NavigationOption> : List<NavigationOption>
    {
        private int _current = 0;

        public NavigationOption Current => this[_current];

        /// <summary>
        /// With 3 items, index 2 goes to 3, then is clamped back to 2.
        /// </summary>
        public void MoveNext()
        {
            _current++;

            if (_current >= this.Count)
            {
                _current = this.Count - 1;
            }
        }

        /// <summary>
        /// With 3 items, index 0 goes to -1, then wraps to 2.
        /// </summary>
        public void MovePrevious()
        {
            _current--;

            if (_current < 0)
            {
                _current = this.Count - 1;
            }
        }

        /// <summary>
        /// On an empty list this yields the default value, while Current and Last index directly
        /// and throw.
        /// </summary>
        public NavigationOption First => this.FirstOrDefault();

        public NavigationOption Last => this[this.Count - 1];
    }
}
