/*
 * Creates a new document and links it to a record in one step through
 * DocumentHandler.CreateAndConnectDoc. Two registrations share the name "CreateAndConnectDoc": a
 * two-argument form with no title and a three-argument form that also takes a title. Both return
 * null when the name or key is null, and otherwise go through the same static method. That method
 * records the issue and reference rows and returns the new document's four keys.
 */
using WelriVio.AppData.Attachments.Documents;
using WelriVio.AppData.Model;
using WelriVio.Metadata.Cpi;
using System.Text;

namespace WelriVio.AppData.Execution.Procedures.Functions.Attachment
{
    internal sealed class AttachmentCreateAndConnectDoc : AttachmentFunction
    {
        public const string FunctionName = "CreateAndConnectDoc";

        public AttachmentCreateAndConnectDoc()
            : base(FunctionName, 2)
        {
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            string luName = parameters[0].GetString();
            string keyRef = parameters[1].GetString();
            // With no title argument in this form, null is passed as the title.
            return luName == null || keyRef == null ? null : CreateAndConnectDoc(
                context, luName, keyRef, null);
        }

        /// <summary>
        /// Rows are added in order, the issue first and then the reference object that points to
        /// it. The returned FndDocumentKeys copies DocClass, DocNo, DocSheet and DocRev from the
        /// reference object.
        /// </summary>
        internal static object CreateAndConnectDoc(ProcedureContext context, string luName, string keyRef, string title)
        {
            DocIssue issue;
            DocReferenceObject referenceObject;
            DocumentHandler.CreateAndConnectDoc(context.DbDataContext, luName, keyRef, title, out issue, out referenceObject);
			context.DataChangeSet.AddRow(context.Metadata.MetaModel, issue);
			context.DataChangeSet.AddRow(context.Metadata.MetaModel, referenceObject);
			return new FndDocumentKeys
			{
				DocClass = referenceObject.DocClass,
				DocNo = referenceObject.DocNo,
				DocSheet = referenceObject.DocSheet,
				DocRev = referenceObject.DocRev
			};
        }
    }

	/// <summary>
	/// Same function name as AttachmentCreateAndConnectDoc but registered with three arguments, so
	/// the argument count selects this variant.
	/// </summary>
	internal sealed class AttachmentCreateAndConnectDoc3 : AttachmentFunction
	{
		public AttachmentCreateAndConnectDoc3()
			: base(AttachmentCreateAndConnectDoc.FunctionName, 3)
		{
		}

		protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
		{
			string luName = parameters[0].GetString();
			string keyRef = parameters[1].GetString();
			// The title is read only after the required arguments pass, and it may be null.
			if (luName == null || keyRef == null)
			{
				return null;
			}
			string title = parameters[2].GetString();
			return AttachmentCreateAndConnectDoc.CreateAndConnectDoc(context, luName, keyRef, title);
		}
	}
}
