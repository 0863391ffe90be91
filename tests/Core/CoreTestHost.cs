/*
 * Hosts the portable app start in tests the way the phone runs it. CorePlatform puts a test
 * platform and data folder into process-wide statics. UiThread gives the app a single thread that
 * runs everything posted to it. StubServerProcess starts stubs/Server as a child process and reads
 * its URL back from the server's output. CoreApp builds the app in a Unity container, with
 * TestDouble proxies for the screens and platform services. Tests run app code through
 * UiThread.Run and wait on DataReady, SessionEnded or SyncNow, bounding each wait with Within so a
 * hung app fails the test instead of blocking it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Unity;
using Unity.Lifetime;
using Weltador.Mobile.MWorkOrder.Core.ExecutionStates;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Services;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Localisation;
using Weltador.Mobile.MWorkOrder.Tests.Bottom;
using WelriVio.Framework;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Dialogs;
using WelriVio.Services.Sync;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Xunit;
using IToastService = Weltador.Mobile.MWorkOrder.Core.Services.IToastService;

namespace Weltador.Mobile.MWorkOrder.Tests.Core
{
    /// <summary>
    /// xUnit runs this collection's tests while no other collection is running, which the
    /// process-wide platform and data folder set by CorePlatform need.
    /// </summary>
    [CollectionDefinition("Core", DisableParallelization = true)]
    public class CoreCollection
    {
    }

    /// <summary>
    /// The phone's part for the portable start: the test platform and a data folder of its own.
    /// </summary>
    internal static class CorePlatform
    {
        /// <summary>
        /// Both are static readonly, so every Install in the process puts back the same platform
        /// and folder objects rather than new ones.
        /// </summary>
        private static readonly TestPlatform Platform = new TestPlatform();
        private static readonly FolderDataSource DataSource = new FolderDataSource("mwo-core-");

        /// <summary>
        /// The data folder can be set once per process; the core tests run alone, so they put
        /// their own in place of another test area's (whose app may still hold the same files).
        /// </summary>
        public static void Install()
        {
            PlatformServices.Provider = Platform;
            // The private static field is written by reflection, which gets past the set-once
            // rule; if the field name no longer matches, GetField returns null and this line
            // throws NullReferenceException.
            typeof(DataSourceHelper).GetField("g_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, DataSource);
        }
    }

    /// <summary>
    /// The app's UI thread: one thread running what is posted to it, so the app's UI-thread
    /// callbacks and event subscribers run as on the phone.
    /// </summary>
    internal sealed class UiThread : SynchronizationContext, IDisposable
    {
        /// <summary>
        /// Holds the work posted for the UI thread. GetConsumingEnumerable blocks while the queue
        /// is empty and ends once adding is completed and every queued action has run.
        /// </summary>
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

        public UiThread()
        {
            // This is a background thread, so the test process can exit even if Dispose is never
            // called.
            new Thread(() =>
            {
                // The thread sets this object as its own context, so awaits inside posted work
                // resume through Post on this same thread.
                SetSynchronizationContext(this);
                foreach (var action in _queue.GetConsumingEnumerable())
                {
                    // An exception from one action goes into Errors and the loop carries on, so
                    // one failing callback does not stop the thread.
                    try { action(); }
                    catch (Exception ex) { Errors.Add(ex); }
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Collects exceptions thrown by posted actions; they never reach the test's own await, so
        /// a test checks them here.
        /// </summary>
        public ConcurrentBag<Exception> Errors { get; } = new ConcurrentBag<Exception>();

        public override void Post(SendOrPostCallback d, object state)
        {
            // What the app still posts after the test ended is dropped.
            if (!_queue.IsAddingCompleted)
                _queue.TryAdd(() => d(state));
        }

        /// <summary>
        /// Runs async work on the UI thread and hands its result or exception back as a task the
        /// test can await from any thread.
        /// </summary>
        public Task<T> Run<T>(Func<Task<T>> work)
        {
            // RunContinuationsAsynchronously keeps the test code awaiting this task from running
            // on the UI thread when SetResult is called there.
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The async lambda starts on the UI thread, and every await in work resumes there too,
            // because the thread's context is this object.
            Post(async _ =>
            {
                try { done.SetResult(await work()); }
                catch (Exception ex) { done.SetException(ex); }
            }, null);
            return done.Task;
        }

        /// <summary>
        /// The non-generic form wraps the work into the generic one, with a dummy true result.
        /// </summary>
        public Task Run(Func<Task> work) => Run(async () => { await work(); return true; });

        /// <summary>
        /// Completing the queue lets the thread's loop finish what is already queued and then end.
        /// </summary>
        public void Dispose() => _queue.CompleteAdding();
    }

    /// <summary>
    /// stubs/Server as its own process on a free port of 127.0.0.1.
    /// </summary>
    internal sealed class StubServerProcess : IDisposable
    {
        /// <summary>
        /// The server writes a line starting with this text to standard output once it listens; the
        /// URL follows the prefix.
        /// </summary>
        private const string ListeningPrefix = "Backend stand-in listening on ";
        private readonly Process _process;

        public StubServerProcess()
        {
            var dll = FindServerDll();
            // Port 0 asks the server to take a free port; the actual port is learned from its
            // output below.
            _process = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --port 0")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            });
            // The deadline is checked only between lines, because ReadLine blocks until the server
            // writes a line or closes its output.
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (Url == null && DateTime.UtcNow < deadline)
            {
                var line = _process.StandardOutput.ReadLine();
                // Null means the server closed standard output, so no listening line will come.
                if (line == null)
                    break;
                // The URL is the text after the prefix up to the first space, with any trailing
                // slash removed; a line made of the prefix plus "X/ more" gives "X".
                if (line.StartsWith(ListeningPrefix, StringComparison.Ordinal))
                    Url = line.Substring(ListeningPrefix.Length).Split(' ')[0].TrimEnd('/');
            }
            // On failure, the server's standard error is read to its end and put into the failure
            // message.
            if (Url == null)
                Assert.Fail("stubs/Server did not start: " + _process.StandardError.ReadToEnd());
            // Reads the rest of standard output in the background so the server is not held up by
            // a full output pipe; the task is never awaited.
            _process.StandardOutput.ReadToEndAsync();
        }

        public string Url { get; }

        /// <summary>
        /// Posts to the server's deactivate endpoint for the device id; a non-success status makes
        /// EnsureSuccessStatusCode throw.
        /// </summary>
        public async Task DeactivateDevice(int deviceId)
        {
            using (var client = new System.Net.Http.HttpClient())
            {
                var response = await client.PostAsync(Url + "/stub/deactivate?deviceId=" + deviceId, null);
                response.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// Posts the JSON text as the body to the server's insert endpoint for the named table; a
        /// non-success status makes the call throw.
        /// </summary>
        public async Task InsertRow(string table, string json)
        {
            using (var client = new System.Net.Http.HttpClient())
            {
                var response = await client.PostAsync(Url + "/stub/insert?table=" + table, new System.Net.Http.StringContent(json));
                response.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// Walks up from the test's output folder to the first folder that holds the solution file,
        /// then looks for the server dll under stubs/Server/bin.
        /// </summary>
        private static string FindServerDll()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Weltador.Mobile.MWorkOrder.sln")))
                dir = dir.Parent;
            Assert.True(dir != null, "repository root not found");
            // Searches every subfolder of bin and orders the hits newest first, so the
            // configuration built last is used; FirstOrDefault gives null when there is none.
            var dll = Directory.GetFiles(Path.Combine(dir.FullName, "stubs", "Server", "bin"), "WeltadorServerStub.dll", SearchOption.AllDirectories)
                .OrderByDescending(File.GetLastWriteTimeUtc).FirstOrDefault();
            Assert.True(dll != null, "build stubs/Server first");
            return dll;
        }

        /// <summary>
        /// Kills the server only if it is still running, then releases the process object.
        /// </summary>
        public void Dispose()
        {
            if (!_process.HasExited)
                _process.Kill();
            _process.Dispose();
        }
    }

    /// <summary>
    /// Answers every call of the interface with its default result (true for a bool task) and
    /// keeps the calls; the platform's dialogs, navigation and file pickers in a test.
    /// </summary>
    public class TestDouble<T> : DispatchProxy
    {
        /// <summary>
        /// Records each call's method name and arguments in call order; Invoke adds to the list
        /// while holding a lock on the list itself.
        /// </summary>
        public List<(string Name, object[] Args)> Calls { get; } = new List<(string, object[])>();

        /// <summary>
        /// DispatchProxy.Create builds a runtime class that implements T and routes every call to
        /// Invoke; T must be an interface.
        /// </summary>
        public static T Create() => DispatchProxy.Create<T, TestDouble<T>>();

        /// <summary>
        /// Casts a proxy made by Create back to its double so a test can read Calls; any other
        /// object makes the cast throw.
        /// </summary>
        public static TestDouble<T> Of(T proxy) => (TestDouble<T>)(object)proxy;

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            lock (Calls)
                Calls.Add((targetMethod.Name, args));
            var type = targetMethod.ReturnType;
            if (type == typeof(Task))
                return Task.CompletedTask;
            // For Task<X>, the result is true when X is bool and null otherwise.
            // Task.FromResult<X> is called through reflection because X is only known at run time,
            // and a null argument becomes X's default when X is a value type.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
            {
                var result = type.GetGenericArguments()[0] == typeof(bool) ? (object)true : null;
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(type.GetGenericArguments()[0]).Invoke(null, new[] { result });
            }
            // Plain bool methods also answer true; other value types get a default instance and
            // reference types get null.
            return type == typeof(bool) ? (object)true : type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }

    /// <summary>
    /// The platform app of the portable start, as the phone's app builds it, with test doubles for
    /// the screens.
    /// </summary>
    internal sealed class CoreApp : MWOApplicationBase
    {
        /// <summary>
        /// Completes on the first SyncProcessEnded event and stays completed.
        /// </summary>
        private TaskCompletionSource<bool> _dataReady = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        private readonly TaskCompletionSource<bool> _sessionEnded = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        /// <summary>
        /// Holds the task handed out by the latest SyncNow until a sync starts.
        /// </summary>
        private TaskCompletionSource<bool> _syncRequested;
        /// <summary>
        /// Holds the request that was pending when the current sync started; that sync's SyncEnded
        /// completes it.
        /// </summary>
        private TaskCompletionSource<bool> _syncRunning;

        public CoreApp(IUnityContainer container, IAppDatabaseController db, ILogger logger, ILoggerManager loggerManager, ISettings appSettings)
            : base(container, db, logger, loggerManager, appSettings)
        {
        }

        /// <summary>
        /// Registers the logger, perf logger, settings, a local-storage double, the database
        /// controller and the given dialogs before CoreApp is resolved, because Unity fills
        /// CoreApp's constructor from them.
        /// </summary>
        public static CoreApp Create(ISettings settings, IDialogService dialogs)
        {
            IUnityContainer container = new UnityContainer();
            var logger = WelriVio.Utility.LoggerManager.Instance.Logger;
            container.RegisterInstance(logger);
            container.RegisterInstance<ILoggerManager>(WelriVio.Utility.LoggerManager.Instance);
            container.RegisterInstance<IPerfLogger>(new LoggerPerfLogger(logger));
            container.RegisterInstance(settings);
            container.RegisterInstance<ILocalStorage>(TestDouble<ILocalStorage>.Create());
            // One controller instance is registered as app database, plain database controller and
            // data-context provider, so all three resolve to the same object.
            IAppDatabaseController db = new AppDatabaseController(logger, new LocalisedStrings());
            container.RegisterInstance(db);
            container.RegisterInstance<IDatabaseController>(db);
            container.RegisterInstance<IDataContextProvider>(db);
            container.RegisterInstance(dialogs);
            // CoreApp is registered as a singleton held by the container, so Resolve constructs it
            // with its dependencies and every later resolve of IMWOApplication returns that same
            // app.
            container.RegisterType<IMWOApplication, CoreApp>(new ContainerControlledLifetimeManager());
            var app = (CoreApp)container.Resolve<IMWOApplication>();
            // The new app becomes the process-wide resolver handler, in place of whatever an
            // earlier test set.
            Resolver.Handler = app;
            return app;
        }

        public Task DataReady => _dataReady.Task;

        public Task SessionEnded => _sessionEnded.Task;

        /// <summary>
        /// Asks for a sync on the UI thread and ends with the first sync that starts after it.
        /// </summary>
        public Task SyncNow()
        {
            // A new request replaces any pending one that has not yet been moved to _syncRunning.
            _syncRequested = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The request is in place before RequestSync, so the SyncStarted it causes finds it.
            RequestSync();
            return _syncRequested.Task;
        }

        protected override void OnRegisterInitializedDependencies(IUnityContainer initializedContainer)
        {
            // These are registered before the base call, so a base registration of the same type
            // would win over them; the registrations after the base call win over the base's.
            initializedContainer.RegisterInstance(TestDouble<IPictureHandler>.Create());
            initializedContainer.RegisterInstance(TestDouble<IDocumentHandler>.Create());
            base.OnRegisterInitializedDependencies(initializedContainer);
            // UiController is one instance per container, while ExecutionState below is created
            // anew on every resolve.
            initializedContainer.RegisterType<IUiController, UiController>(new ContainerControlledLifetimeManager());
            initializedContainer.RegisterInstance(TestDouble<WelriVio.UI.Services.ILookupService>.Create());
            initializedContainer.RegisterInstance(TestDouble<IAppNavigationService>.Create());
            initializedContainer.RegisterInstance(TestDouble<IWizardDialogService>.Create());
            initializedContainer.RegisterInstance(TestDouble<IToastService>.Create());
            initializedContainer.RegisterType<IExecutionState, ExecutionState>(new TransientLifetimeManager());
        }

        /// <summary>
        /// A pending SyncNow request moves to running at SyncStarted and completes at SyncEnded. If
        /// SyncNow is called while sync A runs, A's SyncEnded leaves the request pending; the next
        /// sync picks it up at its start and completes it when it ends.
        /// </summary>
        protected override void OnSyncEvent(SyncService syncService, SyncEventArgs e)
        {
            // The base handles the event before any waiting task is completed.
            base.OnSyncEvent(syncService, e);
            // Only the first SyncProcessEnded counts; TrySetResult ignores the later ones.
            if (e.EventType == SyncEventType.SyncProcessEnded)
                _dataReady.TrySetResult(true);
            if (e.EventType == SyncEventType.SyncStarted && _syncRequested != null)
            {
                _syncRunning = _syncRequested;
                _syncRequested = null;
            }
            if (e.EventType == SyncEventType.SyncEnded)
                _syncRunning?.TrySetResult(true);
        }

        protected override void OnSessionEnded()
        {
            base.OnSessionEnded();
            // The base handling runs first, so the session has been ended by the app before
            // SessionEnded completes.
            _sessionEnded.TrySetResult(true);
        }

        /// <summary>
        /// Answers a change-password prompt with the enum's default value, without showing
        /// anything.
        /// </summary>
        protected override Task<ChangePasswordDialogResult> ShowChangePasswordDialogAsync(string message) => Task.FromResult(default(ChangePasswordDialogResult));

        public override Task ExportDatabase() => Task.CompletedTask;

        protected override void OnSaveCurrentLocation(string info)
        {
        }
    }

    internal static class TaskExtensions
    {
        /// <summary>
        /// Fails with "&lt;what&gt; did not happen within N s" when the delay finishes first; for
        /// example, Within(5, "sync") on a task that never ends fails after 5 s. Otherwise awaiting
        /// the task rethrows its exception if it faulted.
        /// </summary>
        public static async Task Within(this Task task, int seconds, string what)
        {
            Assert.True(await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(seconds))) == task, what + " did not happen within " + seconds + " s");
            await task;
        }
    }
}
