using System.Linq;
using WelriVio.AppData.Model;

namespace WelriVio.AppData.Attachments.Documents
{
    /// <summary>
    /// Creates documents and connects them to records on the device; the rows are sent to the
    /// server with the next sync.
    /// </summary>
    public static class DocumentHandler
    {
        /// <summary>
        /// A new preliminary document of the first document class, numbered with a client key,
        /// connected to the record.
        /// </summary>
        public static void CreateAndConnectDoc(FwDataContext ctx, string luName, string keyRef, string title, out DocIssue issue, out DocReferenceObject referenceObject)
        {
            var docNo = ClientIds.Next(ctx, DocIssue.DbTableName, "doc_no").ToString(System.Globalization.CultureInfo.InvariantCulture);
            issue = new DocIssue
            {
                DocClass = ctx.MobileDocClasses.Select(x => x.DocClass).FirstOrDefault(),
                DocNo = docNo,
                DocSheet = "1",
                DocRev = "1",
                Title = title
            };
            ctx.GetTable<DocIssue>().InsertOnSubmit(issue);

            referenceObject = NewReference(issue.DocClass, issue.DocNo, issue.DocSheet, issue.DocRev, luName, keyRef);
            referenceObject.Title = title;
            referenceObject.DocIssueObjstate = DocIssueObjstate.Preliminary;
            ctx.DocReferenceObjects.InsertOnSubmit(referenceObject);
            ctx.SubmitChanges(true);
        }

        public static void ConnectDocumentAttachment(FwDataContext ctx, FndDocumentKeys documentKeys, string luName, string keyRef, out DocReferenceObject referenceObject)
        {
            referenceObject = NewReference(documentKeys.DocClass, documentKeys.DocNo, documentKeys.DocSheet, documentKeys.DocRev, luName, keyRef);
            ctx.DocReferenceObjects.InsertOnSubmit(referenceObject);
            ctx.SubmitChanges(true);
        }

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
