/*
 * Moves document revision files between the device and the server in the background. Two triggers
 * call Sync: a five-minute timer, and any data change that touches MobileDocumentRevisionRow. When
 * comms exist, Sync waits ten seconds on a worker task and then runs SyncAsync under a one-slot
 * semaphore, so passes never overlap. Each pass, if the network is up, uploads pending rows before
 * downloading pending ones, one document at a time. Each document moves through DocLineState
 * values via UpdateStatus, and request query strings are built from the row after client keys are
 * translated to server keys through the ClientKeysMap table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Weltador.Cloud.Client;
using Weltador.Cloud.Client.Entities;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Events.Events;
using WelriVio.Framework.Data;
using DataChangedEvent = WelriVio.AppData.DataChangedEvent;
using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;
using WelriVio.Services;
using IDocumentSyncService = WelriVio.Services.Attachments.Documents.IDocumentSyncService;
using WelriVio.Services.Comm.TouchApps;
using WelriVio.Utility;
using JetBrains.Annotations;
using Unity;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Core.Services
{
	public sealed partial class DocumentSyncService : TimerService, IDocumentSyncService
	{
		// This is the resource name set by the server!
		private const string ResourceName = "mWorkOrder.MobileDocumentHandling";

		/// <summary>
		/// Status names are stored as strings, in the same form UpdateStatus writes into
		/// DocLineState via ToString.
		/// </summary>
		private static readonly string[] PendingUploadStatuses =
		{
			DocumentStatus.UPLOAD_PENDING.ToString(),
			DocumentStatus.POSTING.ToString()
		};

		private static readonly string[] PendingDownloadStatuses =
		{
			DocumentStatus.DOWNLOAD_PENDING.ToString(),
			DocumentStatus.GETTING.ToString()
		};

		private readonly IDocumentHandler _documentHandler;
		private readonly IEventAggregator _eventAggregator;

		/// <summary>
		/// This is null when no comms are resolved. In that case Sync returns before any pass
		/// starts, and the transfer code relies on that by using it without a check.
		/// </summary>
		[CanBeNull]
		private readonly TouchAppsCommsBase _comms;

		[NotNull]
		private readonly IAppsDataContextProvider _db;

		[NotNull]
		private readonly ILogger _logger;

		/// <summary>
		/// A one-slot gate: every pass waits here, so overlapping timer and data-change triggers
		/// run SyncAsync one after another, never together.
		/// </summary>
		private readonly SemaphoreSlim _lock = new SemaphoreSlim(1);

		public DocumentSyncService(IAppsDataContextProvider db, IEventAggregator eventAggregator, IDocumentHandler documentHandler,
			ILogger logger, [OptionalDependency] TouchAppsCommsBase comms)
			: base(logger)
		{
			_logger = logger;
			_eventAggregator = eventAggregator;
			_db = db;
			_comms = comms;
			_documentHandler = documentHandler;
			_eventAggregator.GetEvent<DataChangedEvent>().Subscribe(OnDataChanged);
			TimerInterval = TimeSpan.FromMinutes(5);
		}

		protected override void OnTick()
		{
			Sync();
		}

		private void OnDataChanged(DataChangedEventArgs args)
		{
			if (args.ChangeSet.HasChanges<MobileDocumentRevisionRow>())
			{
				Sync();
			}
		}

		private void Sync()
		{
			// There is no point in running this service if there is no comms! :)
			if (_comms == null)
			{
				return;
			}
			// This is fire-and-forget: the caller returns at once, and SyncAsync catches and logs
			// its own exceptions.
			Task.Run(async () =>
			{
				// When running in Blackberry enterprise server environment, the database is locked during 
				// initial startup and then a barrage of LU_DATA_CHANGED messages arrive. Until this is fixed
				// in mServer, run document synchronisation after a suitable time.
				await Task.Delay(TimeSpan.FromSeconds(10));

				await _lock.WaitAsync();
				try
				{
					await SyncAsync();
				}
				finally
				{
					_lock.Release();
				}
			});
		}

		private async Task SyncAsync()
		{
			// Any exception from querying or syncing ends only this pass; the next timer tick or
			// data change tries again.
			try
			{
				if (!PlatformServices.IsNetworkAvailable())
				{
					return;
				}

				var ctx = _db.CreateDataContext();
				var docsToUpload = GetDocumentsToUpload(ctx);
				if (docsToUpload.Length > 0)
				{
					await UploadDocuments(docsToUpload);
				}

				var docsToDownload = GetDocumentsToDownload(ctx);
				if (docsToDownload.Length > 0)
				{
					await DownloadDocuments(docsToDownload);
				}
			}
			catch (Exception exception)
			{
				_logger.HandleException(ExceptionType.Technical, exception);
			}
		}

		/// <summary>
		/// Each row has its own try block, so a failure marks only that row UPLOAD_ERROR and the
		/// loop moves on. The status goes to POSTING, then to POST_COMPLETED or UPLOAD_ERROR.
		/// </summary>
		private async Task UploadDocuments([NotNull] IEnumerable<MobileDocumentRevisionRow> docRevRows)
		{
			foreach (var docRev in docRevRows)
			{
				try
				{
					// Rows upload by default. A row that names both an old DocNo and an old
					// DocSheet is sent as a Revision, which gets no operation parameter in the
					// query string.
					var operation = OperationType.Upload;
					// Revision - New document and document is already existing in server
					if (!string.IsNullOrEmpty(docRev.OldDocNo) && !string.IsNullOrEmpty(docRev.OldDocSheet))
					{
						operation = OperationType.Revision;
					}

					var file = await _documentHandler.GetLocalFileForDocumentAsync(docRev);
					var uri = CreateDocumentManagementUriString(operation, docRev);

					// Mark as POSTING in DB
					UpdateStatus(docRev, DocumentStatus.POSTING);

					// Stream from Mobile DB or Filesystem
					using (var contentStream = await _documentHandler.GetStreamForDocumentUploadAsync(docRev))
					{
						// With no content stream nothing is sent and the row is marked
						// UPLOAD_ERROR.
						if (contentStream != null)
						{
							// The size is logged in KB with two decimals; for example, a 2560-byte
							// stream shows as 2.50.
							_logger.Information("[DocumentSyncService] Uploading file: {0} [{1} KB]", Path.GetFileName(file.FullFilePath),
								(contentStream.Length / 1024d).ToString("0.00"));

							await _comms.UploadDocumentFile(ResourceName, uri, contentStream);
						}
						else
						{
							throw new InvalidOperationException("No content stream available for document upload.");
						}
					}

					// Mark for succesful response
					UpdateStatus(docRev, DocumentStatus.POST_COMPLETED);

					_logger.Information("[DocumentSyncService] File upload completed for {0}", Path.GetFileName(file.FullFilePath));
				}
				catch (Exception exception)
				{
					// Mark for error response
					UpdateStatus(docRev, DocumentStatus.UPLOAD_ERROR);
					_logger.HandleException(ExceptionType.Technical, exception);
				}
			}
		}

		/// <summary>
		/// Rows are fetched one after another, and each failure marks only its own row
		/// DOWNLOAD_ERROR.
		/// </summary>
		private async Task DownloadDocuments(MobileDocumentRevisionRow[] docRevRows)
		{
			if (docRevRows.Length == 0)
			{
				return;
			}

			_logger.Information("[DocumentSyncService] Downloading {0} documents", docRevRows.Count().ToString());

			// Downloading sequentially (tested to be faster than parallel)
			foreach (var docRev in docRevRows)
			{
				try
				{
					// Mark for GET in progress
					UpdateStatus(docRev, DocumentStatus.GETTING);

					var file = await _documentHandler.GetLocalFileForDocumentAsync(docRev);

					// A file already on the device is not fetched again, but the row is still
					// marked GET_COMPLETED.
					if (!await file.ExistsAsync())
					{
						var uri = CreateDocumentManagementUriString(OperationType.Download, docRev);
						_logger.Information("[DocumentSyncService] Downloading document: {0}", file.FullFilePath);
						using (var response = await _comms.GetFileAsResponseStream(ResourceName, uri))
						{
							await file.WriteStreamAsync(response.Stream);
						}
					}

					// Mark for GET completed
					UpdateStatus(docRev, DocumentStatus.GET_COMPLETED);
				}
				catch (Exception exception)
				{
					// Mark for GET error
					UpdateStatus(docRev, DocumentStatus.DOWNLOAD_ERROR);
					_logger.HandleException(ExceptionType.Technical, exception);
				}
			}
		}

		/// <summary>
		/// Attaches the caller's row to a new context, sets DocLineState to the enum name and saves
		/// it. It then publishes the new status with the row id so listeners can follow progress.
		/// It runs before and after each transfer, so each document is saved at least twice.
		/// </summary>
		private void UpdateStatus(MobileDocumentRevisionRow docRev, DocumentStatus status)
		{
			var ctx = _db.CreateDataContext();
			ctx.MobileDocumentRevisions.Attach(docRev);
			docRev.DocLineState = status.ToString();
			ctx.SubmitChanges(false);

			_eventAggregator.GetEvent<DocumentManagementOperationEvent>()
				.Publish(new DocManOperationEventArgs(status, docRev.RowId));
		}

		/// <summary>
		/// Builds the query string for the document endpoint. ServerKeys values replace the row's
		/// own keys, but each parameter is included only when the matching field on the row is
		/// non-empty. For example, DocNo "-7" with an empty DocumentType and a null FileNo makes
		/// docNoHack true. The string then gains doc_type=ORIGINAL and file_no=1, and takes
		/// key_ref, doc_no and doc_sheet from the ClientKeysMap lookup.
		/// </summary>
		private string CreateDocumentManagementUriString(OperationType operation, MobileDocumentRevisionRow docRevision)
		{
			// START - CLIENT / SERVER KEYS TRANSLATOR
			var serverKeys = new ServerKeys();
			// Taken from GetDocTaskSequenceFromKeyRef, falling back to "0" when it yields none.
			var docTaskSeqRaw = docRevision.GetDocTaskSequenceFromKeyRef()?.StrTaskSeq ?? "0";
			// Document no is 2 significant pieces of information
			// If negative it is a hack version for document text ids
			var tempDocNo = docRevision.OldDocNo ?? docRevision.DocNo;
			// Old values win, so a Revision addresses the document already on the server.
			var tempDocSheet = docRevision.OldDocSheet ?? docRevision.DocSheet;
			var docNoHack = tempDocNo.StartsWith("-", StringComparison.Ordinal);
			if (docNoHack)
			{
				// Get by DocNo and OldDocSheetcase
				serverKeys = GetDocumentRevisionServerKeysHack(docTaskSeqRaw, tempDocNo, tempDocSheet);
			}
			else
			{
				serverKeys.KeyRef = docRevision.KeyRef;
				serverKeys.DocNo = tempDocNo;
				serverKeys.DocSheet = tempDocSheet;
			}
			// END - CLIENT / SERVER KEYS TRANSLATOR
			// START - SEPARATE HACK
			var successWorkOrderHack = docTaskSeqRaw.StartsWith("-", StringComparison.Ordinal);
			if (successWorkOrderHack)
			{
				// Get by active_separate id
				var activeSeparateClientKey = GetActiveSeparateServerKeyHack(docTaskSeqRaw);
				serverKeys.KeyRef = "WO_NO=" + activeSeparateClientKey;
				serverKeys.Lu = "WorkOrder";
			}
			// END - SEPARATE HACK
			var request = new StringBuilder();
			request.Append("?");
			request.Append("__device_id=");
			request.Append(_comms.DeviceId.ToString());

			if (!string.IsNullOrEmpty(docRevision.LuName))
			{
				request.Append("&lu_name=");
				if (successWorkOrderHack)
				{
					request.Append(serverKeys.Lu);
				}
				else
				{
					request.Append(docRevision.LuName);
				}
			}

			if (!string.IsNullOrEmpty(docRevision.KeyRef))
			{
				request.Append("&key_ref=");
				// EscapeQueryValue passes null through and StringBuilder appends nothing for it,
				// so an unmatched lookup leaves key_ref= without a value.
				request.Append(EscapeQueryValue(serverKeys.KeyRef));
			}

			if (!string.IsNullOrEmpty(docRevision.DocClass))
			{
				request.Append("&doc_class=");
				request.Append(EscapeQueryValue(docRevision.DocClass));
			}

			if (!string.IsNullOrEmpty(docRevision.DocNo))
			{
				request.Append("&doc_no=");
				request.Append(EscapeQueryValue(serverKeys.DocNo));
			}

			if (!string.IsNullOrEmpty(docRevision.DocSheet))
			{
				request.Append("&doc_sheet=");
				request.Append(EscapeQueryValue(serverKeys.DocSheet));
			}

			if (!string.IsNullOrEmpty(docRevision.DocRev))
			{
				request.Append("&doc_rev=");
				request.Append(docRevision.DocRev);
			}

			if (!string.IsNullOrEmpty(docRevision.FileName))
			{
				request.Append("&file_name=");
				request.Append(EscapeQueryValue(docRevision.FileName));
				// A name without an extension gets one from the first EdmApplications row with the
				// same FileType. For example, FileName "report" and a row with FileExtention "pdf"
				// give file_name=report.pdf. With no matching row, the name stays bare.
				if (!docRevision.FileName.Contains("."))
				{
					// Fall-back
					var appEdm = (from applicationEdm in _db.CreateDataContext().EdmApplications
						where applicationEdm.FileType == docRevision.FileType
						select applicationEdm).FirstOrDefault();
					if (appEdm != null)
					{
						request.Append(".");
						request.Append(appEdm.FileExtention);
					}
				}
			}

			if (!string.IsNullOrEmpty(docRevision.DocumentType) || docNoHack)
			{
				request.Append("&doc_type=");
				if (docNoHack && string.IsNullOrEmpty(docRevision.DocumentType))
				{
					request.Append("ORIGINAL");
				}
				else
				{
					request.Append(docRevision.DocumentType);
				}
			}

			if (docRevision.FileNo != null || docNoHack)
			{
				request.Append("&file_no=");
				if (docNoHack && docRevision.FileNo == null)
				{
					request.Append("1");
				}
				else
				{
					request.Append(docRevision.FileNo);
				}
			}

			if (operation == OperationType.Download)
			{
				request.Append("&operation=download");
			}
			else if (operation == OperationType.Upload)
			{
				request.Append("&operation=upload");
			}

			return request.ToString();
		}

		/// <summary>
		/// Percent-encodes with Uri.EscapeDataString; for example, "A&amp;B 1" becomes "A%26B%201".
		/// </summary>
		private static string EscapeQueryValue(string value)
		{
			return value == null ? null : Uri.EscapeDataString(value);
		}

		/// <summary>
		/// Scans the ClientKeysMap rows of mobile_document_revision, splitting keys on
		/// keySeparator. The first matching row's ServerKeys, split the same way, fill Lu, KeyRef,
		/// DocClass, DocNo and DocSheet in order; with no match, all five stay null. Fewer than
		/// five parts makes the indexing throw, and the caller's catch turns that into an error
		/// status.
		/// </summary>
		[NotNull]
		private ServerKeys GetDocumentRevisionServerKeysHack([NotNull] string woNo, [NotNull] string clientDocNo, [NotNull] string clientDocSheet)
		{
			var ctx = _db.CreateDataContext();
			var query = from clientKeys in ctx.ClientKeysMap
				where clientKeys.TableName == "mobile_document_revision"
				select clientKeys;

			var fullList = query.ToList();

			var keySeparator = (char)0x1F;
			string serverKeysFound = null;
			foreach (var clientKeysMap in fullList)
			{
				// Client keys are split like the server keys, so the row must hold this task's
				// TASK_SEQ as its key reference's first part and exactly this DocNo and DocSheet.
				var clientKeysSplit = clientKeysMap.ClientKeys.Split(keySeparator);
				if (clientKeysSplit[1].StartsWith("TASK_SEQ=" + woNo + "^", StringComparison.Ordinal) &&
				    clientKeysSplit[3] == clientDocNo &&
				    clientKeysSplit[4] == clientDocSheet)
				{
					serverKeysFound = clientKeysMap.ServerKeys;
					break;
				}
			}

			var serverKeysSplit = serverKeysFound?.Split(keySeparator);

			return new ServerKeys
			{
				Lu = serverKeysSplit?.ElementAt(0),
				KeyRef = serverKeysSplit?.ElementAt(1),
				DocClass = serverKeysSplit?.ElementAt(2),
				DocNo = serverKeysSplit?.ElementAt(3),
				DocSheet = serverKeysSplit?.ElementAt(4)
			};
		}

		/// <summary>
		/// Returns the server keys of the first active_separates mapping whose client keys contain
		/// the given sequence as a substring, or null when none does.
		/// </summary>
		[CanBeNull]
		private string GetActiveSeparateServerKeyHack([NotNull] string clientWoNo)
		{
			var ctx = _db.CreateDataContext();
			var query = from clientKeys in ctx.ClientKeysMap
				where clientKeys.TableName == "active_separates"
				select clientKeys;

			var fullList = query.ToList();

			foreach (var clientKeysMap in fullList)
			{
				if (clientKeysMap.ClientKeys.Contains(clientWoNo))
				{
					return clientKeysMap.ServerKeys;
				}
			}

			return null;
		}

		/// <summary>
		/// Unsubscribing stops data-change events from starting passes after the semaphore is
		/// disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				_eventAggregator.GetEvent<DataChangedEvent>().Unsubscribe(OnDataChanged);
				_lock.Dispose();
			}
		}

		/// <summary>
		/// Server-side keys that replace the row's client keys when the query string is built.
		/// DocClass is filled by the lookup, but doc_class is taken from the row.
		/// </summary>
		internal class ServerKeys
		{
			internal string Lu { get; set; }
			internal string KeyRef { get; set; }
			internal string DocClass { get; set; }
			internal string DocNo { get; set; }
			internal string DocSheet { get; set; }
		}

		private enum OperationType
		{
			Upload,
			Download,
			Revision
		}
	}
}
