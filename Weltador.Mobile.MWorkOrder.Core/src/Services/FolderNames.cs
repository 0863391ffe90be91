/*
 * Holds the relative folder names used with public storage; the two combined names are built at
 * run time with Path.Combine, so they join Other with Pictures or Documents using the running
 * platform's path separator.
 */
using System.IO;

namespace Weltador.Mobile.MWorkOrder.Core.Services
{
    public static class FolderNames
    {
        public const string WorkOrderFolderName = "WO";
        public const string PicturesFolderName = "Pictures";
        public const string DocumentsFolderName = "Documents";
        public const string OtherFolderName = "Other";
        /// <summary>
        /// Static readonly rather than const because Path.Combine is a method call, which a const
        /// initializer cannot contain.
        /// </summary>
        public static readonly string OtherPicturesFolderName = Path.Combine(OtherFolderName, PicturesFolderName);
        public static readonly string OtherDocumentsFolderName = Path.Combine(OtherFolderName, DocumentsFolderName);
    }
}
