/*
 * Builds one CheckedTextView per row with the item's text. When an accessory drawable resource was
 * given, that drawable sits at the row's end, tinted when a tint color was also given.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using WelriVio.UI.Controls;

namespace WelriVio.UI.Dialogs
{
    /// <summary>
    /// Rows of an item selector: the item's text, the chosen one checked, with an optional icon
    /// beside it.
    /// </summary>
    internal class SelectorListAdapter : ListAdapter<object>
    {
        private readonly int? _accessoryViewResource;
        private readonly Color? _accessoryViewTintColor;

        public SelectorListAdapter(int? accessoryViewResource, Color? accessoryViewTintColor)
        {
            _accessoryViewResource = accessoryViewResource;
            _accessoryViewTintColor = accessoryViewTintColor;
        }

        public override View GetItemView(object item, View convertView, ViewGroup parent, int itemPosition)
        {
            // Reuses the recycled row when it is a CheckedTextView, otherwise creates one with the
            // selector item style.
            var textView = convertView as CheckedTextView ?? new CheckedTextView(parent.Context, null, Resource.Attribute.lookupNonSummaryItemStyle);
            // A null item gives a row with no text.
            textView.Text = item?.ToString();
            if (_accessoryViewResource.HasValue)
            {
                var icon = ContextCompat.GetDrawable(parent.Context, _accessoryViewResource.Value);
                if (_accessoryViewTintColor.HasValue)
                    icon.SetTint(_accessoryViewTintColor.Value.ToArgb());
                // Puts the icon in the end slot at its intrinsic size, leaving the other slots
                // empty.
                textView.SetCompoundDrawablesWithIntrinsicBounds(null, null, icon, null);
            }
            return textView;
        }
    }
}
