using System;
using System.Linq;
using WelriVio.AppData.Model;
using WelriVio.Data;

namespace WelriVio.Services.Transactions
{
	/// <summary>
	/// Operating parameters used by <see cref="TransactionSyncService"/> - they control the number and timing
	/// of synchronisation calls
	/// </summary>
	public sealed class TransactionSyncParams
	{
		/// <summary>
		/// The default sync interval in seconds
		/// </summary>
		/// <remarks>This default interval is used before params are fetched</remarks>
		public static readonly TimeSpan DefaultSyncInterval = TimeSpan.FromSeconds(600);

		/// <summary>
		/// The minimum allowed sync interval in seconds
		/// </summary>
		public static readonly TimeSpan MinimumSyncInterval = TimeSpan.FromSeconds(5);

		/// <summary>
		/// The sync interval used while initializing
		/// </summary>
		public static readonly TimeSpan InitializingSyncInterval = TimeSpan.FromSeconds(5);

		/// <summary>
		/// The amount of time to wait on registration for messages to come at the start of the sync process
		/// </summary>
		public static readonly TimeSpan InitializeWait = TimeSpan.FromSeconds(5);

		/// <summary>
		/// The Default Upload Type
		/// </summary>
		public const SyncUploadType DefaultUploadType = SyncUploadType.Sequence;

		/// <summary>
		/// The default max chunk size in KB
		/// </summary>
		/// <remarks>This default size is used before params are fetched</remarks>
		public const int DefaultMaxDataChunkSizeKb = 40;

		/// <summary>
		/// The minimum max chunk size in KB
		/// </summary>
		public const int MinimumMaxDataChunkSizeKb = 1;

		/// <summary>
		/// Gets the SyncUploadType
		/// </summary>
		public SyncUploadType UploadType { get; }

		/// <summary>
		/// Gets the time between sync calls
		/// </summary>
		public TimeSpan SyncInterval { get; }

		/// <summary>
		/// Gets the maximum chunk of data that can be downloaded (params value from SYNC_DATA_CHUNK_SIZE)...
		/// </summary>
		public int MaxDataChunkSizeKb { get; }

		TransactionSyncParams(SyncUploadType uploadType, TimeSpan syncInterval, int maxDataChunkSizeKb)
		{
			MaxDataChunkSizeKb = maxDataChunkSizeKb;
			UploadType = uploadType;
			SyncInterval = syncInterval;
		}

		/// <summary>
		/// Creates concrete <see cref="TransactionSyncParams"/> from a data <see cref="FwDataContext"/> source
		/// </summary>
		/// <param name="ctx">The source data context</param>
		internal static TransactionSyncParams Create(FwDataContext ctx)
		{
			try
			{
				var appParams = ctx.AppParameters
					.Where(x =>
						x.Parameter == "SYNC_INTERVAL" ||
						x.Parameter == "SYNC_DATA_CHUNK_SIZE" ||
						x.Parameter == "SYNC_DATA_TRANSFER_MODE")
					.ToArray(); // not sure why but LINQ compilation of x.Value == "something" does not work for this type

				var uploadType = ReadUploadType(appParams);
				var syncInterval = ReadSyncInterval(appParams);
				var maxDataChunkSizeKb = ReadMaxDataChunkSizeKb(appParams);

				return new TransactionSyncParams(uploadType, syncInterval, maxDataChunkSizeKb);
			}
			catch (Exception)
			{
				// Any read failure falls back to defaults: Sequence upload, 600 s interval, 40 KB
				// chunks.
				return new TransactionSyncParams(SyncUploadType.Sequence, DefaultSyncInterval, DefaultMaxDataChunkSizeKb);
			}
		}

		private static SyncUploadType ReadUploadType(MobileClientParam[] appParams)
		{
			var syncUploadTypeParam = appParams.FirstOrDefault(x => x.Parameter == "SYNC_DATA_TRANSFER_MODE");

			// Case-insensitive; any other value, or none, means Sequence.
			if (syncUploadTypeParam?.Value != null && syncUploadTypeParam.Value.ToUpperInvariant() == "GROUPED")
			{
				return SyncUploadType.Grouped;
			}
			else
			{
				return SyncUploadType.Sequence;
			}
		}

		private static TimeSpan ReadSyncInterval(MobileClientParam[] appParams)
		{
			var syncIntervalParam = appParams.FirstOrDefault(x => x.Parameter == "SYNC_INTERVAL");

			if (syncIntervalParam?.Value != null && int.TryParse(syncIntervalParam.Value, out var val))
			{
				var result = TimeSpan.FromSeconds(val);
				// Parsed as seconds and clamped to at least 5 s; "2" becomes 5 s, a non-number
				// gives the 600 s default.
				return result < MinimumSyncInterval ? MinimumSyncInterval : result;
			}
			else
			{
				return DefaultSyncInterval;
			}
		}

		private static int ReadMaxDataChunkSizeKb(MobileClientParam[] appParams)
		{
			var syncDataChunkParam = appParams.FirstOrDefault(x => x.Parameter == "SYNC_DATA_CHUNK_SIZE");

			if (syncDataChunkParam?.Value != null && int.TryParse(syncDataChunkParam.Value, out var val))
			{
				// Values below 1 KB, including 0 and negatives, become 1; a non-number gives 40.
				return (val < MinimumMaxDataChunkSizeKb) ? MinimumMaxDataChunkSizeKb : val;
			}
			else
			{
				return DefaultMaxDataChunkSizeKb;
			}
		}
	}
}
