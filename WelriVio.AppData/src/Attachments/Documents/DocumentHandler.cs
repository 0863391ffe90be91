/*
 * Reads the documents connected to a record from the device database and joins each reference to
 * its first file row and its document class in memory. It also maps file rows to files in a folder
 * of private storage that belongs to one database. LocalFileName is the only link between a file
 * row and a stored file: the lookup uses it, and so does the decision about which files cleanup
 * keeps. The static creation methods work on a data context the caller passes in, and they submit
 * their rows before returning.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.AppData.Model;
using WelriVio.Utility;

namespace WelriVio.AppData.Attachments.Documents
{
    /// <summary>
    /// The documents connected to records, read from the device's database (the document
    /// references, revisions and files the sync brings), and their files in the account's
    /// documents folder. Creates documents and connects them to records on the device; the rows
    /// are sent to the server with the next sync.
    /// </summary>
    public class DocumentHandler : DataAccessor<FwDataContext>, IDocumentHandler
    {
        /// <summary>
        /// A record's entity has documents only when an ObjectConnectionConfigs row pairs that
        /// entity with this provider name.
        /// </summary>
        private const string ProviderName = "DocReferenceObject";

        private readonly ILocalStorage _localStorage;
        private readonly string _folderPath;

        public DocumentHandler(IDataContextProvider db, ILogger logger, IPerfLogger perfLogger, ILocalStorage localStorage, int databaseId)
            : base(db, logger, perfLogger)
        {
            _localStorage = localStorage;
            // The folder is fixed per database, so handlers for different databases never see each
            // other's files.
            _folderPath = AttachmentFolders.GetDocumentsFolderPath(databaseId);
        }

        public Task<bool> IsEnabledFor(string entityName) =>
            WithDataContextAsync(ctx => ctx.ObjectConnectionConfigs.Any(x => x.Entity == entityName && x.ProviderName == ProviderName));

        /// <summary>
        /// At least one document class must exist because CreateAndConnectDoc takes its class from
        /// that table; &amp;&amp; skips the class query when the entity is not enabled.
        /// </summary>
        public async Task<bool> CanCreateNew(string entityName, string keyRef) =>
            await IsEnabledFor(entityName) && await WithDataContextAsync(ctx => ctx.MobileDocClasses.Any());

        public Task<int> GetDocumentCountAsync(string entityName, string keyRef) =>
            WithDataContextAsync(ctx => ctx.DocReferenceObjects.Count(x => x.LuName == entityName && x.KeyRef == keyRef));

        public Task<IReadOnlyList<DocRevisionInfo>> GetDocumentInfosAsync(string entityName, string keyRef)
        {
            return WithDataContextAsync<IReadOnlyList<DocRevisionInfo>>(ctx =>
            {
                var references = ctx.DocReferenceObjects.Where(x => x.LuName == entityName && x.KeyRef == keyRef).ToArray();
                // All file and class rows are loaded once and matched in memory, instead of one
                // query per reference.
                var files = ctx.EdmFiles.ToArray();
                var classes = ctx.MobileDocClasses.ToArray();
                // When a revision has several files, it gets the one with the lowest FileNo;
                // EdmFile or DocumentClass stays null when no row matches.
                return references.Select(x => new DocRevisionInfo
                {
                    DocumentRevision = x,
                    EdmFile = files.Where(f => f.DocClass == x.DocClass && f.DocNo == x.DocNo && f.DocSheet == x.DocSheet && f.DocRev == x.DocRev)
                        .OrderBy(f => f.FileNo).FirstOrDefault(),
                    DocumentClass = classes.FirstOrDefault(c => c.DocClass == x.DocClass)
                }).ToArray();
            });
        }

        public async Task<ILocalFileInfo> GetLocalFileForDocumentAsync(EdmFile edmFile)
        {
            var folder = await _localStorage.PrivateStorage.GetFolderInfoAsync(_folderPath);
            // The name comes from LocalFileName, so a file stored under any other name is not
            // found here.
            return await folder.GetFileInfoAsync(LocalFileName(edmFile));
        }

        /// <summary>
        /// Deletes the files whose document file row is gone from the database.
        /// </summary>
        public async Task CleanupOldDocuments()
        {
            // The names are taken from the file rows before the folder is listed; any stored file
            // whose name is not an exact match is deleted, so a change to LocalFileName also
            // removes every file saved under the old rule.
            var names = await WithDataContextAsync(ctx => ctx.EdmFiles.ToArray().Select(LocalFileName).ToArray());
            var folder = await _localStorage.PrivateStorage.GetFolderInfoAsync(_folderPath);
            foreach (var file in await folder.GetFilesAsync())
            {
                if (!names.Contains(Path.GetFileName(file.FilePath)))
                    await file.DeleteAsync();
            }
        }

        /// <summary>
        /// One file a document file row, named by its key, e.g. "WO-DOC_1001_1_A1_ORIGINAL_1_pump.pdf".
        /// </summary>
        private static string LocalFileName(EdmFile edmFile)
        {
            var name = string.Join("_", edmFile.DocClass, edmFile.DocNo, edmFile.DocSheet, edmFile.DocRev, edmFile.DocType, edmFile.FileNo, edmFile.FileName);
            // Any character the platform forbids in file names becomes '_'; for example, a
            // FileName of "a/b.pdf" ends as "..._a_b.pdf".
            return string.Concat(name.Select(x => Path.GetInvalidFileNameChars().Contains(x) ? '_' : x));
        }

        /// <summary>
        /// A new preliminary document of the first document class, numbered with a client key,
        /// connected to the record.
        /// </summary>
        public static void CreateAndConnectDoc(FwDataContext ctx, string luName, string keyRef, string title, out DocIssue issue, out DocReferenceObject referenceObject)
        {
            // Next saves the decremented counter on its own before the issue is queued, so the
            // first document gets "-1", the next "-2"; the invariant culture keeps the number free
            // of culture-specific signs.
            var docNo = ClientIds.Next(ctx, DocIssue.DbTableName, "doc_no").ToString(System.Globalization.CultureInfo.InvariantCulture);
            // DocClass is null when no class rows exist, the case in which CanCreateNew returns
            // false.
            issue = new DocIssue
            {
                DocClass = ctx.MobileDocClasses.Select(x => x.DocClass).FirstOrDefault(),
                DocNo = docNo,
                DocSheet = "1",
                DocRev = "1",
                Title = title
            };
            ctx.GetTable<DocIssue>().InsertOnSubmit(issue);

            // The reference repeats all four key parts of the issue, so it points at sheet 1,
            // revision 1 of the new document.
            referenceObject = NewReference(issue.DocClass, issue.DocNo, issue.DocSheet, issue.DocRev, luName, keyRef);
            referenceObject.Title = title;
            referenceObject.DocIssueObjstate = DocIssueObjstate.Preliminary;
            ctx.DocReferenceObjects.InsertOnSubmit(referenceObject);
            // The issue and the reference are submitted together in this one call.
            ctx.SubmitChanges(true);
        }

        /// <summary>
        /// Connects a document that already exists, given by its keys; unlike CreateAndConnectDoc
        /// it sets no title and no state on the reference.
        /// </summary>
        public static void ConnectDocumentAttachment(FwDataContext ctx, FndDocumentKeys documentKeys, string luName, string keyRef, out DocReferenceObject referenceObject)
        {
            referenceObject = NewReference(documentKeys.DocClass, documentKeys.DocNo, documentKeys.DocSheet, documentKeys.DocRev, luName, keyRef);
            ctx.DocReferenceObjects.InsertOnSubmit(referenceObject);
            ctx.SubmitChanges(true);
        }

        /// <summary>
        /// Every reference made here gets Edit access.
        /// </summary>
        private static DocReferenceObject NewReference(string docClass, string docNo, string docSheet, string docRev, string luName, string keyRef)
        {
            return new DocReferenceObject
            {
                DocClass = docClass,
                DocNo = docNo,
                DocSheet = docSheet,
                DocRev = docRev,
                LuName = luName,
                KeyRef = keyRef,
                DocumentAccess = Model.DocumentAccess.Edit
            };
        }
    }
}
