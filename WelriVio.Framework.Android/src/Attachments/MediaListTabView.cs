/*
 * Media tab whose Media property replaces the tab's list data and its add-new command together,
 * and which records each selected item on the list data. OnDestroy sets Media to null, which also
 * clears AddNewCommand.
 */
namespace WelriVio.Framework.UI.Attachments
{
    public sealed class MediaListTabView : AttachmentsListTabView<MediaListData, MediaListItem>
    {
        public MediaListData Media
        {
            get => ListData;
            set
            {
                ListData = value;
                AddNewCommand = ListData?.AddNew;
            }
        }

        protected override void OnItemSelected(MediaListItem item)
        {
            base.OnItemSelected(item);
            // This assumes Media is set, so selection must not happen after OnDestroy has cleared
            // it.
            Media.SelectedItem = item;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            Media = null;
        }
    }
}
