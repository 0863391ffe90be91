/*
 * Turns a nullable sync trace type into a user-facing resource message, with a table-specific
 * message while messages are being processed.
 */
namespace WelriVio.Services.Sync
{
	using WelriVio.Utility;
	using WelriVio.Database;
	using System;
	using System.Linq;

	public static class SyncTraceTypeExtensions
	{
		/// <summary>
		/// A null value, or one not listed in the switch, gives an empty string.
		/// </summary>
		public static string Format(this SyncTraceType? traceType)
		{
			if (traceType == null)
				return String.Empty;

			if (traceType != null)
			{
				switch (traceType.Value)
				{
					case SyncTraceType.Downloaded:
						return Framework.Properties.Resources.DownloadedMessages;
					case SyncTraceType.Downloading:
						return Framework.Properties.Resources.DownloadingMessages;
					case SyncTraceType.NoMessagesToUpload:
						return Framework.Properties.Resources.NoMessagesToUpload;
					case SyncTraceType.ProcessingMessages:
						return Framework.Properties.Resources.ProcessingMessages;
					case SyncTraceType.Uploaded:
						return Framework.Properties.Resources.UploadedMessages;
					case SyncTraceType.Uploading:
						return Framework.Properties.Resources.UploadingMessages;
					case SyncTraceType.UploadingFailed:
						return Framework.Properties.Resources.UploadingMessagesFailed;
				}
			}

			return String.Empty;
		}

		/// <summary>
		/// For ProcessingMessages with a table name, the table is found by comparing both names
		/// after ToLowerCaseUnderscore, falling back to the raw name when none matches. Two tables
		/// with the same normalized name make SingleOrDefault throw. metaModel is read only in that
		/// branch.
		/// </summary>
		public static string Format(this SyncTraceType? syncTraceType, string tableName, IMetaModel metaModel)
		{
			if (syncTraceType != null && syncTraceType.Value == SyncTraceType.ProcessingMessages && !string.IsNullOrEmpty(tableName))
			{
				var displayTableName = metaModel.GetTables().SingleOrDefault(s =>s.TableName.ToLowerCaseUnderscore() == tableName.ToLowerCaseUnderscore())?.DisplayName ?? tableName;

				return string.Format(Framework.Properties.Resources.UpdatingTable, displayTableName);
			}

			return Format(syncTraceType);
		}
	}
}
