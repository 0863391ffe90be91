/*
 * Links an existing media item to a record through MediaHandler.ConnectMedia. A library row is
 * added to the DataChangeSet only when the handler reports that it created a new one, and the
 * library-item row is added every time. The call returns null.
 */
using WelriVio.AppData.Attachments.Media;
using WelriVio.AppData.Model;
using WelriVio.Metadata.Cpi;
using System.Text;

namespace WelriVio.AppData.Execution.Procedures.Functions.Attachment
{
    internal sealed class AttachmentConnectMedia : AttachmentFunction
    {
        public const string FunctionName = "ConnectMedia";

        public AttachmentConnectMedia()
            : base(FunctionName, 3)
        {
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            FndMediaKeys mediaKeys = parameters[0].GetValue() as FndMediaKeys;
            string luName = parameters[1].GetString();
            string keyRef = parameters[2].GetString();
            return ConnectMedia(context, mediaKeys, luName, keyRef);
        }

		/// <summary>
		/// The three out values come back together; libraryCreated decides whether mediaLibrary is
		/// also recorded.
		/// </summary>
		internal static object ConnectMedia(ProcedureContext context, FndMediaKeys mediaKeys, string luName, string keyRef)
        {
			MediaLibrary mediaLibrary;
			MediaLibraryItem mediaLibraryItem;
			bool libraryCreated;
			MediaHandler.ConnectMedia(context.DbDataContext, mediaKeys, luName, keyRef, out mediaLibrary, out mediaLibraryItem, out libraryCreated);
			// An existing library is not added again, so only the new link item is recorded for
			// records that already have a library.
			if (libraryCreated)
				context.DataChangeSet.AddRow(context.Metadata.MetaModel, mediaLibrary);
			context.DataChangeSet.AddRow(context.Metadata.MetaModel, mediaLibraryItem);
			return null;
		}
	}
}
