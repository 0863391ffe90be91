using WelriVio.AppData.Model;

namespace WelriVio.AppData.Attachments.Documents
{
    /// <summary>
    /// A document revision connected to a record, with its file when there is one.
    /// </summary>
    public class DocRevisionInfo
    {
        public DocReferenceObject DocumentRevision { get; set; }
        public EdmFile EdmFile { get; set; }
        public MobileDocClass DocumentClass { get; set; }
    }
}
