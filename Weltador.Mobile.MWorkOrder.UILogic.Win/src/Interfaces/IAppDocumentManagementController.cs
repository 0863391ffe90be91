/*
 * Contract for app-level document handling that adds local file access to the core controller.
 * Documents are downloaded, uploaded and looked up on the local drive through StorageFile. It is
 * IDisposable, so owners must dispose it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data;
using Windows.Storage;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IAppDocumentManagementController : IDocumentManagementController, IDisposable
    {
        /// <summary>
        /// placeInWoFolder chooses whether the file is stored in a work order folder.
        /// </summary>
        Task<KeyValuePair<string, string>> DownloadDocumentAsync(MobileDocumentRevisionRow docRevision,
            bool placeInWoFolder);

        Task<bool> IsFileOnLocalDrive(string fileName);

        Task<StorageFile> GetSavedFileFromLocalDrive(OperationType operationType, string fileName, string woNo);

        /// <summary>
        /// docRev may be omitted and then defaults to null.
        /// </summary>
        Task<KeyValuePair<string, string>> UploadDocumentAsync(MobileDocumentRevisionRow docRevision, StorageFile file,
            string docRev = null);
    }

    /// <summary>
    /// Kind of operation used when locating a saved local file.
    /// </summary>
    public enum OperationType
    {
        Upload,
        Download,
        Revision
    }
}
