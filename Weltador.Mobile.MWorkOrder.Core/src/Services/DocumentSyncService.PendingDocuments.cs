using System.Linq;
using Weltador.Mobile.MWorkOrder.Data;

namespace Weltador.Mobile.MWorkOrder.Core.Services
{
	public sealed partial class DocumentSyncService
	{
		/// <summary>
		/// Asks for a document sync now rather than at the next timer tick.
		/// </summary>
		public void RequestSync()
		{
			Sync();
		}

		private static MobileDocumentRevisionRow[] GetDocumentsToUpload(AppsDataContext ctx)
		{
			return ctx.MobileDocumentRevisions.ToArray().Where(x => PendingUploadStatuses.Contains(x.DocLineState)).ToArray();
		}

		private static MobileDocumentRevisionRow[] GetDocumentsToDownload(AppsDataContext ctx)
		{
			return ctx.MobileDocumentRevisions.ToArray().Where(x => PendingDownloadStatuses.Contains(x.DocLineState)).ToArray();
		}
	}
}
