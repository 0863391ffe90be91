/*
 * Defines a Prism pub/sub event whose payload reports a document's new attachment status, with the
 * row id, status and failure reason fixed once by the constructor.
 */
using System;

using Prism.Events;

using WelriVio.AppData.Model;
using WelriVio.Data.Sync;

namespace WelriVio.Services.Attachments.Documents
{
	public sealed class DocumentStatusChangedEvent : PubSubEvent<DocumentStatusChangedEventArgs>
	{
		public DocumentStatusChangedEvent() { }
	}

	public sealed class DocumentStatusChangedEventArgs : EventArgs
	{
		public long EdmFileRowId { get; }
		public AttachmentStatus Status { get; }
		/// <summary>
		/// Stored exactly as passed, with no check, so it may be null or empty.
		/// </summary>
		public string FailReason { get; }
		public DocumentStatusChangedEventArgs(long edmFileRowId, AttachmentStatus status, string failReason)
		{
			EdmFileRowId = edmFileRowId;
			Status = status;
			FailReason = failReason;
		}
	}
}
