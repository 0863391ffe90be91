using System;
using System.IO;
using Android.StandIn;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.App
{
    [CollectionDefinition("App", DisableParallelization = true)]
    public class AppCollection : ICollectionFixture<Phone>
    {
    }

    /// <summary>
    /// The app on the stand-in phone against stubs/Server: started once (App, Splash), logged in and
    /// through the first sync to Home; each test goes on from the work order list.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        private readonly string _data = Path.Combine(Path.GetTempPath(), "mwo-phone-" + Guid.NewGuid().ToString("N"));

        public Phone()
        {
            Server = new Backend();
        }

        /// <summary>
        /// Makes the calling test's thread the phone's UI thread; the first call starts the app and
        /// logs in.
        /// </summary>
        public void Use()
        {
            Device.Loop.Attach();
            if (FirstScreen != null)
            {
                Home();
                return;
            }
            LoginScreen = Start();
            Device.App.RegisterActivityLifecycleCallbacks(new Recorder());
            LogIn("welcome1");
            WaitFor("TabbedHomeScreen");
            FirstScreen = WaitForText("New work assignments are available");
            Driver.DialogButton("Cancel");
            Home();
        }

        /// <summary>Starts the app (App, Splash) on the phone's data, as after it was closed, and returns the login screen.</summary>
        public string Start()
        {
            Device.Loop.Send(_ => Device.Reset(), null);
            Device.DataDir = _data;
            Device.AppDirectory = Path.GetDirectoryName(typeof(Weltador.Mobile.MWorkOrder.App).Assembly.Location);
            Device.Loop.Post(() => Device.Start(typeof(Weltador.Mobile.MWorkOrder.App).Assembly), TimeSpan.Zero);
            Device.Pump();
            return WaitFor("MWOLogin");
        }

        internal Backend Server { get; }

        public string LoginScreen { get; private set; }

        /// <summary>Every activity that the app showed after the login screen, in order.</summary>
        public static List<string> Seen { get; } = new List<string>();

        public string FirstScreen { get; private set; }

        /// <summary>The password (or OpenID PIN) of the last login, which a later start logs in with.</summary>
        public string Password { get; private set; }

        public static string Activity => Device.CurrentActivity?.GetType().Name;

        public void LogIn(string password)
        {
            Type("Field_Field0", Server.Url);
            Type("Field_Field1", "MWO");
            Type("Field_Field2", "TECH1");
            Type("Field_Field3", password);
            Password = password;
            Driver.Tap("Proceed");
        }

        /// <summary>Types into the edit text of a form field (a field is found by its "Field_&lt;id&gt;" description).</summary>
        public static void Type(string field, string text)
        {
            var edit = Descendants(Driver.Find(field) ?? throw new ArgumentException("no field " + field)).OfType<EditText>().First();
            Device.Loop.Send(_ =>
            {
                edit.RequestFocus();
                edit.Text = text;
            }, null);
            Device.Pump();
        }

        private static IEnumerable<View> Descendants(View view)
        {
            yield return view;
            if (view is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                    foreach (var child in Descendants(group.GetChildAt(i)))
                        yield return child;
        }

        /// <summary>Lets the app run until the activity shows (or the time is up) and returns the screen.</summary>
        public static string WaitFor(string activity, int seconds = 60)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (Activity != activity && DateTime.UtcNow < deadline)
                Device.Loop.RunFor(TimeSpan.FromMilliseconds(100));
            Device.Pump(300);
            var screen = Screen.Describe();
            Assert.True(Activity == activity, "waiting for " + activity + ", the screen is:\n" + screen);
            return screen;
        }

        /// <summary>Lets the app run until the screen shows the text.</summary>
        public static string WaitForText(string text, int seconds = 20)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            var screen = Screen.Describe();
            while (!screen.Contains(text) && DateTime.UtcNow < deadline)
            {
                Device.Loop.RunFor(TimeSpan.FromMilliseconds(200));
                screen = Screen.Describe();
            }
            Assert.True(screen.Contains(text), "waiting for \"" + text + "\", the screen is:\n" + screen);
            return screen;
        }

        /// <summary>Back to the work order list the start opens (from the side menu when a test left another first screen).</summary>
        public static void Home()
        {
            while (Activity != "ExecutionInstanceList" && Device.Activities.Count > 1)
                Driver.Back();
            if (Activity != "ExecutionInstanceList")
                FromDrawer("My work", "ExecutionInstanceList");
        }

        /// <summary>
        /// Opens a work order from the list and taps its status buttons in turn up to the state given,
        /// unless another test already brought it there.
        /// </summary>
        public static void OpenAt(string workOrder, string state, params string[] buttons)
        {
            Driver.Tap(workOrder);
            WaitFor("ExecutionInstanceTabs");
            var reached = " - " + state + "\"";
            if (!WaitForText("\"Work task\" \"").Contains(reached))
                foreach (var button in buttons)
                {
                    WaitForText("\"" + button + "\"");
                    Driver.Tap(button);
                }
            WaitForText(reached);
        }

        /// <summary>Opens an item of the side menu, which opens on the first screen of the task.</summary>
        public static string FromDrawer(string item, string activity)
        {
            while (Device.Activities.Count > 1)
                Driver.Back();
            Driver.Menu("up");
            Driver.Menu(item);
            return WaitFor(activity);
        }

        public void Dispose()
        {
            Device.Loop.Send(_ => Device.Reset(), null);
            // The phone's data folder goes: the next test area is back on the default one.
            Device.DataDir = null;
            Server.Dispose();
            try
            {
                Directory.Delete(_data, true);
            }
            catch (IOException)
            {
            }
        }
    }

    internal sealed class Recorder : Java.Lang.Object, global::Android.App.Application.IActivityLifecycleCallbacks
    {
        public void OnActivityResumed(global::Android.App.Activity activity) => Phone.Seen.Add(activity.GetType().Name);
        public void OnActivityCreated(global::Android.App.Activity activity, global::Android.OS.Bundle savedInstanceState) { }
        public void OnActivityDestroyed(global::Android.App.Activity activity) { }
        public void OnActivityPaused(global::Android.App.Activity activity) { }
        public void OnActivitySaveInstanceState(global::Android.App.Activity activity, global::Android.OS.Bundle outState) { }
        public void OnActivityStarted(global::Android.App.Activity activity) { }
        public void OnActivityStopped(global::Android.App.Activity activity) { }
    }

    /// <summary>stubs/Server on a free port of this machine; Url is the address it prints.</summary>
    internal sealed class Backend : IDisposable
    {
        private const string ListeningPrefix = "Backend stand-in listening on ";
        private readonly Process _process;
        private readonly List<string> _requests = new List<string>();

        public Backend()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Weltador.Mobile.MWorkOrder.sln")))
                dir = dir.Parent;
            var dll = Directory.GetFiles(Path.Combine(dir.FullName, "stubs", "Server", "bin"), "WeltadorServerStub.dll", SearchOption.AllDirectories)
                .OrderByDescending(File.GetLastWriteTimeUtc).First();
            Dll = dll;
            _process = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --port 0") { RedirectStandardOutput = true, UseShellExecute = false });
            var line = _process.StandardOutput.ReadLine();
            Assert.True(line != null && line.StartsWith(ListeningPrefix, StringComparison.Ordinal), "stubs/Server did not start: " + line);
            Url = line.Substring(ListeningPrefix.Length).Split(' ')[0].TrimEnd('/');
            System.Threading.Tasks.Task.Run(() =>
            {
                for (var request = _process.StandardOutput.ReadLine(); request != null; request = _process.StandardOutput.ReadLine())
                    lock (_requests)
                        _requests.Add(request);
            });
        }

        public string Url { get; }

        /// <summary>A call to one of the server's services as another device of the user makes it (basic sign-in): GET without a body, else POST.</summary>
        public JsonNode Call(string user, string service, string body)
        {
            using var client = new HttpClient();
            using var request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, Url + "/mob/projection/v1/" + service);
            request.Headers.Add("X-WELTADORCloud-Authorization", "authenticate:MWO^" + user + "^welcome1");
            if (body != null)
                request.Content = new StringContent(body, Encoding.UTF8, "application/json");
            using var response = client.Send(request);
            response.EnsureSuccessStatusCode();
            return JsonNode.Parse(response.Content.ReadAsStream());
        }

        /// <summary>
        /// The back office assigns a copy of work order 2002 (future; without its task steps not PM) as work order 2000 + n,
        /// task 3000 + n, sent to every active device on its next sync.
        /// </summary>
        public void AssignCopyOf2002(int n)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(Path.GetDirectoryName(Dll), "..", "..", "..", "data.json")))["tables"];
            using var client = new HttpClient();
            foreach (var table in new[] { "active_work_order", "jt_task", "jt_task_resource", "mobile_work_order", "jt_execution_instance" })
                foreach (var row in data[table].AsArray().Select(x => x.AsObject()).Where(x => (int?)x["wo_no"] == 2002 || (int?)x["task_seq"] == 3002))
                {
                    var copy = JsonNode.Parse(row.ToJsonString()).AsObject();
                    foreach (var (key, value) in new Dictionary<string, JsonNode> { ["wo_no"] = 2000 + n, ["task_seq"] = 3000 + n, ["task_resource_seq"] = 30000 + n * 10, ["mobile_work_order_seq"] = n, ["resource_activity_seq"] = 4000 + n, ["objstate"] = "ASSIGNED", ["state"] = "Assigned" })
                        if (copy.ContainsKey(key))
                            copy[key] = value;
                    client.PostAsync(Url + "/stub/insert?table=" + table + "&send=true", new StringContent(copy.ToJsonString())).Result.EnsureSuccessStatusCode();
                }
        }

        /// <summary>How many requests the server has answered that start so (it prints "POST /openid/token -> 200").</summary>
        public int Count(string request)
        {
            lock (_requests)
                return _requests.Count(x => x.StartsWith(request, StringComparison.Ordinal));
        }

        public string Dll { get; }

        public void Dispose()
        {
            if (!_process.HasExited)
                _process.Kill();
            _process.Dispose();
        }
    }
}
