using System;
using Unity;
using System.Threading.Tasks;
using WelriVio.Utility;
using WelriVio.Services.Sync;
using System.Threading;
using Weltador.Cloud.Client;
using WelriVio.AppData;
using Prism.Events;
using System.Collections.Generic;

namespace WelriVio.Framework
{
	/// <summary>
	/// Base class for Uma applications.
	/// </summary>
	public class UmaApp : ISyncController, IResolver
	{
		/// <summary>
		/// Null between a logout or dispose and the next start. TryResolve, Resolve and BuildUp
		/// fall back to the app container while it is null.
		/// </summary>
		Session _currentSession;
		/// <summary>
		/// Captured in the constructor and used to marshal sync events back onto the initializing
		/// thread.
		/// </summary>
		readonly SynchronizationContext _uiContext;
		/// <summary>
		/// Set only on a not-failing to failing transition, so OnSyncBeginsFailing fires once per
		/// run of failures. It is reset when a sync succeeds without failing and when the session
		/// ends.
		/// </summary>
		bool _isSyncFailing;
		/// <summary>
		/// Open "Initialized" timing. It is disposed when initialization completes and dropped
		/// without disposing when the session ends.
		/// </summary>
		IDisposable _initializeTrack;
		
		/// <summary>
		/// Session for the logged in user.
		/// </summary>
		/// <value>The current session, or <c>null</c> if there is no active session.</value>
		public Session CurrentSession
		{
			get => _currentSession;
			protected set => _currentSession = value;
		}

		/// <summary>
		/// Logger, which is OK to use from any thread.
		/// </summary>
		public ILogger Logger => LoggerManager.Logger;
		
		/// <summary>
		/// Logger manager.
		/// </summary>
		public ILoggerManager2 LoggerManager { get; private set; }

		/// <summary>
		/// Unity container for the application.
		/// </summary>
		public IUnityContainer AppUnityContainer { get; private set; }

		/// <summary>
		/// The initializing UI context.
		/// </summary>
		/// <value>The UI context or <c>null</c> if initialized from a background thread.</value>
		protected SynchronizationContext UiContext => _uiContext;
		
		/// <summary>
		/// Creates a new Uma application. Should only be created once. Must be created on the UI thread.
		/// </summary>
		/// <param name="appUnityContainer">Application scope IoC container.</param>
		/// <param name="loggerManager">Logger manager.</param>
		public UmaApp(IUnityContainer appUnityContainer, ILoggerManager2 loggerManager)
		{
			// Must run before anything else so that sync callbacks can later be posted to this
			// thread.
			_uiContext = SynchronizationContext.Current;

			// Registered before the logger manager so that anything the container builds can
			// already resolve back through this app.
			appUnityContainer.RegisterInstance<IResolver>(this);
			AppUnityContainer = appUnityContainer;
			appUnityContainer.RegisterLoggerManager(loggerManager);
			
			// Read back from the container rather than using the argument, so whatever
			// RegisterLoggerManager registered is what gets used.
			LoggerManager = appUnityContainer.Resolve<ILoggerManager2>();
			var props = new Dictionary<string, object>();
			props["Version"] = ApplicationInfo.Version;
			props["OS"] = DeviceInfo.OperatingSystem.ToString();
			props["OSVersion"] = DeviceInfo.OperatingSystemVersion;
			LoggerManager.Insights.TrackEvent("ApplicationStarted", properties: props);
	
			if (this.TryResolve(out IBarcodeService barcodeService))
				PlatformServices.BarcodeService = barcodeService;
		}

		/// <summary>
		/// Starts a session. Must be called on the UI thread. If there is an existing session, it is implicitly ended. There can only be one session at a time.
		/// </summary>
		/// <param name="userName">User name.</param>
		/// <param name="isTryMe">Whether to include IsTryMe=true in request headers.</param>
		protected async void StartSessionAsync(string userName, bool isTryMe = false)
		{
			// The awaited logout has to finish before the replacement session is built, so two
			// sessions never overlap.
			if (_currentSession != null)
				await LogoutAsync();
			
			var session = new Session(AppUnityContainer, userName);
			session.IsTryMe = isTryMe;

			StartSessionAsync(session);
		}

		/// <summary>
		/// Starts a session. Must be called on the UI thread. If there is an existing session, it is implicitly ended. There can only be one session at a time.
		/// </summary>
		/// <param name="session">The new current session.</param>
		protected async void StartSessionAsync(Session session)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			
			// Awaiting here lets the caller continue before the new session is set, because the
			// method is async void.
			if (_currentSession != null)
				await LogoutAsync();
			
			CurrentSession = session;
			// Unhooked in Session_Disposed, so the app holds no handler on a disposed session.
			session.Disposed += Session_Disposed;
			
			LoggerManager.Insights.TrackEvent("SessionStarted");
			// Session dependencies, including the event aggregator, are registered here, before
			// the sync service is resolved below.
			OnSessionStarted();

			SyncService syncService = null;
			// Only a sync service resolved from the session is subscribed. Without one, the
			// session is treated as initialized at once.
			if (session.TryResolve(out syncService))
				syncService.SyncEvent += SyncService_SyncEvent;

			// OnSessionReady runs before initialization in this branch, so overrides cannot assume
			// IsInitialized is true.
			if (syncService != null && syncService.IsInitializing)
			{
				// Session becomes initialized in response to SyncEventType.Initialized or SyncEventType.Succeeded.
				OnSessionReady();
			}
			else
			{
				session.SetIsInitialized(true);
				OnSessionInitialized();
				OnSessionReady();
			}
		}

		/// <summary>
		/// Called after the session is started.
		/// </summary>
		protected virtual void OnSessionStarted()
		{
			var sessionContainer = CurrentSession.SessionUnityContainer;
			OnRegisterSessionDependencies(sessionContainer);
		}

		/// <summary>
		/// Configures session scope IoC container.
		/// </summary>
		/// <param name="sessionContainer">The container to configure. This container will be a child of the app scope container.</param>
		protected virtual void OnRegisterSessionDependencies(IUnityContainer sessionContainer)
		{
			var ea = new EventAggregator();
			sessionContainer.RegisterInstance<IEventAggregator>(ea);
			sessionContainer.RegisterType<RemoteAssistance.IRemoteAssistanceService, RemoteAssistance.RemoteAssistanceService>(new Unity.Lifetime.ContainerControlledLifetimeManager());
		}

		/// <summary>
		/// Called right before the session is no longer initialized.
		/// </summary>
		protected virtual void OnSessionUninitialized()
		{
		}
		
		/// <summary>
		/// Called after the session has been initialized.
		/// </summary>
		protected virtual void OnSessionInitialized()
		{
			var initializedContainer = CurrentSession.InitializedUnityContainer;
			OnRegisterInitializedDependencies(initializedContainer);
		}

		/// <summary>
		/// Configures session initialized IoC container. This container is a child of session scope container.
		/// </summary>
		/// <param name="initializedContainer">The container to configure.</param>
		protected virtual void OnRegisterInitializedDependencies(IUnityContainer initializedContainer)
		{
			initializedContainer.RegisterInstance(typeof(ISyncController), this);
		}
		
		/// <summary>
		/// Called after the session has been initialized and any synchronization is fully completed, so that all synchronized data is in place.
		/// </summary>
		protected virtual void OnSessionReady()
		{
		}

		void SyncService_SyncEvent(object sender, SyncEventArgs e)
		{
			// Empty change sets are not published, so data-change subscribers only hear about real
			// changes.
			if (e.EventType == SyncEventType.Succeeded && !e.SyncChangeSet.IsEmpty)
			{
				// Publish DataChangedEvent on a background thread, because it may take a while to respond to.
				// This makes sure that UI responds reasonably quickly. Refreshing may take a while too, but the UI will not depend on it being finished.
				Task.Run(() =>
				{
					try
					{
						// Resolved through the current session, so a session ended in the meantime
						// falls back to the app container or publishes nothing.
						if (this.TryResolve(out IEventAggregator eventAggregator))
						{
							var changeSetArgs = new DataChangedEventArgs(e.SyncChangeSet, "Sync");
							eventAggregator.GetEvent<DataChangedEvent>().Publish(changeSetArgs);
						}
					}
					catch (Exception ex)
					{
						// Exceptions are caught here because nothing observes this background
						// task.
						if (this.TryResolve(out ILogger logger))
							logger.HandleException(ExceptionType.Unhandled, ex);
					}
				});
			}

			// Every event, including Succeeded with changes, is also handled on the UI context. If
			// construction happened off the UI thread, _uiContext is null and this throws.
			_uiContext.Post(state =>
			{
				OnSyncEventInternal((SyncService)sender, e);
			}, null);
		}
		
		void OnSyncEventInternal(SyncService syncService, SyncEventArgs e)
		{
			// A posted event can arrive after logout, and then it is ignored.
			if (CurrentSession == null)
				return;

			// Succeeded, Failed and Postponed recur on every sync and are not tracked as events.
			if (e.EventType != SyncEventType.Succeeded && e.EventType != SyncEventType.Failed && e.EventType != SyncEventType.Postponed)
				LoggerManager.Insights.TrackEvent(e.EventType.ToString());

			if (syncService.IsInitializing)
			{
				// A second initializing event does not restart the timer.
				if (_initializeTrack == null)
					_initializeTrack = LoggerManager.Insights.TrackTime("Initialized");
				
				// Re-initialization moves the session back to not initialized, and subclasses are
				// told before dependencies change.
				if (CurrentSession.IsInitialized)
				{
					CurrentSession.SetIsInitialized(false);
					OnSessionUninitialized();
				}
			}
			
			if (e.EventType == SyncEventType.Initialized)
			{
				if (_initializeTrack != null)
				{
					_initializeTrack.Dispose();
					_initializeTrack = null;
				}
				
				// Set before OnSyncEvent so that handlers see IsInitialized as true.
				CurrentSession.SetIsInitialized(true);
				OnSessionInitialized();
			}
			
			OnSyncEvent(syncService, e);
			
			if (e.EventType == SyncEventType.Succeeded)
			{
				// Failure state is evaluated only on Succeeded events. Failed and Postponed leave
				// _isSyncFailing as it is.
				if (syncService.IsFailing)
				{
					if (!_isSyncFailing)
					{
						_isSyncFailing = true;
						OnSyncBeginsFailing(syncService);
					}
				}
				else
				{
					_isSyncFailing = false;
				}
			}
		}

		/// <summary>
		/// Called in response to SyncEventType.Initialized, SyncEventType.Succeeded, SyncEventType.Postponed and SyncEventType.Failed.
		/// </summary>
		/// <param name="syncService">SyncService.</param>
		/// <param name="e">SyncEventArgs.</param>
		/// <remarks>
		/// OnSyncEvent() is preceded by OnSessionInitialized() in response to SyncEventType.Initialized, because CurrentSession.IsInitialized must be true by then.
		/// </remarks>
		protected virtual void OnSyncEvent(SyncService syncService, SyncEventArgs e)
		{
		}

		/// <summary>
		/// Called in response to a successful synchronization, when it changes from not failing to failing, i.e. where brakes should be applied by the controller.
		/// </summary>
		protected virtual void OnSyncBeginsFailing(SyncService syncService)
		{
		}

		/// <summary>
		/// Logs out the current session.
		/// </summary>
		public async Task LogoutAsync()
		{
			var session = _currentSession;
			if (session != null)
			{
				// Try-me sessions, and sessions that never reached the server, skip the server logout call.
				if (!session.IsTryMe && ContextProvider.IsContextInitialized())
					await ContextProvider.GetCurrent().LogoutTasSession();

				// Cleared before Dispose, so handlers running during disposal see no current
				// session.
				_currentSession = null;
				LoggerManager.Insights.TrackEvent("Logout");
				session.Dispose();
			}
		}

		void Session_Disposed(object sender, EventArgs e)
		{
			((Session)sender).Disposed -= Session_Disposed;

			// Dropped without disposing, so an unfinished "Initialized" timing is never completed.
			_initializeTrack = null;
			LoggerManager.Insights.TrackEvent("SessionEnded");
			OnSessionEnded();
			_isSyncFailing = false;
		}

		/// <summary>
		/// Called after a session has ended.
		/// </summary>
		protected virtual void OnSessionEnded()
		{
		}

		/// <summary>
		/// Resolves instance of T from current container hierarchy.
		/// </summary>
		/// <param name="result">Instance of T or <c>null</c>.</param>
		/// <typeparam name="T">Class or interface type.</typeparam>
		/// <returns><c>True</c> if an instance of T could be resolved.</returns>
		public bool TryResolve<T>(out T result)
			where T : class
		{
			try
			{
				var session = CurrentSession;
				// Session containers are tried first, so session registrations take precedence
				// over app ones.
				if (session != null && session.TryResolve(out result))
					return true;

				// Unregistered types are not resolved from the app container, even ones Unity
				// could build.
				if (AppUnityContainer.IsRegistered<T>())
				{
					result = AppUnityContainer.Resolve<T>();
					return true;
				}

				result = null;
				return false;
			}
			catch (ResolutionFailedException)
			{
				// There is a case where Unity rejects service construction because circular references, so we need to make sections as defensive as possible in order to always provide initial screen.
				result = null;
				// Callers get false instead of an exception, so startup screens still get built.
				return false;
			}
		}
		
		/// <summary>
		/// Resolves instance of T from current container hierarchy.
		/// </summary>
		/// <returns>Instance of type or <c>null</c>.</returns>
		public object Resolve(Type type)
		{
			if (CurrentSession != null)
				return CurrentSession.Resolve(type);
			
			// This can throw for types Unity cannot build. It does not fall back to null.
			return AppUnityContainer.Resolve(type);
		}
		
		/// <summary>
		/// Returns an IoC-configured instance of an object.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns>The configured object.</returns>
		/// <remarks>This is meant only for objects that are created by libraries, such as Android's activities and fragments.</remarks>
		public object BuildUp(object obj)
		{
			if (CurrentSession != null)
				return CurrentSession.BuildUp(obj);
			
			var type = obj.GetType();
			return AppUnityContainer.BuildUp(type, obj);
		}

		public virtual void RequestSync()
		{
			var session = CurrentSession;
			// Does nothing when there is no session or the session has no sync service.
			if (session != null && session.TryResolve(out SyncService syncService))
				syncService.RequestSync();
		}
	}
}
