using System;
using WelriVio.AppData.Model;
using WelriVio.Data.Sync;
using Prism.Events;

namespace WelriVio.Services.Attachments.Media
{
   /// <summary>
   /// Event which is raised when attachment status changes
   /// </summary>
   public class MediaStatusChangedEvent : PubSubEvent<MediaStatusChangedEventArgs>
   {
   }

   /// <summary>
   /// Event argument for <see cref="MediaStatusChangedEvent"/>
   /// </summary>
   public class MediaStatusChangedEventArgs : EventArgs
   {
      /// <summary>
      /// Status of attachment
      /// </summary>
      public AttachmentStatus Status { get; }

      /// <summary>
      /// Id associated with the media item
      /// </summary>
      public long MediaItemRowId { get; }

      /// <summary>
      /// The reason the attachment failed, if it has
      /// </summary>
      public string FailReason { get; }

      /// <summary>
      /// Initializes a new instance of <see cref="MediaStatusChangedEventArgs"/> class.
      /// </summary>
      /// <param name="mediaItemRowId"><see cref="MediaStatusChangedEventArgs.MediaItemRowId"/></param>
      /// <param name="status"><see cref="MediaStatusChangedEventArgs.Status"/></param>
      /// <param name="failReason"><see cref="MediaStatusChangedEventArgs.FailReason"/></param>

      public MediaStatusChangedEventArgs(long mediaItemRowId, AttachmentStatus status, string failReason)
      {
         // FailReason may be null when the status is not a failure.
         Status = status;
         MediaItemRowId = mediaItemRowId;
         FailReason = failReason;
      }
   }
}
