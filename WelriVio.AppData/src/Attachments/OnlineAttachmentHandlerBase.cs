/*
 * Fetches a record's document and media attachments from the server on demand and mirrors them
 * into the local cache tables. DownloadAttachmentsIfNeeded runs one call at a time behind a
 * semaphore and checks a per-record timestamp to skip repeats. It then asks
 * GetAttachmentsToInclude which attachment kinds to fetch and which server key to use, and calls
 * the abstract DownloadAttachments that subclasses implement. Returned rows are inserted and
 * announced through a data-change event, while an empty result deletes the record's cached rows.
 * The timestamp is set only when a pass completes, and failures other than cancellation are
 * logged, not thrown.
 */
using WelriVio.AppData.Attachments.Documents;
using WelriVio.AppData.Attachments.Media;
using WelriVio.AppData.Database;
using WelriVio.AppData.Model;
using WelriVio.Data;
using WelriVio.Data.Transitions;
using WelriVio.Database;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.Utility;
using Prism.Events;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ClientKeysMap = WelriVio.Data.Transitions.ClientKeysMap;

namespace WelriVio.AppData.Attachments
{
    public abstract class OnlineAttachmentHandlerBase : DataAccessor<FwDataContext>, IOnlineAttachmentHandler
    {
        /// <summary>
        /// Both lists are enumerated below without null checks, so a subclass should set both, even
        /// to empty lists. A null ends in the general catch, which logs it.
        /// </summary>
        protected class AttachmentInfo
        {
            public IReadOnlyList<MediaInfo> Media { get; set; }
            public IReadOnlyList<DocRevisionInfo> Documents { get; set; }
        }

        /// <summary>
        /// A record downloaded less than this long ago is not fetched again, even when
        /// skipIfAlreadyDownloaded is false. For example, a download completed at 10:00:00 UTC
        /// blocks repeats until 10:01:00 UTC.
        /// </summary>
        private static readonly TimeSpan DownloadSkipPeriod = TimeSpan.FromSeconds(60);

        /// <summary>
        /// Keyed by entity name and key reference joined with a colon. Holds the UTC time of the
        /// last completed pass for that record.
        /// </summary>
        private readonly ConcurrentDictionary<string, DateTime> _lastDownload = new ConcurrentDictionary<string, DateTime>();
        /// <summary>
        /// A count of one lets only one download run at a time for this handler instance, across
        /// all records. This also keeps the check and the later update of _lastDownload from
        /// racing.
        /// </summary>
        private readonly SemaphoreSlim _downloadLock = new SemaphoreSlim(1);

        private readonly IEventAggregator _eventAggregator;
        private readonly ILogger _logger;
        private readonly IMetadata _metadata;

        public OnlineAttachmentHandlerBase(IDatabaseController db, ILogger logger, IPerfLogger perfLogger, IEventAggregator eventAggregator, IMetadata metadata)
            : base(db, logger, perfLogger)
        {
            _logger = logger;
            _eventAggregator = eventAggregator;
            _metadata = metadata;
        }

        /// <summary>
        /// The local key reference is passed as clientKeyRef. serverKeyRef is null when no
        /// ClientKeysMap row matches the record.
        /// </summary>
        protected abstract Task<Online.OnlineResponse<AttachmentInfo>> DownloadAttachments(
            string entityName, string clientKeyRef, string serverKeyRef, bool includeDocuments, bool includeMedia, CancellationToken cancellationToken);

        /// <summary>
        /// With skipIfAlreadyDownloaded true, any record completed before by this instance is
        /// skipped. With it false, only records completed within DownloadSkipPeriod are skipped.
        /// </summary>
        public async Task DownloadAttachmentsIfNeeded(string entityName, string keyRef, bool skipIfAlreadyDownloaded, CancellationToken cancellationToken)
        {
            // The wait sits outside the try so that a cancelled wait never reaches the finally and
            // releases a slot it never took.
            await _downloadLock.WaitAsync(cancellationToken);
            try
            {
                string dictKey = entityName + ":" + keyRef;
                if (_lastDownload.TryGetValue(dictKey, out DateTime t))
                {
                    // Example: with skipIfAlreadyDownloaded false, a record last done 30 seconds
                    // ago is skipped, while one done 90 seconds ago is fetched again.
                    if (skipIfAlreadyDownloaded || t > DateTime.UtcNow.Subtract(DownloadSkipPeriod))
                    {
                        return;
                    }
                }

                bool includeDocuments = false;
                bool includeMedia = false;
                string serverKeyRef = null;

                // Out parameters cannot be assigned inside a lambda, so captured locals receive
                // the results instead.
                await WithDataContextAsync(ctx =>
                {
                    this.GetAttachmentsToInclude(entityName, keyRef, ctx,
                            out includeDocuments, out includeMedia, out serverKeyRef);
                });

                // No timestamp is recorded here, so the next call checks the configuration again.
                if (!includeDocuments && !includeMedia)
                {
                    return;
                }

                var response = await this.DownloadAttachments(entityName, keyRef, serverKeyRef, includeDocuments, includeMedia, cancellationToken);
                // Returning before the timestamp is set lets the next call retry once the server
                // is reachable.
                if (response.IsOffline)
                {
                    return;
                }
                response.CheckFailure();

                // Revisions without an EDM file are dropped from the file list but still kept as
                // document references.
                EdmFile[] edmFiles = response.Result.Documents.Select(x => x.EdmFile).Where(x => x != null).ToArray();
                DocReferenceObject[] docRefs = response.Result.Documents.Select(x => x.DocumentRevision).ToArray();
                // An empty document list from the server is treated as "none remain". The else
                // branch then deletes the cached references and their files for this record, but
                // only when documents were requested.
                if (edmFiles.Length > 0 || docRefs.Length > 0)
                {
                    List<RemoteRow> changed = new List<RemoteRow>();
                    await WithDataContextAsync(ctx =>
                    {
                        // Rows are written only when documents were requested. Otherwise changed
                        // stays empty and the event fires with no rows.
                        if (includeDocuments)
                        {
                            IMetaTable table = ctx.Model.GetTable(typeof(EdmFile));
                            // The rows returned by each insert are collected and announced after
                            // the context work finishes.
                            changed.AddRange(ctx.InsertOrIgnoreCacheTable(table, edmFiles));

                            IMetaTable drTable = ctx.Model.GetTable(typeof(DocReferenceObject));
                            changed.AddRange(ctx.InsertOrIgnoreCacheTable(drTable, docRefs));
                        }
                    }, nameof(DownloadAttachmentsIfNeeded));

                    FireDataChangeEvent(this._eventAggregator, changed);
                }
                else if (includeDocuments)
                {
                    await WithDataContextAsync(ctx =>
                    {
                        // Cached references are matched by the local key reference and entity
                        // name, not by the server key.
                        var drs = ctx.DocReferenceObjects.Where(x => x.KeyRef == keyRef && x.LuName == entityName).ToArray();
                        if (drs.Length > 0)
                        {
                            foreach (DocReferenceObject docRef in drs)
                            {
                                ctx.DocReferenceObjects.DeleteOnSubmit(docRef);

                                // EDM files belong to a reference through the four-part identity
                                // of class, number, revision and sheet.
                                foreach (var edm in ctx.EdmFiles.Where(x =>
                                    x.DocClass == docRef.DocClass && x.DocNo == docRef.DocNo &&
                                    x.DocRev == docRef.DocRev && x.DocSheet == docRef.DocSheet).ToArray())
                                {
                                    ctx.EdmFiles.DeleteOnSubmit(edm);
                                }
                            }
                            // One submit applies all queued deletions, and it is skipped when the
                            // record has no cached references.
                            ctx.SubmitChanges(false);
                        }
                    }, nameof(DownloadAttachmentsIfNeeded));
                }

                // Unlike EDM files, media items and libraries are not filtered for nulls.
                MediaLibraryItem[] mediaItems = response.Result.Media.Select(x => x.MediaItem).ToArray();
                MediaLibrary[] libaries = response.Result.Media.Select(x => x.Library).ToArray();
                // This mirrors the document branch. An empty media list deletes the record's
                // cached libraries and their items, but only when media was requested.
                if (mediaItems.Length > 0 || libaries.Length > 0)
                {
                    List<RemoteRow> changed = new List<RemoteRow>();
                    await WithDataContextAsync(ctx =>
                    {
                        if (includeMedia)
                        {
                            {
                                IMetaTable table = ctx.Model.GetTable(typeof(MediaLibraryItem));
                                changed.AddRange(ctx.InsertOrIgnoreCacheTable(table, mediaItems));
                            } {
                                IMetaTable table = ctx.Model.GetTable(typeof(MediaLibrary));
                                changed.AddRange(ctx.InsertOrIgnoreCacheTable(table, libaries));
                            }
                        }
                    }, nameof(DownloadAttachmentsIfNeeded));

                    FireDataChangeEvent(this._eventAggregator, changed);
                }
                else if (includeMedia)
                {
                    await WithDataContextAsync(ctx =>
                    {
                        var librs = ctx.MediaLibraries.Where(x => x.KeyRef == keyRef && x.LuName == entityName).ToArray();
                        if (librs.Length > 0)
                        {
                            foreach (MediaLibrary lib in librs)
                            {
                                ctx.MediaLibraries.DeleteOnSubmit(lib);

                                // Items are tied to their library only by LibraryId.
                                foreach (var file in ctx.MediaLibraryItems.Where(x => x.LibraryId == lib.LibraryId).ToArray())
                                {
                                    ctx.MediaLibraryItems.DeleteOnSubmit(file);
                                }
                            }
                            ctx.SubmitChanges(false);
                        }
                    }, nameof(DownloadAttachmentsIfNeeded));
                }

                // This line is reached only after every step above has succeeded.
                this._lastDownload[dictKey] = DateTime.UtcNow;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Any other error is logged and swallowed. The caller sees a normal completion,
                // and no timestamp is recorded.
                _logger.HandleException(ExceptionType.Unexpected, e);
            }
            finally
            {
                _downloadLock.Release();
            }
        }

        /// <summary>
        /// Outputs false, false and null when the record must not be fetched.
        /// </summary>
        private void GetAttachmentsToInclude(string entityName, string keyRef, FwDataContext ctx,
            out bool includeDocuments, out bool includeMedia, out string serverKeyRef)
        {
            EntitySyncPolicy policy = _metadata.GetEntitySyncPolicy(entityName);
            var keys = ObjPrimaryKey.FromKeyRef(ctx.Model, entityName, keyRef);

            // For entities not synced by scrolling, the record must parse to a key and exist
            // locally. Scroll-based entities skip this check.
            if (policy != EntitySyncPolicy.ScrollBased && (keys == null || ctx.GetObjKey(keys) == null))
            {
                includeDocuments = false;
                includeMedia = false;
                serverKeyRef = null;
                return;
            }

            // Only object connection configs not marked for prefetch trigger an on-demand
            // download, checked per attachment kind.
            includeDocuments = ctx.ObjectConnectionConfigs.Any(x =>
                x.Entity == entityName && x.ProviderName == "DocReferenceObject" && x.Prefetch != true);
            includeMedia = ctx.ObjectConnectionConfigs.Any(x =>
                x.Entity == entityName && x.ProviderName == "MediaLibrary" && x.Prefetch != true);

            // A transition row on any document table, for any record, turns document download off
            // for this call. The media tables below work the same way.
            if (ctx.TransitionRows.Any(x => x.TableName == "fnd$doc_reference_object" || x.TableName == "fnd$edm_file"))
            {
                includeDocuments = false;
            }
            if (ctx.TransitionRows.Any(x => x.TableName == "fnd$media_library" || x.TableName == "fnd$media_library_item"))
            {
                includeMedia = false;
            }

            // The record's client key values are looked up in ClientKeysMap. When a mapping
            // exists, its server key values are turned into a server key reference.
            string clientKeys = keys.ToKeySeparatedValues();
            ClientKeysMap clientKeysMap = ctx.ClientKeysMap.FirstOrDefault(x => x.TableName == entityName && x.ClientKeys == clientKeys);
            serverKeyRef = clientKeysMap == null ? null :
                    ObjPrimaryKey.FromKeySeparatedValues(keys.Table, clientKeysMap.ServerKeys)?.ToKeyRef();
        }
    }
}
