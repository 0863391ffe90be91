/*
 * A vertical row view for an attachment list: a larger description text over a grey status line,
 * filled by Update and reusable for another item by calling Update again.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Helpers;

namespace WelriVio.Framework.UI.Attachments
{
    /// <summary>
    /// A row of an attachment list (media or document): the item's description over its status.
    /// </summary>
    public class AttachmentListItemView : LinearLayout
    {
        private readonly TextView _description;
        private readonly TextView _status;

        public AttachmentListItemView(Context context) : base(context)
        {
            Orientation = Android.Widget.Orientation.Vertical;
            this.SetPaddingDp(16, 8, 16, 8);
            _description = new TextView(context);
            _description.SetTextSize(Android.Util.ComplexUnitType.Sp, 16);
            _status = new TextView(context);
            _status.SetTextColor(Color.Gray);
            AddView(_description);
            AddView(_status);
        }

        public void Update(AttachmentListItem item)
        {
            _description.Text = item?.Description;
            _status.Text = item?.StatusLabel;
            // A null item or an empty status label collapses the status line so the description
            // stands alone.
            _status.Visibility = string.IsNullOrEmpty(item?.StatusLabel) ? ViewStates.Gone : ViewStates.Visible;
        }
    }
}
