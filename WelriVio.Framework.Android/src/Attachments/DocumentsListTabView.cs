/*
 * Document tab whose Documents property replaces the tab's list data and its add-new command
 * together, and which records each selected item on the list data. OnDestroy sets Documents to
 * null, which also clears AddNewCommand.
 */
namespace WelriVio.Framework.UI.Attachments
{
    public sealed class DocumentsListTabView : AttachmentsListTabView<DocumentsListData, DocumentListItem>
    {
        public DocumentsListData Documents
        {
            get => ListData;
            set
            {
                ListData = value;
                AddNewCommand = ListData?.AddNew;
            }
        }

        protected override void OnItemSelected(DocumentListItem item)
        {
            base.OnItemSelected(item);
            // This assumes Documents is set, so selection must not happen after OnDestroy has
            // cleared it.
            Documents.SelectedItem = item;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            Documents = null;
        }
    }
}
