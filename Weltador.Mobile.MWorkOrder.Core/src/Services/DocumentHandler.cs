/*
 * Maps work-order document revision rows to files in public local storage, writes new document
 * data there, records the rows in the app database and asks the sync controller to push them.
 * Platform subclasses supply extracting, compressing, opening and picking native documents. The
 * shared methods here build each file path from the row's document number, sheet, revision and
 * task sequences, so those fields must be set before a path is resolved. Saving runs in a fixed
 * order: set identifying fields, resolve the path and write the stream, insert and submit the row,
 * request a sync, then publish a data-changed event on a background task.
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
using WelriVio.Database;
using WelriVio.Framework;
using WelriVio.Framework.Data;
using DataChangedEvent = WelriVio.AppData.DataChangedEvent;
using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;
using WelriVio.Utility;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Core.Services
{
    public abstract class DocumentHandler : IDocumentHandler
    {
        private readonly IAppsDataContextProvider _dbContext;
        private readonly ILocalStorage _localStorage;
        private readonly ISyncController _syncController;
        private readonly IEventAggregator _eventAggregator;
        private readonly ILogger _logger;

        /// <summary>
        /// Stored in DocLineState for rows whose file has just been written locally; used for both
        /// new documents and new revisions.
        /// </summary>
        protected static readonly string Document_InitialFileStatus = DocumentStatus.AvailableLocally.ToString();

        #region Abstract

        /// <summary>
        /// Platform-specific operations; the shared saving methods call ExtractDocumentDataAsync to
        /// obtain the bytes they write.
        /// </summary>
        public abstract Task<Stream> ExtractDocumentDataAsync(NativeDocumentData nativeDocument);
        public abstract Task<Stream> CompressImageIfRequiredAsync(byte[] data, int maxWidth, int maxBytes);
        public abstract Task<bool> OpenDocumentAsync(ILocalFileInfo file);
        public abstract Task<NativeDocumentData> SelectDocumentFromGalleryAsync(params string[] possibleExtensions);
        public abstract Task<NativeDocumentData> SelectDocumentFromCameraAsync();

        protected DocumentHandler(IAppsDataContextProvider dbContext, ILocalStorage localStorage, ISyncController syncController,
            IEventAggregator eventAggregator, ILogger logger)
        {
            _dbContext = dbContext;
            _localStorage = localStorage;
            _syncController = syncController;
            _eventAggregator = eventAggregator;
            _logger = logger;
        }

        #endregion

        #region Implemented

        /// <summary>
        /// Returns null when no local copy exists; otherwise the file is opened read-write and the
        /// stream is left open for the caller.
        /// </summary>
        public virtual async Task<Stream> GetStreamForDocumentUploadAsync(MobileDocumentRevisionRow docRevRow)
        {
            var file = await GetLocalFileForDocumentAsync(docRevRow);
            // if we don't have a local copy, return 'no stream'
            if (!await file.ExistsAsync())
                return null;
            return await file.OpenStreamAsync(LocalFileMode.OpenOrCreate, LocalFileAccess.ReadWrite);
        }

        public virtual async Task<ILocalFileInfo> GetLocalFileForDocumentAsync(MobileDocumentRevisionRow docRevRow)
        {
            // Old* values take precedence, so a revision made by PrepareNewDocumentRevisionRow is
            // named after the document it revises rather than its own client-generated number.
            string newName = docRevRow.OldDocNo ?? docRevRow.DocNo;
            string newSheetNo = docRevRow.OldDocSheet ?? docRevRow.DocSheet;
            // Example: Title "Report", DocNo "-1234567", DocSheet "-1", DocRev "A1" gives "Report
            // N1234567_N1_A1"; the sheet suffix is left out only when the number and sheet strings
            // are equal.
            string fileName = docRevRow.Title + " " + TidyNegativeId(newName);
            if (newName != newSheetNo)
            {
                fileName += "_" + TidyNegativeId(newSheetNo);
            }

            fileName += "_" + docRevRow.DocRev;

            var taskInfo = docRevRow.GetDocTaskSequenceFromKeyRef();
            long taskSeq;
            // Missing or unparseable sequences count as 0, which sends the file to the
            // other-documents folder.
            if (!long.TryParse(taskInfo.StrTaskSeq, out taskSeq)) taskSeq = 0;
            long taskStepSeq;
            if (!long.TryParse(taskInfo.StrTaskStepSeq, out taskStepSeq)) taskStepSeq = 0;

            string filePath;
            if (taskSeq == 0)
            {
                filePath = Path.Combine(FolderNames.OtherDocumentsFolderName, fileName);
            }
            else
            {
                // A negative sequence such as -42 becomes "N42", so the folder name carries no
                // minus sign.
                string outerId = taskSeq.ToString(CultureInfo.InvariantCulture).Replace('-', 'N');
                // when returned from a create function, the new work order row needs time to update the database and if this call comes too soon, it won't find its parent.
                if (taskSeq < 0 || taskStepSeq < 0)
                {
                    // A negative step under a positive task sequence leaves the folder as the task
                    // sequence alone.
                    if (taskSeq < 0)
                    {
                        if (taskStepSeq < 0)
                        {
                            // Example: task -5 and step -7 give "N5_N7".
                            outerId = taskSeq.ToString(CultureInfo.InvariantCulture).Replace('-', 'N');
                            var innerId = taskStepSeq.ToString(CultureInfo.InvariantCulture).Replace('-', 'N');
                            outerId += "_" + innerId;
                        }
                        // If the work order with this task sequence has a non-empty originating
                        // system id, that id replaces the folder name, including any step suffix.
                        var found = await Task.Run(() =>
                            _dbContext.CreateDataContext()
                                .MobileWorkOrders.Where(x => x.TaskSeq == taskSeq)
                                .Select(x => x.OriginatingSystemId)
                                .FirstOrDefault());
                        if (!string.IsNullOrEmpty(found))
                            outerId = found;
                    }
                }
                // Example: task -5, step -7 and no matching work order give the work-order folder,
                // then "N5_N7", then the documents folder, then the file name.
                filePath = Path.Combine(FolderNames.WorkOrderFolderName, outerId, FolderNames.DocumentsFolderName, fileName);
            }

            // append the file extension of the document's EDM application
            await Task.Run(() =>
            {
                // The first EDM application matching the row's FileType supplies the extension;
                // with no match the path has no extension.
                var edmApp = _dbContext.CreateDataContext().EdmApplications.FirstOrDefault(x => x.FileType == docRevRow.FileType);
                if (edmApp != null)
                    filePath += "." + edmApp.FileExtention;
            });

            return await _localStorage.PublicStorage.GetFileInfoAsync(filePath);
        }

        /// <summary>
        /// Adds "N" only when the string starts with '-' and holds nothing but digits and minus
        /// signs: "-123" becomes "N123", while "-A1" and "12-3" are returned unchanged. TrimStart
        /// removes every leading minus, so "--5" becomes "N5"; null or empty input is returned as
        /// is.
        /// </summary>
        private static string TidyNegativeId(string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                if (id.ToCharArray().All(x => char.IsDigit(x) || x == '-') && id[0] == '-')
                {
                    return "N" + id.TrimStart('-');
                }
            }
            return id;
        }

        /// <summary>
        /// Takes seven digits starting at index 5 of the Unix time in milliseconds and negates
        /// them: 1234567890123 gives "-6789012". Two calls in the same millisecond return the same
        /// number.
        /// </summary>
        public static string CreateClientDocNo()
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var docNo = Convert.ToInt64((DateTime.UtcNow - epoch).TotalMilliseconds).ToString();
            return "-" + docNo.Substring(5, 7);
        }

        /// <summary>
        /// Throws when FileName is empty. The row's identifying fields are overwritten before the
        /// path is resolved, because the file name is built from them.
        /// </summary>
        public virtual async Task SaveAndUploadAsync(MobileDocumentRevisionRow docRevRow, NativeDocumentData nativeDocument)
        {
            if (string.IsNullOrEmpty(docRevRow.FileName))
                throw new ArgumentException("docRevRow.FileName must have a value");

            var taskInfo = docRevRow.GetDocTaskSequenceFromKeyRef();
            long taskSeq;
            // The task-step check comes second, so a negative step sequence overrides the "JtTask"
            // set for a negative task sequence.
            if (long.TryParse(taskInfo.StrTaskSeq, out taskSeq) && taskSeq < 0)
            {
                docRevRow.LuName = "JtTask";
            }
            long taskStepSeq;
            if (long.TryParse(taskInfo.StrTaskStepSeq, out taskStepSeq) && taskStepSeq < 0)
            {
                docRevRow.LuName = "JtTaskStep";
            }

            // WELTADOR expects new documents to have specific initial field values
            docRevRow.DocNo = CreateClientDocNo();
            // Sheet "-1" differs from any generated DocNo, so the file name always gets the "_N1"
            // sheet suffix unless Old* fields are set.
            docRevRow.DocSheet = "-1";
            docRevRow.DocRev = "A1";
            docRevRow.NewDocRevAdded = "FALSE";

            // get document data
            var stream = await ExtractDocumentDataAsync(nativeDocument);
            // save file to local storage
            await (await GetLocalFileForDocumentAsync(docRevRow)).WriteStreamAsync(stream);

            // These flags are set only after the file has been written, just before the row is
            // inserted.
            docRevRow.OldDocRevRec = "FALSE";
            docRevRow.DocLineState = Document_InitialFileStatus;

            // insert into db and pump queue
            await Task.Run(() =>
            {
                // Insert, submit and sync request run on one background task; the data-changed
                // event is published only after it completes.
                var ctx = _dbContext.CreateDataContext();
                ctx.MobileDocumentRevisions.InsertOnSubmit(docRevRow);
                ctx.SubmitChanges(true);
                _syncController.RequestSync();
            });

            FireDataChangeEvent(docRevRow);
        }

        /// <summary>
        /// Clones the row as a new revision, writes the data to the clone's path, inserts the
        /// clone, then marks the original as superseded and requests a sync; the clone is returned.
        /// </summary>
        public virtual async Task<MobileDocumentRevisionRow> SaveAndUploadRevisionAsync(MobileDocumentRevisionRow docRevRow, string newDocRev, NativeDocumentData nativeDocument)
        {
            if (string.IsNullOrEmpty(docRevRow.FileName))
                throw new ArgumentException("docRevRow.FileName must have a value");

            // create new clone doc
            var newDocRevRow = await PrepareNewDocumentRevisionRow(docRevRow, newDocRev);

            // get document data
            var stream = await ExtractDocumentDataAsync(nativeDocument);
            // save file to local storage
            await (await GetLocalFileForDocumentAsync(newDocRevRow)).WriteStreamAsync(stream);

            // One context is used for both submits so the later attach and flag change are tracked
            // alongside the inserted clone.
            var ctx = _dbContext.CreateDataContext();
            ctx.MobileDocumentRevisions.InsertOnSubmit(newDocRevRow);
            await Task.Run(() => ctx.SubmitChanges(true));

            // The original row is attached only after the clone has been submitted; its
            // OldDocRevRec change is saved by the second submit.
            ctx.MobileDocumentRevisions.Attach(docRevRow);
            docRevRow.OldDocRevRec = "TRUE";
            await Task.Run(() =>
            {
                ctx.SubmitChanges(false);
                _syncController.RequestSync();
            });

            FireDataChangeEvent(docRevRow, newDocRevRow);
            return newDocRevRow;
        }

        /// <summary>
        /// Cloning and field setup run on a background task because CloneRow goes through a new
        /// data context.
        /// </summary>
        private Task<MobileDocumentRevisionRow> PrepareNewDocumentRevisionRow(MobileDocumentRevisionRow docRevision, string newDocRev)
        {
            return Task.Run(() =>
            {
                // duplicate db row
                var newDocRevRow = _dbContext.CreateDataContext().CloneRow(docRevision, true);

                // WELTADOR expects new documents to have specific initial field values
                newDocRevRow.DocNo = CreateClientDocNo();
                newDocRevRow.DocSheet = "-1";
                var taskInfo = newDocRevRow.GetDocTaskSequenceFromKeyRef();
                long taskStepSeq;
                // Unlike SaveAndUploadAsync, only a negative step sequence changes LuName here; a
                // negative task sequence leaves the cloned value.
                if (long.TryParse(taskInfo.StrTaskStepSeq, out taskStepSeq) && taskStepSeq < 0 && newDocRevRow.LuName != "JtTaskStep")
                {
                    newDocRevRow.LuName = "JtTaskStep";
                }

                // point back to the original document revision
                if (String.IsNullOrEmpty(docRevision.OldDocNo))
                {
                    newDocRevRow.OldDocNo = docRevision.DocNo;
                    newDocRevRow.OldDocSheet = docRevision.DocSheet;
                    newDocRevRow.OldDocRev = docRevision.DocRev;
                }
                else
                {
                    newDocRevRow.OldDocNo = docRevision.OldDocNo;
                    newDocRevRow.OldDocSheet = docRevision.OldDocSheet;
                    newDocRevRow.OldDocRev = docRevision.OldDocRev;
                }
                newDocRevRow.NewDocRevAdded = "TRUE";
                newDocRevRow.OldDocRevRec = "FALSE";
                newDocRevRow.DocRev = newDocRev;
                // LocationName is cleared on the clone instead of being copied from the source.
                newDocRevRow.LocationName = null;
                newDocRevRow.DocLineState = Document_InitialFileStatus;

                return newDocRevRow;
            });
        }

        /// <summary>
        /// Marks the row as not available locally and saves it; no sync is requested here, but
        /// listeners still get a data-changed event.
        /// </summary>
        public async Task RequestDownloadAsync(MobileDocumentRevisionRow docRevRow)
        {
            var ctx = _dbContext.CreateDataContext();
            ctx.MobileDocumentRevisions.Attach(docRevRow);
            docRevRow.DocLineState = DocumentStatus.NotAvailableLocally.ToString();
            await Task.Run(() =>
            {
                ctx.SubmitChanges(false);
            });

            FireDataChangeEvent(docRevRow);
        }

        /// <summary>
        /// Does nothing without an event aggregator or rows. The meta model is read on the calling
        /// thread, then publishing runs on a task that is not awaited. Failures are logged when a
        /// logger exists, otherwise dropped.
        /// </summary>
        private void FireDataChangeEvent(params RowBase[] rows)
        {
            if (_eventAggregator != null && rows.Length > 0)
            {
                IMetaModel metaModel = _dbContext.GetMetaModel();
                Task.Run(() =>
                {
                    try
                    {
                        DataChangedEventArgs ea = DataChangedEventArgs.FromRows(metaModel, rows, "User");
                        _eventAggregator.GetEvent<DataChangedEvent>().Publish(ea);
                    }
                    catch (Exception ex)
                    {
                        if (_logger != null)
                            _logger.HandleException(ExceptionType.Technical, ex);
                    }
                });
            }
        }

        #endregion

        #region Virtual Methods

        /// <summary>
        /// Defaults to false; platform subclasses with camera support override it.
        /// </summary>
        public virtual bool CanSelectDocumentFromCamera()
        {
            return false;
        }

        #endregion
    }
}
