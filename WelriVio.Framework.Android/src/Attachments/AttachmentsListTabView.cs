/*
 * Base class for attachment list tabs. Its constructor sets the adapter to an attachment list
 * adapter for the tab's item type.
 */
using WelriVio.UI.Controls;
using WelriVio.UI.Lists;

namespace WelriVio.Framework.UI.Attachments
{
    public abstract class AttachmentsListTabView<TListData, T> : ListTab<TListData, T>
        where TListData : ListDataBase<T>
        where T : AttachmentListItem
    {
        protected AttachmentsListTabView()
        {
            Adapter = new AttachmentsListAdapter<T>();
        }
    }
}
