/*
 * Resolves where a work-order picture lives in public local storage and opens it for upload. The
 * path is built from the task sequence and the picture sequence, with minus signs replaced by "N".
 * Pictures with a negative task sequence are filed under the task's mobile id when the task row
 * has one. Subclasses can override that id mapping and the pre-upload step, which does nothing
 * here.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Data;
using WelriVio.Framework;
using WelriVio.Framework.Data;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Core.Services
{
    public class PictureHandler : IPictureHandler
    {
        private IAppsDataContextProvider _dbContext;
        private readonly ILocalStorage _localStorage;

        protected static readonly string Picture_InitialFileStatus = DocumentStatus.AvailableLocally.ToString();

        public PictureHandler(IAppsDataContextProvider dbContext, ILocalStorage localStorage)
        {
            _dbContext = dbContext;
            _localStorage = localStorage;
        }

        /// <summary>
        /// Returns null when no local copy exists; otherwise the stream is opened read-write and
        /// left open for the caller.
        /// </summary>
        public virtual async Task<Stream> GetStreamForPictureUploadAsync(MobileWorkOrderPictureRow pictureRow)
        {
            var file = await GetLocalFileForPictureAsync(pictureRow);
            // if we don't have a local copy, return 'no stream'
            if (!await file.ExistsAsync())
                return null;
            return await file.OpenStreamAsync(LocalFileMode.OpenOrCreate, LocalFileAccess.ReadWrite);
        }

        public virtual async Task<ILocalFileInfo> GetLocalFileForPictureAsync(MobileWorkOrderPictureRow pictureRow)
        {
            string filePath;
            var newSeqNo = pictureRow.SeqNo.ToString(CultureInfo.InvariantCulture).Replace('-', 'N');
            // A null or zero TaskSeq puts the picture in the other-pictures folder, named by
            // sequence: SeqNo -3 gives "N3".
            if ((pictureRow.TaskSeq == null) || (pictureRow.TaskSeq == 0))
            {
                filePath = Path.Combine(FolderNames.OtherPicturesFolderName, newSeqNo);
            }
            else
            {
                string sTtaskSeq = null;
                if (pictureRow.TaskSeq != null) sTtaskSeq = pictureRow.TaskSeq.Value.ToString(CultureInfo.InvariantCulture).Replace('-', 'N');
                // A null TaskSeq makes this comparison false. For a negative one, a non-empty
                // MobileTaskId on the matching task goes through GetTaskSeqForOriginatingSystemId,
                // which by default returns that id unchanged.
                if (pictureRow.TaskSeq < 0)
                {
                    // look up the mobile id of the task
                    var found = await Task.Run(() =>
                        _dbContext.CreateDataContext()
                            .JtTasks.Where(x => x.TaskSeq == pictureRow.TaskSeq)
                            .FirstOrDefault());

                    var originatingSystemId = found?.MobileTaskId;
                    if (!string.IsNullOrEmpty(originatingSystemId))
                        sTtaskSeq = GetTaskSeqForOriginatingSystemId(originatingSystemId, sTtaskSeq);
                }
                // Example: TaskSeq -12, SeqNo 4 and no matching task give the work-order folder,
                // then "N12", then the pictures folder, then "4".
                filePath = Path.Combine(FolderNames.WorkOrderFolderName, sTtaskSeq, FolderNames.PicturesFolderName, newSeqNo);
            }

            // take the file extension from the picture's file path
            var extension = Path.GetExtension(pictureRow.FilePath);
            // The extension keeps its case, so "img.PNG" gives ".PNG"; a FilePath with no
            // extension falls back to ".jpg".
            if (string.IsNullOrEmpty(extension))
            {
                // default to .jpg images.
                extension = ".jpg";
            }
            filePath += extension;
            return await _localStorage.PublicStorage.GetFileInfoAsync(filePath);
        }

        public virtual string GetTaskSeqForOriginatingSystemId(string originatingSystemId, string currentTaskSeq)
        {
            return originatingSystemId;
        }

        /// <summary>
        /// Returns a completed task without changing the row or reading the document.
        /// </summary>
        public virtual Task PrepareForUploadAsync(MobileWorkOrderPictureRow pictureRow, NativeDocumentData nativeDocument)
        {
            return Task.FromResult(true);
        }
    }
}
