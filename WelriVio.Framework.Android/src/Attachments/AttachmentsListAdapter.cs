/*
 * Supplies the rows for attachment lists. GetItemView reuses a convertView that is already an
 * AttachmentListItemView, or creates one under the base Weltador theme, then fills it from the
 * item. No item is ever reported as checked.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Controls;

namespace WelriVio.Framework.UI.Attachments
{
    public class AttachmentsListAdapter<T> : ListAdapter<T>
        where T : AttachmentListItem
    {
        public override View GetItemView(T item, View convertView, ViewGroup parent, int itemPosition)
        {
            var view = convertView as AttachmentListItemView;
            if (view == null)
            {
                view = new AttachmentListItemView(new ContextThemeWrapper(parent.Context, Resource.Style.Theme_Weltador_Base));
            }
            view.Update(item);
            return view;
        }

        protected override bool IsChecked(T item)
        {
            return false;
        }
    }
}
