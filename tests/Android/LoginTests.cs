using System.Linq;
using System.Threading.Tasks;
using Android.StandIn;
using Android.Widget;
using Unity;
using Weltador.Cloud.Client;
using Weltador.Mobile.MWorkOrder.Tests.Framework;
using WelriVio.Database;
using WelriVio.Framework;
using WelriVio.Framework.App;
using WelriVio.Framework.UI.Activities;
using WelriVio.Framework.UI.Dialogs;
using WelriVio.Services.Comm.TouchApps;
using WelriVio.UI.Fields;
using WelriVio.UI.Images;
using WelriVio.UI.Navigation;
using WelriVio.Utility;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Android
{
    /// <summary>The app object as the Android app makes it, with the stand-in's services in its container.</summary>
    internal sealed class AndroidTouchApp : TouchApp
    {
        public AndroidTouchApp(IUnityContainer container, IDatabaseController db, ISettings settings)
            : base(container, db, FrameworkTestHost.Logger, settings)
        {
        }

        public override string RedirectUri => "tests://app";

        /// <summary>As the app does: once the session is ready, home.</summary>
        protected override void OnSessionReady()
        {
            base.OnSessionReady();
            Resolve<ISystemNavigator>().NavigateToAppHomeAsync();
        }

        protected override Task<ChangePasswordDialogResult> ShowChangePasswordDialogAsync(string message) => ChangePasswordDialog.Show(this);

        protected override TouchAppsCommsBase CreateTouchAppsComms(bool? devScaffold) => new OfflineComms { DevMode = devScaffold ?? false };

        private T Resolve<T>() => (T)Resolve(typeof(T));

        private sealed class OfflineComms : TouchAppsCommsBase
        {
            public OfflineComms() : base(FrameworkTestHost.Logger)
            {
            }

            protected override ClientInfo GetClientInfo() => new ClientInfo { AppName = "tests" };

            protected override void PrepareActivateResource(ActivateResource resource)
            {
            }
        }
    }

    internal sealed class TestRegistration : AppRegistration
    {
        public override string Name => "Work Order tests";
        public override string AppName => "MWO";
        public override UmaImage AppLogo => null;
        public override string AuthenticationRedirectUri => "tests://app";
    }

    internal sealed class RecordingNavigator : ISystemNavigator
    {
        public int Home { get; private set; }

        public Task<bool> NavigateToLoginAsync() => Task.FromResult(true);
        public Task<bool> NavigateToSyncMonitorAsync() => Task.FromResult(true);
        public Task<bool> NavigateToAppHomeAsync() { Home++; return Task.FromResult(true); }
        public Task<bool> NavigateToAboutAsync() => Task.FromResult(true);
    }

    /// <summary>
    /// An account activated on an earlier start (the device id the server gave is in the settings),
    /// with its database on the device and "secret" as its password; the app object is the
    /// Resolver's handler, as in the app. A null device id leaves none in the settings.
    /// </summary>
    internal sealed class OfflineAccount : System.IDisposable
    {
        private readonly int _id;

        public OfflineAccount(AndroidSession device, int id, string deviceId = "42")
        {
            _id = id;
            var settings = new InMemorySettings();
            var accounts = settings.GetSubGroup("Accounts");
            accounts.Set("Ids", id.ToString());
            var stored = accounts.GetSubGroup(id.ToString());
            stored.Set("Id", id.ToString());
            stored.Set("ServiceUrl", "http://localhost:9");
            stored.Set("SystemId", "SYS1");
            stored.Set("UserName", "ALAIN");
            stored.Set("DeviceId", deviceId);
            Db = new TestDatabaseController();
            Db.DeleteDatabase(id);
            Db.CreateDatabaseForUser(id, "ALAIN", "secret");
            device.Container.RegisterInstance<ISettings>(settings);
            device.Container.RegisterInstance<IDatabaseController>(Db);
            device.Container.RegisterInstance<IDataContextProvider>(Db);
            device.Container.RegisterInstance<AppRegistration>(new TestRegistration());
            device.Container.RegisterInstance<ISystemNavigator>(Navigator);
            App = new AndroidTouchApp(device.Container, Db, settings);
            Resolver.Handler = App;
        }

        public TestDatabaseController Db { get; }
        public AndroidTouchApp App { get; }
        public RecordingNavigator Navigator { get; } = new RecordingNavigator();

        /// <summary>Logs in as the login screen does, on the UI thread.</summary>
        public void Login() => AndroidTestHost.Await(() => App.Login(App.Accounts.Single(), "secret"));

        public void Dispose()
        {
            if (App.CurrentSession != null)
                AndroidTestHost.Await(() => App.LogoutAsync());
            Db.DeleteDatabase(_id);
        }
    }

    /// <summary>On a later start, the login screen of an activated device (WelriVio.Framework.Android's Login over WelriVio.Framework's LoginFormData) refuses a wrong password, opens the session with the right one; logging out ends it.</summary>
    [Collection("Android")]
    public class LoginTests
    {
        [Fact]
        public void AWrongPasswordIsRefusedAndTheRightOneOpensTheSession()
        {
            using var device = AndroidTestHost.Start();
            using var account = new OfflineAccount(device, 7301);

            AndroidTestHost.Launch<Login>();
            Assert.True(Driver.Find("Work Order tests") != null, Screen.Describe());
            Assert.Equal("Log in", ((Button)Driver.Find("Proceed")).Text);

            TypeInField(WelriVio.Framework.Properties.Resources.Password, "wrong");
            Driver.Tap("Proceed");
            Assert.True(Driver.Find(WelriVio.Framework.Properties.Resources.LoginError) != null, Screen.Describe());
            Driver.DialogButton("positive");
            Assert.Null(account.App.CurrentSession);
            Assert.Equal(0, account.Navigator.Home);

            TypeInField(WelriVio.Framework.Properties.Resources.Password, "secret");
            Driver.Tap("Proceed");
            Assert.NotNull(account.App.CurrentSession);
            Assert.Equal("ALAIN", account.App.CurrentSession.UserName);
            Assert.Equal(1, account.Navigator.Home);

            AndroidTestHost.Await(() => account.App.LogoutAsync());
            Assert.Null(account.App.CurrentSession);
            Assert.Null(account.App.CurrentAccount);
            AndroidTestHost.AssertNoCrash();
        }

        /// <summary>On a later start of a device whose id was taken back (its database stays), the login screen connects again, it does not log in.</summary>
        [Fact]
        public void AnAccountWithoutADeviceIdIsNotLoggedInTo()
        {
            using var device = AndroidTestHost.Start();
            using var account = new OfflineAccount(device, 7321, deviceId: null);

            AndroidTestHost.Launch<Login>();
            Assert.False(account.App.Accounts.Single().IsActivated);
            Assert.Equal(WelriVio.Framework.Properties.Resources.Connect, ((Button)Driver.Find("Proceed")).Text);
            AndroidTestHost.AssertNoCrash();
        }

        /// <summary>Types into the text box of the form field with this label.</summary>
        private static void TypeInField(string label, string text)
        {
            var field = Device.Windows().Reverse().SelectMany(AllViews).OfType<FieldControl>().FirstOrDefault(f => f.Field?.Name == label);
            Assert.True(field != null, "no field " + label + ": " + Screen.Describe());
            var box = AllViews(field).OfType<EditText>().First();
            AndroidTestHost.OnUi(() =>
            {
                box.RequestFocus();
                box.Text = text;
            });
        }

        private static System.Collections.Generic.IEnumerable<global::Android.Views.View> AllViews(global::Android.Views.View view)
        {
            yield return view;
            if (view is global::Android.Views.ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                    foreach (var child in AllViews(group.GetChildAt(i)))
                        yield return child;
        }
    }
}
