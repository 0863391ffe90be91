/*
 * Supplies an attachment handler whose download step never goes online. Each download request gets
 * back a completed task carrying the offline response, and the constructor only forwards its
 * dependencies to the base class.
 */
using WelriVio.AppData.Database;
using WelriVio.AppData.Online;
using WelriVio.Metadata;
using WelriVio.Utility;
using Prism.Events;
using System.Threading;
using System.Threading.Tasks;

namespace WelriVio.AppData.Attachments
{
   /// <summary>
   /// Attachment handler that works always in offline mode.
   /// </summary>
   public sealed class AlwaysOfflineOnlineAttachmentHandler : OnlineAttachmentHandlerBase
   {
      public AlwaysOfflineOnlineAttachmentHandler(IDatabaseController db,
                                                  ILogger logger,
                                                  IPerfLogger perfLogger,
                                                  IEventAggregator eventAggregator,
                                                  IMetadata metadata)
         : base(db, logger, perfLogger, eventAggregator, metadata)
      {
      }

      /// <summary>
      /// Every argument, including the cancellation token, is ignored.
      /// </summary>
      protected override Task<OnlineResponse<AttachmentInfo>> DownloadAttachments(string entityName, string clientKeyRef, string serverKeyRef, bool includeDocuments, bool includeMedia, CancellationToken cancellationToken)
      {
         // Task.FromResult hands back an already completed task, so a caller awaiting it resumes
         // at once with the offline result and never waits on I/O.
         return Task.FromResult(OnlineResponse<AttachmentInfo>.Offline);
      }
   }
}
