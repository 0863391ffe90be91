using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Cloud.Client.Exceptions;
using WelriVio.AppData.Messages;
using WelriVio.AppData.Model;
using WelriVio.Data;
using WelriVio.Data.Sync;
using WelriVio.Database;
using WelriVio.Localization;
using WelriVio.Metadata;
using WelriVio.Services.Sync;
using WelriVio.Utility;
using Prism.Events;
using MessageIn = WelriVio.AppData.Messages.MessageIn;
using MessageOut = WelriVio.AppData.Messages.MessageOut;
using MessageType = WelriVio.Data.Sync.MessageType;

namespace WelriVio.Services.Transactions
{
	/// <summary>
	/// Client synchronisation service
	/// </summary>
	public sealed class TransactionSyncService : SyncServiceBase, ITransactionSyncService
	{
		private readonly ITransactionSyncDataHandler _dataHandler;
		private readonly ITransactionSyncCommsProvider _comms;

		private InitializeStatus _initStatus;
		private DateTime _lastActive;
		private DataChangeSet _syncChangeSet;
		private string _lastFailMessage;
		private bool _doSyncAgain;
		private TransactionSyncParams _syncParams;
		private bool _didSyncNowFail;
		private int _uploadStability;
		private int _syncCounter;

		/// <summary>
		/// Occurs when the sync service reports sync process events.
		/// </summary>
		public event EventHandler<TransactionSyncEventArgs> SyncEvent;

		/// <summary>
		/// Occurs when the initialize status is changed
		/// </summary>
		public event EventHandler InitializeStatusChanged;

		/// <summary>
		/// Gets a value that indicates whether a client initialization is occurring.
		/// </summary>
		public InitializeStatus InitializeStatus => _initStatus;

		/// <summary>
		/// Gets a value that indicates whether a client initialization is occurring.
		/// </summary>
		public bool IsInitializing => _initStatus < InitializeStatus.Completed;

		/// <summary>
		/// Gets the details of the last sync event. Could be null
		/// </summary>
		public TransactionSyncEventArgs LastSyncEvent { get; private set; }

		/// <summary>
		/// Gets a value indicating whether the client is waiting on the server for an instruction.
		/// </summary>
		public bool IsWaitingForServer { get; private set; }

		/// <summary>
		/// Creates a new instance of the <see cref="TransactionSyncService"/> class.
		/// </summary>
		public TransactionSyncService(ILogger logger, ITransactionSyncDataHandler dataHandler, ITransactionSyncCommsProvider commsProvider, IEventAggregator eventAggregator)
			: base("TransactionSyncService", logger, eventAggregator)
		{
			_dataHandler = dataHandler;
			_comms = commsProvider;
			GetInitialInitializeStatus();
			UpdateSyncParams();
		}

		private void GetInitialInitializeStatus()
		{
			_initStatus = _dataHandler.GetInitializeStatus();

			// If currently unititialised - but has messages to upload -> move to don't initialise till next messages have been sent
			if (_initStatus == InitializeStatus.Uninitialized || _initStatus == InitializeStatus.InitRequiredWaitingForServerMessages || _initStatus == InitializeStatus.Failed)
			{
				if (_dataHandler.HasUnsentMessages())
				{
					_initStatus = InitializeStatus.DontInitializeTillNextMessagesAreSent;
					_dataHandler.UpdateInitializeStatus(InitializeStatus.DontInitializeTillNextMessagesAreSent);
				}
				else
				{
					_initStatus = InitializeStatus.InitializationRequestRequired;
					_dataHandler.UpdateInitializeStatus(InitializeStatus.InitializationRequestRequired);
				}
			}
			else if (_initStatus == InitializeStatus.FullRefreshRequired)
			{
				if (_dataHandler.HasUnsentMessages())
				{
					_initStatus = InitializeStatus.DontUpdateMetadataTillNextMessagesAreSent;
					_dataHandler.UpdateInitializeStatus(InitializeStatus.DontUpdateMetadataTillNextMessagesAreSent);
				}
				else
				{
					_initStatus = InitializeStatus.MetadataUpdateRequired;
					_dataHandler.UpdateInitializeStatus(InitializeStatus.MetadataUpdateRequired);
				}
			}
		}

		private void UpdateSyncParams()
		{
			_syncParams = _dataHandler.GetSyncParams();
			// While initializing the timer keeps the short initializing interval set elsewhere.
			if (!IsInitializing)
			{
				SyncTriggerer.TimerInterval = _syncParams.SyncInterval;
			}
		}

		/// <inheritdoc />
		protected override void OnStart()
		{
			base.OnStart();
			_lastActive = DateTime.UtcNow;

			SyncTriggerer.TimerInterval = IsInitializing ? TransactionSyncParams.InitializingSyncInterval : _syncParams.SyncInterval;
			SyncTriggerer.IsTimerEnabled = true;
		}

		/// <inheritdoc />
		protected override void OnStop()
		{
			SyncTriggerer.IsTimerEnabled = false;
			base.OnStop();
		}

		/// <summary>
		/// Kicks off an initialization process that sends a simple bulk of data to trigger
		/// the server to generate new replies
		/// </summary>
		/// <remarks>
		/// This method is for internal use only, externally we want to use
		/// RefreshProcessor.RequestRefresh( RefreshType.Initialization )
		/// </remarks>
		public void RequestInitialization(bool afterMessagesSent)
		{
			if (afterMessagesSent)
			{
				// Outside initialization, or already deferred, the request waits for the upload
				// queue to drain; CheckAfterMessagesSent later promotes it.
				if (!IsInitializing || _initStatus == InitializeStatus.DontInitializeTillNextMessagesAreSent)
				{
					SetInitializationStatus(InitializeStatus.DontInitializeTillNextMessagesAreSent);
				}
				else
				{
					SetInitializationStatus(InitializeStatus.InitializationRequestRequired);
				}
			}
			else
			{
				SetInitializationStatus(InitializeStatus.InitializationRequestRequired);
			}

			RequestSync();
		}

		/// <summary>
		/// Kicks off an initialization process that requests a metadata update (from the server).
		/// </summary>
		/// <remarks>
		/// This method is for internal use only, externally we want to use
		/// RefreshProcessor.RequestRefresh( RefreshType.Metadata )
		/// </remarks>
		public void RequestMetadataUpdate()
		{
			// Same deferral as RequestInitialization: queued uploads go first unless an
			// initialization is already underway.
			if (!IsInitializing || _initStatus == InitializeStatus.DontUpdateMetadataTillNextMessagesAreSent)
			{
				SetInitializationStatus(InitializeStatus.DontUpdateMetadataTillNextMessagesAreSent);
			}
			else
			{
				SetInitializationStatus(InitializeStatus.MetadataUpdateRequired);
			}
			RequestSync();
		}

		/// <inheritdoc />
		protected override async Task OnSyncAsync()
		{
			try
			{
				if (!IsRunning)
					return;

				BeginSyncingStatus();

				OnSyncEvent(SyncEventType.SyncStarted);
				if (await OnSync())
				{
					EndSyncingStatusSuccess();
				}
				else
				{
					EndSyncingStatusFail(_lastFailMessage);
				}
			}
			catch (CloudException cex) when (cex.ErrorType == CloudErrorType.AppDataCouldNotTerminateUserSession)
			{
				// This can happen when the client wins the race to send a logout message to the server
				// - might happen on timeout or any other time.
				EndSyncingStatusSuccess();
			}
			catch (CloudException cex) when (cex.ShouldRetry)
			{
				// This can happen when the server can't be connected to or timed out.
				// We don't need to log this as an error, an information should suffice
				LogException(cex);
			}
			catch (Exception ex)
			{
				_lastFailMessage = HandleException(ex);
				EndSyncingStatusFail(_lastFailMessage);
			}
			finally
			{
				// SyncEnded always fires, carrying the accumulated changes, and the set is cleared
				// so the next run starts empty.
				OnSyncEvent(SyncEventType.SyncEnded, _syncChangeSet);
				_syncChangeSet = null;
			}
		}

		private async Task<bool> OnSync()
		{
			_doSyncAgain = false;
			var success = true;

			if (_initStatus == InitializeStatus.Failed)
			{
				// Not running because initialisation process has failed
				success = false;
			}
			else if (await _comms.IsAvailable())
			{
				await TryInitialization();

				// Uploads are skipped only during a real initialization after a sync-now failure
				// flag is set; the deferred states still upload because draining the queue is what
				// ends them.
				if (!IsInitializing || _initStatus == InitializeStatus.DontInitializeTillNextMessagesAreSent || _initStatus == InitializeStatus.DontUpdateMetadataTillNextMessagesAreSent || !_didSyncNowFail)
				{
					if (!await UploadMessages())
						success = false;
				}

				if (_didSyncNowFail || !await DownloadMessages())
				{
					success = false;
				}
			}
			else
			{
				var reason = _comms.BrokenReason.HasValue ? _comms.BrokenReason.Value.ToString() : "comms being unavailable";
				Logger.Information("Sync process skipped due to " + reason);
			}

			// do another process right away if certain operation indicated so
			if (_doSyncAgain)
			{
				// Recursion repeats the whole sync while throttled uploads or status promotions
				// ask for it; _doSyncAgain is reset at the top of each pass.
				if (!await OnSync())
					success = false;
			}

			return success;
		}

		private async Task TryInitialization()
		{
			if (_initStatus == InitializeStatus.MetadataUpdateRequired)
			{
				// A compatible or unchanged metadata result completes initialization; an
				// incompatible one falls back to a full initialization.
				if (await UpdateMetadata() != MetadataDifference.Incompatible)
				{
					SetInitializationStatus(InitializeStatus.Completed);
					OnSyncEvent(SyncEventType.InitializationEnded);
				}
				else
				{
					SetInitializationStatus(InitializeStatus.InitializationRequestRequired);
					_lastActive = DateTime.UtcNow;
					await DoInitialization();
				}
			}
			if (_initStatus == InitializeStatus.InitializationRequestRequired)
			{
				await UpdateMetadata();
				_lastActive = DateTime.UtcNow;
				await DoInitialization();
			}
			if (_initStatus > InitializeStatus.InitializationRequestRequired && _initStatus < InitializeStatus.Completed)
			{
				// A retry is requested up to three times; _syncCounter wraps back to 0 in
				// DoInitialization after the third.
				if (_didSyncNowFail && _syncCounter < 3)
				{
					SetInitializationStatus(InitializeStatus.InitializationRequestRequired);
				}

				if (_syncCounter == 3)
				{
					_lastFailMessage = Strings.InitInProgress;
				}
			}
		}

		private async Task DoInitialization()
		{
			_lastFailMessage = null;
			ClearFailingStatus();

			var initTask = _comms.RequestInitialization();
			// Status becomes Waiting before awaiting so events raised during the wait already see
			// it.
			SetInitializationStatus(InitializeStatus.Waiting);
			OnSyncTraceEvent(SyncTraceType.RequestingInitialization);

			// COMMENT: this is to prevent attempt to upload messages in sync process because any messages sent prior to client registration will be lost,
			await Task.WhenAny(Task.Delay(TransactionSyncParams.InitializeWait), initTask);

			_didSyncNowFail = _comms.IsSyncNowFailed;
			if (_didSyncNowFail)
			{
				if (_syncCounter == 3)
				{
					_syncCounter = 0;
				}
				_syncCounter++;
			}

			// COMMENT: It will change the initialisation status to error state if message 'RequestInitialization' is rejected by the server
			// - we don't want to repeat this message continuously as may cause issue with repeated registrations in cloud agent mode meaning recreation of client and lose already sent message
			// These can happen if the client's version is rejected (Planned upgrade / Dummy Tag versions)
			if (initTask.IsCompleted && DidInitializationFail(initTask))
			{
				SetInitializationStatus(InitializeStatus.Failed);
				// Awaiting the faulted task rethrows, so the failure reaches OnSyncAsync's
				// handlers.
				await initTask; // make sure we observe the exceptions in the task
			}
		}

		private bool DidInitializationFail(Task initTask)
		{
			if (initTask.IsFaulted)
			{
				var ags = initTask.Exception.Flatten();
				// Only a single non-retryable CloudException counts as a rejection; anything else
				// leaves the status to be retried.
				if (ags.InnerExceptions.Count == 1 && ags.InnerException is CloudException ex)
				{
					return !ex.ShouldRetry;
				}
			}

			return false;
		}

		private async Task<MetadataDifference> UpdateMetadata()
		{
			OnSyncTraceEvent(SyncTraceType.UpdatingMetadata);
			var metadata = await _comms.GetMetadata();
			var navEntries = await _comms.GetNavigatorEntries();
			return await _dataHandler.UpdateMetadata(metadata, GetClientMetaData, navEntries);
		}

		private async Task<MetadataBlob> GetClientMetaData(string name)
		{
			OnSyncTraceEvent(SyncTraceType.UpdatingMetadata, name);
			return await _comms.GetClientMetadata(name);
		}

		private void SetInitializationStatus(InitializeStatus initStatus)
		{
			if (_initStatus != initStatus)
			{
				// Persisted first, then applied in memory, and only when it actually changes.
				_dataHandler.UpdateInitializeStatus(initStatus);
				UpdateInitializationStatus(initStatus);
			}
		}

		private void UpdateInitializationStatus(InitializeStatus initStatus)
		{
			// Also called with statuses read back from storage, so the change check is repeated
			// here rather than relying on the caller.
			var changedState = !(_initStatus == initStatus);
			_initStatus = initStatus;
			SyncTriggerer.TimerInterval = IsInitializing ? TransactionSyncParams.InitializingSyncInterval : _syncParams.SyncInterval;

			if (changedState)
			{
				try
				{
					InitializeStatusChanged?.Invoke(this, EventArgs.Empty);
				}
				catch (Exception ex)
				{
					//catch errors from calling external code
					Logger.HandleException(ExceptionType.Minor, ex);
				}
			}
		}

		private async Task<bool> UploadMessages()
		{
			var messages = _dataHandler.GetMessagesOut(_syncParams.UploadType, out var failingMessages);

			bool failedUploads = false;
			if (messages != null && messages.Count > 0)
			{
				if (!await UploadMessages(messages))
				{
					failedUploads = true;
					OnSyncTraceEvent(SyncTraceType.UploadingMessagesFailed);
				}
				else
				{
					OnSyncTraceEvent(SyncTraceType.UploadedMessages);
				}

				// if we failed to send, lets throttle the amount of messages we send by 1/nth each failure
				_uploadStability = failedUploads ? _uploadStability + 1 : Math.Max(0, _uploadStability / 2);
			}
			else
			{
				OnSyncTraceEvent(SyncTraceType.NoMessagesToUpload);
			}

			// Run after every upload attempt, including empty queues, so deferred states are
			// promoted once nothing remains unsent.
			CheckAfterMessagesSent();

			return !(failedUploads || failingMessages); // was all 'successful'
		}

		private void CheckAfterMessagesSent()
		{
			//Making sure that there are no remaining messages to be sent after DontUpdateMetadataTillNextMessagesAreSent status
			if (_initStatus == InitializeStatus.DontInitializeTillNextMessagesAreSent || _initStatus == InitializeStatus.DontUpdateMetadataTillNextMessagesAreSent)
			{
				if (!_dataHandler.HasUnsentMessages())
				{
					if (_initStatus == InitializeStatus.DontInitializeTillNextMessagesAreSent)
					{
						SetInitializationStatus(InitializeStatus.InitializationRequestRequired);
					}
					else if (_initStatus == InitializeStatus.DontUpdateMetadataTillNextMessagesAreSent)
					{
						SetInitializationStatus(InitializeStatus.MetadataUpdateRequired);
					}
					// The promoted status is only acted on in TryInitialization, which already ran
					// this pass.
					_doSyncAgain = true; //Another Sync is required as no initialisation has taken place yet
				}
			}
		}

		private IReadOnlyList<MessageOut> ThrottleMessagesToSend(IReadOnlyList<MessageOut> messages, out bool isThrottled)
		{
			int count = messages.Count;
			// Never fewer than one message, so a large divisor still makes progress. Example: 5
			// messages with stability 8 gives 5/8 = 0, raised to 1.
			int msgCount = Math.Max(1, _uploadStability == 0 ? count : count / _uploadStability);

			var throttledMessages = messages.Take(msgCount).ToArray();
			isThrottled = count != throttledMessages.Length;
			return throttledMessages;
		}

		private async Task<bool> UploadMessages(IReadOnlyList<MessageOut> messages)
		{
			var throttledMessages = ThrottleMessagesToSend(messages, out var isThrottled);

			OnSyncTraceEvent(SyncTraceType.UploadingMessages, string.Format(CultureInfo.InvariantCulture, "Uploading {0} messages", throttledMessages.Count));
			try
			{
				await _comms.SendMessages(throttledMessages, _syncParams.MaxDataChunkSizeKb);
				// Marked sent only after SendMessages returns; a failed send leaves them queued.
				_dataHandler.SetMessagesSent(throttledMessages);

				if (isThrottled) // more messages to go
				{
					// Remaining messages are sent in the immediate follow-up pass rather than
					// waiting for the timer.
					_doSyncAgain = true;
				}

				return true;
			}
			catch (Exception ex)
			{
				// checks and generates messages to indicate a message sending error
				if (await _dataHandler.HandleFailedMessages(throttledMessages.Select(x => x.ClientMessageId).ToArray(), ex))
				{
					LogException(ex); // Can't send message out. Data might be corrupt. - Bail out, it gets too complicated otherwise
				}
				else
				{
					_lastFailMessage = HandleException(ex);
				}

				return false;
			}
		}

		#region Download

		private async Task<bool> DownloadMessages()
		{
			OnSyncTraceEvent(SyncTraceType.DownloadingMessages);
			var failed = false;
			IReadOnlyList<MessageIn> messages;
			do
			{
				var receivedMessageIds = _dataHandler.GetMessageInReceipts();
				// Receipts for previously applied messages are sent with each request so the
				// server can drop them.
				messages = await _comms.GetMessages(receivedMessageIds, _syncParams.MaxDataChunkSizeKb, IsInitializing);

				if (messages != null)
				{
					var sw = new Stopwatch();
					sw.Start();
					// Cleared only after the server answered, so receipts survive a failed
					// request. The timed span covers this clear, not the network call.
					_dataHandler.ClearMessageInReceipts(receivedMessageIds);
					sw.Stop();

					if (messages.Count > 0)
					{
						var tooLongLabel = sw.ElapsedMilliseconds > 1000 ? " [taking too long]" : string.Empty;

						OnSyncTraceEvent(SyncTraceType.DownloadedMessages, string.Format(CultureInfo.InvariantCulture, "Found {0} messages (took {1}ms to download)" + tooLongLabel, messages.Count, sw.ElapsedMilliseconds));
						_lastActive = DateTime.UtcNow;
					}

					var counter = 1;
					var totalCount = messages.Count;

					foreach (var message in messages)
					{
						try
						{
							sw.Reset();
							sw.Start();

							var stackCounter = string.Format(Strings.X_OutOf_Y, counter, totalCount);
							var changes = new DataChangeSet();
							OnSyncTraceEvent(SyncTraceType.ProcessingMessage, string.Format(CultureInfo.InvariantCulture, "Processing {0} ({1} in message set)", message.ServerMessageId, stackCounter), counter: stackCounter);
							_dataHandler.ProcessMessageIn(message, changes, IsInitializing);

							var lastTableUpdated = changes.EffectedTables.FirstOrDefault()?.TableName;

							// Each processed message's changes are merged into the run's set that
							// SyncEnded reports.
							if (changes != null)
							{
								if (_syncChangeSet == null)
								{
									_syncChangeSet = changes;
								}
								else
								{
									_syncChangeSet.AddChangeSet(changes);
								}

								// Server-pushed parameter changes take effect immediately,
								// including the timer interval.
								if (changes.HasChanges(typeof(MobileClientParam)))
								{
									UpdateSyncParams();
								}
							}

							PostProcessMessageIn(message);

							if (message.MessageType == MessageType.InitFailed)
							{
								failed = true;
							}

							sw.Stop();
							var tooLongLabel = sw.ElapsedMilliseconds > 1000 ? " [taking too long]" : string.Empty;

							OnSyncTraceEvent(SyncTraceType.ProcessingMessage,
								string.Format(CultureInfo.InvariantCulture, "Processed  {0} in {1}ms" + tooLongLabel,
									message.ServerMessageId, sw.ElapsedMilliseconds), lastTableUpdated, stackCounter);
						}
						catch (Exception ex)
						{
							var failMessage = HandleException(ex);
							sw.Stop();

							Logger.Error(string.Format("Message {0} stopped processing after {1}ms due to an error", message.ServerMessageId, sw.ElapsedMilliseconds));

							// During InitRequiredWaitingForServerMessages or
							// DontInitializeTillNextMessagesAreSent a failing message is logged
							// and skipped; otherwise the batch stops at the first error.
							if (_initStatus != InitializeStatus.InitRequiredWaitingForServerMessages && _initStatus != InitializeStatus.DontInitializeTillNextMessagesAreSent)
							{
								_lastFailMessage = failMessage;
								failed = true;
								break;
							}
							else
							{
								Logger.Error("Client is in INITREQUIRED state. Ignoring {0}", failMessage);
							}
						}
						finally
						{
							counter++;
						}
					}

					// After running of processMessage we need to update IsInitializing
					if (messages.Count > 0)
					{
						// Processing may change the stored status, so it is re-read before the
						// next batch request.
						var updateInitializeStatus = _dataHandler.GetInitializeStatus();
						UpdateInitializationStatus(updateInitializeStatus);
					}
				}
			}
			while (messages != null && (messages.Count > 0 && !failed));

			return !failed;
		}

		private void PostProcessMessageIn(MessageIn message)
		{
			// Any message other than SyncNowRequired clears the waiting flag.
			IsWaitingForServer = message.MessageType == MessageType.SyncNowRequired;

			switch (message.MessageType)
			{
			case MessageType.InitRequired:
				OnSyncEvent(SyncEventType.InitializationStarted);
				break;
			case MessageType.InitDataEnded:
				OnSyncEvent(SyncEventType.InitializationEnded);
				break;
			case MessageType.InitFailed:
				if (message is InitMessageIn initMessage)
				{
					_lastFailMessage = initMessage.GetInitializationError();
				}
				else
				{
					_lastFailMessage = null;
				}

				OnSyncEvent(SyncEventType.InitializationFailed);
				break;
			}
		}

		#endregion Download

		private void OnSyncEvent(SyncEventType type, DataChangeSet syncChangeSet = null)
		{
			if (!(Logger is null))
			{
				var eventDesc = type.ToString();
				if (type == SyncEventType.InitializationFailed)
				{
					Logger.Error("{0} reported by the server", eventDesc);
				}
				else
				{
					Logger.Information(eventDesc);
				}
			}

			//Clear out the changes collected so far as the initialisation has ended.
			if (type == SyncEventType.InitializationEnded)
			{
				// Rows collected during initialization are bulk data, not changes worth reporting.
				_syncChangeSet?.ClearRows();
				syncChangeSet?.ClearRows();
			}

			FireSyncEvent(new TransactionSyncEventArgs(this.LastStatus, type, null, syncChangeSet, null, null));
		}

		private void OnSyncTraceEvent(SyncTraceType type, string detail = null, string lastUpdatedTable = null, string counter = null)
		{
			if (!(Logger is null))
			{
				var traceDesc = (detail == null) ? type.ToString() : string.Join(" - ", SyncEventType.SyncTrace, type, detail);
				Logger.Information(traceDesc);
			}

			FireSyncEvent(new TransactionSyncEventArgs(this.LastStatus, SyncEventType.SyncTrace, type, null, lastUpdatedTable, counter));
		}

		private void FireSyncEvent(TransactionSyncEventArgs args)
		{
			LastSyncEvent = args;
			// Handlers run on the thread pool so a slow subscriber cannot stall syncing; event
			// order across handlers is not guaranteed.
			Task.Run(() => SyncEvent?.Invoke(this, args));
		}
	}
}
