using System;
using Android.App;
using Android.Content;
using Android.StandIn;
using Unity;
using WelriVio.Framework;
using WelriVio.UI.Controls;
using WelriVio.UI.Dialogs;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Android
{
    /// <summary>
    /// The Android stand-in is one device for the whole process, so these tests run one at a time.
    /// </summary>
    [CollectionDefinition("Android", DisableParallelization = true)]
    public class AndroidCollection
    {
    }

    /// <summary>
    /// What the app's start gives the framework screens: a container behind Resolver with the
    /// activity, theme, dialog and navigation services of WelriVio.UI.Android.
    /// </summary>
    internal static class AndroidTestHost
    {
        /// <summary>
        /// A fresh device with the Android platform services; disposing puts back the platform the
        /// other tests use (the data source helper, set once per process, stays whichever came first).
        /// </summary>
        public static AndroidSession Start()
        {
            var session = new AndroidSession();
            // The test's thread is the device's UI thread: what the screens post runs when the
            // test pumps (Device.Pump, and every Driver call).
            Device.Loop.Attach();
            OnUi(Device.Reset);
            PlatformServicesAndroid.Initialize();
            var container = session.Container;
            Resolver.Handler = new ContainerResolver(container);
            var application = (Application)Application.Context;
            var activityService = new ActivityService(application);
            container.RegisterInstance<IActivityService>(activityService);
            container.RegisterInstance<IThemeService>(new ThemeService());
            container.RegisterInstance<IDialogService>(new DialogService(activityService));
            container.RegisterInstance<INavigationService>(new NavigationService(application));
            return session;
        }

        /// <summary>Starts an activity as the launcher would (a new task) and returns it once shown.</summary>
        public static T Launch<T>() where T : Activity
        {
            OnUi(() =>
            {
                var intent = new Intent(Application.Context, typeof(T));
                intent.AddFlags(ActivityFlags.NewTask);
                Application.Context.StartActivity(intent);
            });
            return Assert.IsType<T>(Device.CurrentActivity);
        }

        public static void OnUi(Action action)
        {
            Device.Loop.Send(_ => action(), null);
            Device.Pump();
        }

        public static T OnUi<T>(Func<T> func)
        {
            var result = default(T);
            OnUi(() => { result = func(); });
            return result;
        }

        /// <summary>Runs the work on the UI thread and pumps until it is done (at most 20 s).</summary>
        public static void Await(Func<System.Threading.Tasks.Task> work)
        {
            System.Threading.Tasks.Task task = null;
            OnUi(() => { task = work(); });
            var end = DateTime.UtcNow.AddSeconds(20);
            while (!task.IsCompleted && DateTime.UtcNow < end)
                Device.Pump(20, 1000);
            Assert.True(task.IsCompleted, "still running after 20 s");
            task.GetAwaiter().GetResult();
        }

        /// <summary>No screen crashed (exceptions on the UI loop land here).</summary>
        public static void AssertNoCrash()
        {
            Assert.True(Device.Crashes.Count == 0, string.Join(Environment.NewLine, Device.Crashes));
        }

        private sealed class ContainerResolver : IResolver
        {
            private readonly IUnityContainer _container;

            public ContainerResolver(IUnityContainer container)
            {
                _container = container;
            }

            public bool TryResolve<T>(out T result) where T : class
            {
                result = _container.IsRegistered<T>() ? _container.Resolve<T>() : null;
                return result != null;
            }

            public object Resolve(Type type) => _container.Resolve(type);

            public object BuildUp(object obj) => _container.BuildUp(obj.GetType(), obj);
        }
    }

    internal sealed class AndroidSession : IDisposable
    {
        private readonly IPlatformServices _platform;

        public AndroidSession()
        {
            try { _platform = PlatformServices.Provider; } catch (InvalidOperationException) { }
        }

        public UnityContainer Container { get; } = new UnityContainer();

        public void Dispose()
        {
            AndroidTestHost.OnUi(Device.Reset);
            Resolver.Handler = null;
            PlatformServices.Provider = _platform;

        }
    }

    /// <summary>A plain screen of the app to start others from (the one the launcher starts).</summary>
    [Activity(Label = "Host", MainLauncher = true)]
    public class HostActivity : UmaActivity
    {
        public override bool ShowNavigationMenu => false;

        protected override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(new global::Android.Widget.TextView(this) { Text = "Host screen" });
        }
    }
}
