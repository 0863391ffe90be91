/*
 * Links an existing document to a record by calling DocumentHandler.ConnectDocumentAttachment with
 * the document keys, a logical-unit name and a key reference. The reference object that the
 * handler produces is added to the procedure's DataChangeSet, and the call returns null.
 */
using WelriVio.AppData.Attachments.Documents;
using WelriVio.AppData.Model;
using WelriVio.Metadata.Cpi;
using System.Text;

namespace WelriVio.AppData.Execution.Procedures.Functions.Attachment
{
    internal sealed class AttachmentConnectDocument : AttachmentFunction
    {
        public const string FunctionName = "ConnectDocument";

        public AttachmentConnectDocument()
            : base(FunctionName, 3)
        {
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            // The `as` cast gives null when the first argument is not an FndDocumentKeys, and that
            // null is passed on to the handler unchecked.
            FndDocumentKeys documentKeys = parameters[0].GetValue() as FndDocumentKeys;
            string luName = parameters[1].GetString();
            string keyRef = parameters[2].GetString();
            return ConnectDocument(context, documentKeys, luName, keyRef);
        }

        /// <summary>
        /// Static, so other code can run the same connect logic without going through the function
        /// parameters.
        /// </summary>
        internal static object ConnectDocument(ProcedureContext context, FndDocumentKeys documentKeys, string luName, string keyRef)
        {
            DocReferenceObject referenceObject;
            DocumentHandler.ConnectDocumentAttachment(context.DbDataContext, documentKeys, luName, keyRef, out referenceObject);
            // The reference row is added to the DataChangeSet only after the handler call returns,
            // so a throwing handler adds nothing.
            context.DataChangeSet.AddRow(context.Metadata.MetaModel, referenceObject);
			return null;
		}
	}
}
