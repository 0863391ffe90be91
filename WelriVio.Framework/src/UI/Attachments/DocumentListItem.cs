/*
 * Holds one document revision connected to a record, together with its file row and document
 * class, for display in an attachments list. It takes its description from the reference title, or
 * from the file name when there is no title, and its starting status from the file row, falling
 * back to NotDownloaded when no file row exists.
 */
using WelriVio.AppData.Attachments.Documents;
using WelriVio.AppData.Model;
using WelriVio.Data.Sync;

namespace WelriVio.Framework.UI.Attachments
{
    /// <summary>
    /// A document revision connected to the record, with its file.
    /// </summary>
    public sealed class DocumentListItem : AttachmentListItem
    {
        public IDocumentHandler DocumentHandler { get; }
        public DocReferenceObject DocumentReference { get; }
        public EdmFile EdmFile { get; }
        public MobileDocClass DocumentClass { get; }

        public override string Description => DocumentReference?.Title ?? EdmFile?.FileName;

        public DocumentListItem(IDocumentHandler documentHandler, DocReferenceObject documentReference, EdmFile edmFile, MobileDocClass documentClass)
        {
            DocumentHandler = documentHandler;
            DocumentReference = documentReference;
            EdmFile = edmFile;
            DocumentClass = documentClass;
            Status = edmFile?.AttachmentStatus ?? AttachmentStatus.NotDownloaded;
        }
    }
}
