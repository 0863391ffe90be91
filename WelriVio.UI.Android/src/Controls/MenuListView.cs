/*
 * Shows menu items as rows built in code: an optional icon, the text, and an optional grey sub
 * text. The Items setter makes sure the list raises change notifications, so adding or clearing
 * items refreshes the rows. The private adapter reads the same collection, and a tap finds the
 * item by its row position and runs its OnSelected with a null platform item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Helpers;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// A list of menu items (text, sub text, icon); tapping a row runs the item's OnSelected.
    /// Items may be changed in place or replaced as a whole.
    /// </summary>
    public class MenuListView : ListView
    {
        private readonly MenuItemsAdapter _adapter;
        private IList<MenuItem> _items;

        public MenuListView(Context context) : base(context)
        {
            _adapter = new MenuItemsAdapter(context);
            Adapter = _adapter;
            Items = new ObservableCollection<MenuItem>();
            ItemClick += (sender, args) =>
            {
                // Positions outside the adapter's range are ignored.
                if (args.Position < 0 || args.Position >= _adapter.Count)
                    return;
                var item = _adapter[args.Position];
                item.OnSelected?.Invoke(item, null);
            };
        }

        public IList<MenuItem> Items
        {
            get => _items;
            set
            {
                // Unsubscribing from the previous collection stops it from refreshing this view
                // after it is replaced.
                if (_items is INotifyCollectionChanged oldItems)
                    oldItems.CollectionChanged -= OnItemsChanged;
                // A null value becomes an empty observable collection, so Items is never null.
                _items = value ?? new ObservableCollection<MenuItem>();
                // A plain list is wrapped so that later Add/Clear calls still refresh the rows.
                if (!(_items is INotifyCollectionChanged))
                    _items = new ObservableCollection<MenuItem>(_items);
                ((INotifyCollectionChanged)_items).CollectionChanged += OnItemsChanged;
                // The adapter shares this collection instance, and the row count and rows are read
                // from it live. The wrapper holds a copy of a plain list that was passed in, so
                // later changes to that original list are not seen.
                _adapter.Items = _items;
                _adapter.NotifyDataSetChanged();
            }
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => _adapter.NotifyDataSetChanged();

        private class MenuItemsAdapter : BaseAdapter<MenuItem>
        {
            private readonly Context _context;

            public MenuItemsAdapter(Context context)
            {
                _context = context;
            }

            public IList<MenuItem> Items { get; set; } = new List<MenuItem>();

            public override MenuItem this[int position] => Items[position];

            public override int Count => Items.Count;

            /// <summary>
            /// The row id is the MenuItem's Id.
            /// </summary>
            public override long GetItemId(int position) => Items[position].Id;

            /// <summary>
            /// A new row view is built on each call.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                var item = Items[position];
                var row = new LinearLayout(_context) { Orientation = Android.Widget.Orientation.Horizontal };
                row.SetPaddingDp(16, 12, 16, 12);

                if (item.Icon != null)
                {
                    var icon = new ImageView(_context);
                    icon.SetImageDrawable(item.Icon);
                    // The icon is drawn 24dp square, with a 16dp gap before the text.
                    row.AddView(icon, new LinearLayout.LayoutParams((int)24.ConvertDpToPixel(_context), (int)24.ConvertDpToPixel(_context)) { RightMargin = (int)16.ConvertDpToPixel(_context) });
                }

                var texts = new LinearLayout(_context) { Orientation = Android.Widget.Orientation.Vertical };
                var text = new TextView(_context) { Text = item.Text };
                text.SetTextSize(Android.Util.ComplexUnitType.Sp, 16);
                texts.AddView(text);
                if (!string.IsNullOrEmpty(item.SubText))
                {
                    var subText = new TextView(_context) { Text = item.SubText };
                    subText.SetTextColor(Color.Gray);
                    texts.AddView(subText);
                }
                // With a width of 0 and a weight of 1, the text column takes the width the icon
                // leaves.
                row.AddView(texts, new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1));
                return row;
            }
        }
    }
}
