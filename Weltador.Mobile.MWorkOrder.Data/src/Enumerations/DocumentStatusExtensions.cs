/*
 * A switch maps each document transfer status to a localised label from Resources. Upload and
 * download each have four labels: waiting, in progress, done and failed.
 */
using Weltador.Mobile.MWorkOrder.Localisation.Properties;

namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
	public static class DocumentStatusExtensions
	{
		public static string ToLocalisedString(this DocumentStatus status)
		{
			switch (status)
			{
				case DocumentStatus.REQUIRES_UPLOAD:
					return Resources.WaitingForUpload;
				case DocumentStatus.UPLOADING:
					return Resources.Uploading;
				case DocumentStatus.UPLOADED:
					return Resources.Uploaded;
				case DocumentStatus.UPLOAD_FAILED:
					return Resources.UploadFailed;
				case DocumentStatus.REQUIRES_DOWNLOAD:
					return Resources.WaitingForDownload;
				case DocumentStatus.DOWNLOADING:
					return Resources.Downloading;
				case DocumentStatus.DOWNLOADED:
					return Resources.Downloaded;
				case DocumentStatus.DOWNLOAD_FAILED:
					return Resources.DownloadFailed;
				default:
					// A status with no case gives an empty string rather than its enum name, so
					// callers show no text for it.
					return string.Empty;
			}
		}
	}
}
