/*
 * Stores a list element's selected id in a ViewState under a key built from the element name, so
 * instances sharing a ViewState and name see the same selection. A null ViewState gets a fresh one
 * of its own.
 */
using System.Runtime.CompilerServices;

namespace WelriVio.Framework.Data
{
    /// <summary>
    /// Managed state for a ListElement.
    /// </summary>
    public sealed class ListElementState
    {
        private readonly ViewState _viewState;
        private readonly string _listElementName;

        public ListElementState(ViewState viewState, string listElementName)
        {
            _viewState = viewState ?? new ViewState();
            _listElementName = listElementName;
        }

        /// <summary>
        /// The Id to the current selection in the ListElement.
        /// </summary>
        public string Selection
        {
            get
            {
                if (!_viewState.TryGetValue(StateName("selection"), out var value))
                {
                    return null;
                }

                return value as string;
            }
            set => _viewState.Assign(StateName("selection"), value);
        }

        /// <summary>
        /// Selection passes "selection" explicitly, so the name "orders" gives
        /// "viewstate.orders.selection"; a null name gives "viewstate..selection".
        /// </summary>
        public string StateName([CallerMemberName] string propertyName = null)
        {
            return "viewstate." + _listElementName + "." + propertyName;
        }
    }
}
