/*
 * Shows a list screen in a RecyclerView. The items, title selector, section selector and search
 * text are kept in fields and copied onto whichever RecyclerListAdapter is set, so these values
 * can be set before or after the adapter. The recycler view and the adapter can also be set in
 * either order, and the second of the two assignments connects them. The adapter's ItemClick is
 * subscribed in AttachList and removed in DetachList, and each click is passed on through
 * RaiseItemSelected.
 */
using System;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// A list screen shown in a RecyclerView through a RecyclerListAdapter.
    /// </summary>
    public class RecyclerListImplementation<T> : ListImplementationBase<T> where T : class
    {
        private RecyclerView _recyclerView;
        private RecyclerListAdapter<T> _adapter;
        private Func<T, string> _itemTitleSelector;
        private Func<T, object> _sectionSelector;
        private string _searchText;

        public RecyclerView RecyclerView
        {
            get => _recyclerView;
            set
            {
                _recyclerView = value;
                // The adapter is attached here only if it was set earlier; otherwise the
                // RecyclerAdapter setter attaches it.
                if (_recyclerView != null && _adapter != null)
                    _recyclerView.SetAdapter(_adapter);
            }
        }

        public RecyclerListAdapter<T> RecyclerAdapter
        {
            get => _adapter;
            set
            {
                _adapter = value;
                if (_adapter != null)
                {
                    // The stored state is pushed onto the new adapter so it matches everything
                    // that was set before it existed. The search text goes last; the adapter's
                    // setter skips refiltering when the text is unchanged.
                    _adapter.Items = Items;
                    _adapter.ItemTitleSelector = _itemTitleSelector;
                    _adapter.SectionSelector = _sectionSelector;
                    _adapter.SearchText = _searchText;
                }
                // Setting a null adapter also clears the adapter on the recycler view.
                _recyclerView?.SetAdapter(_adapter);
            }
        }

        public override Func<T, string> ItemTitleSelector
        {
            get => _itemTitleSelector;
            set
            {
                _itemTitleSelector = value;
                // Each setter stores the value even when there is no adapter yet, so the
                // RecyclerAdapter setter can apply it later.
                if (_adapter != null)
                    _adapter.ItemTitleSelector = value;
            }
        }

        public override Func<T, object> SectionSelector
        {
            get => _sectionSelector;
            set
            {
                _sectionSelector = value;
                if (_adapter != null)
                    _adapter.SectionSelector = value;
            }
        }

        public override string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                if (_adapter != null)
                    _adapter.SearchText = value;
            }
        }

        protected override View ListHostView => _recyclerView;

        protected override void OnItemsChanged()
        {
            if (_adapter != null)
                _adapter.Items = Items;
        }

        protected override void AttachList()
        {
            // Paired with DetachList, which removes the same handler.
            if (_adapter != null)
                _adapter.ItemClick += Adapter_ItemClick;
        }

        protected override void DetachList()
        {
            if (_adapter != null)
                _adapter.ItemClick -= Adapter_ItemClick;
        }

        private void Adapter_ItemClick(object sender, T item) => RaiseItemSelected(item);

        public override void ScrollToItem(T item, bool animated)
        {
            // The position is -1 when there is no adapter or the item is not among the adapter's
            // filtered rows; in that case no scroll happens.
            var position = _adapter?.IndexOf(item) ?? -1;
            if (position < 0 || _recyclerView == null)
                return;
            if (animated)
                _recyclerView.SmoothScrollToPosition(position);
            else
                _recyclerView.ScrollToPosition(position);
        }
    }
}
