/*
 * Fills in the file icon of a document summary. It asks the document handler for the local copy of
 * the summary's revision and, if that copy exists, reads the Windows thumbnail of the stored file.
 * UpdateDocumentThumbnail is the entry point and hands the lookup to GetDocumentIconAsync.
 */
using System;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.Utility;
using Prism.Events;
using Windows.Storage;
using Windows.Storage.FileProperties;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.TaskActions
{
    public class AppDocumentsListData : DocumentsListData
    {
        /// <summary>
        /// Set once in the constructor and used only by GetDocumentIconAsync to find the local file
        /// for a revision.
        /// </summary>
        private readonly IDocumentHandler _documentHandler;
        public AppDocumentsListData(IDataHandler data,
                                 IUiController uiController,
                                 IEventAggregator eventAggregator,
                                 IAppNavigationService navigationService,
                                 IUpdateHandler updateHandler,
                                 IDocumentHandler documentHandler)
           : base(data, uiController, eventAggregator, navigationService, updateHandler)
        {
            _documentHandler = documentHandler;
        }

        /// <summary>
        /// Async void, so the icon arrives after the call returns. A failure in the file lookup
        /// is caught here and leaves the icon unset.
        /// </summary>
        public override async void UpdateDocumentThumbnail(DocumentSummary docDetail)
        {
            try
            {
                // An icon that is already set is not fetched again. A null result leaves the field
                // null, so a later call tries again.
                if (docDetail.FileThumnail == null)
                {
                    docDetail.FileThumnail = await GetDocumentIconAsync(docDetail.DocumentRevision);
                }
            }
            catch (Exception)
            {
            }
        }

        private async Task<StorageItemThumbnail> GetDocumentIconAsync(MobileDocumentRevisionRow mobileDocumentRevisionRow)
        {
            var localFile = await _documentHandler.GetLocalFileForDocumentAsync(mobileDocumentRevisionRow);
            // When no local copy exists the method returns null instead of touching the storage
            // file.
            if (await localFile.ExistsAsync())
            {
                var file = await localFile.GetStorageFileAsync();
                if (file != null)
                {
                    // SingleItem mode asks Windows for a thumbnail sized to show one item on its
                    // own.
                    return await file.GetThumbnailAsync(ThumbnailMode.SingleItem);
                }
            }
            return null;
        }
    }
}
