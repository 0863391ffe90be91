/*
 * Downloads a record's document and media attachments from the server and turns them into local
 * DocRevisionInfo and MediaInfo objects. DownloadAttachments checks that the connection is
 * available, posts an AttachmentResource naming the entity and key, and converts the reply. The
 * reply carries documents and media as JSON strings; each array is deserialized and then converted
 * item by item. Server keys on every produced object are mapped to client keys. Failures come back
 * inside the OnlineResponse rather than being thrown, and a single bad item is logged and dropped
 * without failing the rest.
 */
using Weltador.Cloud.Client.Exceptions;
using WelriVio.AppData.Attachments;
using WelriVio.AppData.Attachments.Documents;
using WelriVio.AppData.Attachments.Media;
using WelriVio.AppData.Database;
using WelriVio.AppData.KeyMapping;
using WelriVio.AppData.Model;
using WelriVio.AppData.Online;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Metadata;
using WelriVio.Utility;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using AttachmentInfo = WelriVio.AppData.Attachments.OnlineAttachmentHandlerBase.AttachmentInfo;
using System.Threading;
using Weltador.Cloud.Client.Utils;

namespace WelriVio.Services.Comm.TouchApps
{
    public sealed class OnlineAttachmentHandler : OnlineAttachmentHandlerBase
    {
        private readonly ILogger _logger;

        private readonly IPerfLogger _perfLogger;

        private readonly IClientKeysMapper _clientKeysMapper;

        /// <summary>
        /// Taken from the connection once in the constructor, so every download uses that same
        /// comms object.
        /// </summary>
        private readonly TouchAppsComms _comms;

        private readonly IMetadata _metadata;

        public OnlineAttachmentHandler(IDatabaseController db,
                                    ILogger logger,
                                    IPerfLogger perfLogger,
                                    IEventAggregator eventAggregator,
                                    IWeltadorConnection connection,
                                    IClientKeysMapper clientKeysMapper,
                                    IMetadata metadata)
               : base(db, logger, perfLogger, eventAggregator, metadata)
        {
            _clientKeysMapper = clientKeysMapper;
            _comms = connection.TouchAppsComms;
            _logger = logger;
            _perfLogger = perfLogger;
            _metadata = metadata;
        }

        protected async override Task<OnlineResponse<AttachmentInfo>> DownloadAttachments(string entityName,
                        string clientKeyRef,
                        string serverKeyRef,
                        bool includeDocuments,
                        bool includeMedia,
                        CancellationToken cancellationToken)
        {
            // When offline, no request is made and no performance tracking starts.
            if (!_comms.IsAvailable())
                return OnlineResponse<AttachmentInfo>.Offline;

            // The tracking scope covers both the network call and the conversion of the reply.
            using (_perfLogger.Track("OnlineDataHandler", "DownloadAttachments"))
            {
                try
                {
                    var request = new AttachmentResource();
                    request.AppName = _comms.ClientInfo.AppName;
                    request.DeviceId = _comms.DeviceId;
                    request.LuName = entityName;
                    // Note: When referring to existing records keyref is used.
                    //       Clientkeyref is used to refer to records to be inserted.
                    request.KeyRef = serverKeyRef ?? clientKeyRef;
                    request.IncludeMedia = includeMedia;
                    request.IncludeDocuments = includeDocuments;

                    var response = (AttachmentResource)await _comms.PostCustomResourceAsync<AttachmentResource>(request, cancellationToken: cancellationToken);
                    // Conversion runs inside the try, so a malformed documents or media array
                    // becomes an error response rather than an exception.
                    return new OnlineResponse<AttachmentInfo>(ConvertReponseToAttachmentInfo(includeDocuments, includeMedia, response));
                }
                catch (CloudException ex) when (ex.InnerException is OperationCanceledException)
                {
                    // A cancellation wrapped in a CloudException is unwrapped, so the response
                    // carries the OperationCanceledException itself and callers can tell a cancel
                    // from a server error.
                    return new OnlineResponse<AttachmentInfo>(ex.InnerException);
                }
                catch (Exception e)
                {
                    return new OnlineResponse<AttachmentInfo>(e);
                }
            }
        }

        private AttachmentInfo ConvertReponseToAttachmentInfo(bool includeDocuments, bool includeMedia, AttachmentResource response)
        {
            // Neither array is ever null. A false include flag, a null response or a missing field
            // gives an empty array; for example, with includeMedia false, Media is empty even if
            // the server sent media.
            return new AttachmentInfo()
            {
                Documents = !includeDocuments || response?.Documents == null ? new DocRevisionInfo[0] : ConvertDocuments(response.Documents),
                Media = !includeMedia || response?.Media == null ? new MediaInfo[0] : ConvertMedia(response.Media)
            };
        }

        private DocRevisionInfo[] ConvertDocuments(string downloadedDocsSerialized)
        {
            AttachmentResource.DocumentData[] documents;

            // The documents field is itself JSON text, read as UTF-8 and deserialized with the
            // data contract serializer.
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(downloadedDocsSerialized)))
            {
                DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(AttachmentResource.DocumentData[]));
                documents = (AttachmentResource.DocumentData[])deserializer.ReadObject(stream);
            }

            List<DocRevisionInfo> attachedDocs = new List<DocRevisionInfo>();
            
            foreach (var doc in documents)
            {
                // Each document is converted on its own, so one that throws is logged and left out
                // while the others are kept.
                try
                {
                    attachedDocs.Add(ConvertDocument(doc));
                }
                catch (Exception e)
                {
                    _logger.HandleException(ExceptionType.Unknown, e);
                }
            }
            return attachedDocs.ToArray();
        }

        private DocRevisionInfo ConvertDocument(AttachmentResource.DocumentData data)
        {
            DocRevisionInfo attachedDoc = new DocRevisionInfo();

            // Admin is checked before View, and anything else gives Edit. For example, admin
            // "TRUE" gives Admin whatever the view flag is; admin "FALSE" with view "TRUE" gives
            // View. The comparison is exact, so "true" does not match.
            attachedDoc.DocumentRevision = new DocReferenceObject
            {
                DocClass = data.DocClass,
                DocNo = data.DocNo,
                DocSheet = data.DocSheet,
                DocRev = data.DocRev,
                KeyRef = data.KeyRef,
                LuName = data.LuName,
                Title = data.DocTitle,
                DocumentAccess = data.UserAdminAccess == "TRUE" ? DocumentAccess.Admin : data.UserViewAccess == "TRUE" ? DocumentAccess.View : DocumentAccess.Edit,
                DocIssueObjstate = data.DocIssueObjstate
            };
            // The revision's keys are mapped before any file object exists; the file, if built, is
            // mapped separately below.
            _clientKeysMapper.MapServerToClientKeys(attachedDoc.DocumentRevision);
            // A file is attached only when the server sent a document type; otherwise EdmFile
            // stays unset.
            if (!string.IsNullOrEmpty(data.DocType))
            {
                attachedDoc.EdmFile = new EdmFile()
                {
                    DocClass = data.DocClass,
                    DocNo = data.DocNo,
                    DocSheet = data.DocSheet,
                    DocRev = data.DocRev,
                    DocType = data.DocType,
                    FileName = data.FileName ?? "Document." + data.FileExt,
                    FileNo = data.FileNo,
                    FileType = data.FileType
                };
                _clientKeysMapper.MapServerToClientKeys(attachedDoc.EdmFile);
            }
            return attachedDoc;
        }

        private MediaInfo[] ConvertMedia(string downloadedMediaSerialized)
        {
            List<MediaInfo> attachedMedia = new List<MediaInfo>();

            // Media items are deserialized with the shared helper, not the data contract
            // serializer used for documents.
            foreach (var media in ContentSerializationHelper.DeserializeJsonBinary<AttachmentResource.MediaData[]>(Encoding.UTF8.GetBytes(downloadedMediaSerialized)))
            {
                // As with documents, a media item that fails to convert is logged and skipped.
                try
                {
                    attachedMedia.Add(ConvertMediaItem(media));
                }
                catch (Exception e)
                {
                    _logger.HandleException(ExceptionType.Unknown, e);
                }
            }

            return attachedMedia.ToArray();
        }

        private MediaInfo ConvertMediaItem(AttachmentResource.MediaData data)
        {
            MediaLibrary library = new MediaLibrary
            {
                LuName = data.LuName,
                KeyRef = data.KeyRef,
                LibraryId = data.LibraryId,
                MainLibrary = data.MainLibrary ?? default(bool)
            };
            MediaLibraryItem item = new MediaLibraryItem()
            {
                ItemId = data.ItemId,
                LibraryId = data.LibraryId,
                LibraryItemId = ObjectConverter.ToLong(data.LibraryItemId),
                Name = data.Name,
                Description = data.Description,
                Latitude = data.Latitude,
                Longitude = data.Longitude,
                MediaFile = data.MediaFile,
                PrivateMediaItem = data.PrivateMediaItem == "TRUE",
                MediaItemType = (MediaType)Enum.Parse(typeof(MediaType), data.MediaItemType, true),
            };
            // The library and the item are mapped separately, each through its own
            // MapServerToClientKeys call.
            _clientKeysMapper.MapServerToClientKeys(library);
            _clientKeysMapper.MapServerToClientKeys(item);
            return new MediaInfo()
            {
                Library = library,
                MediaItem = item
            };
        }
    }
}
