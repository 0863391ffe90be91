// Stand-in for the phone: loads an app built against stubs/Android, starts it, and takes typed commands (one per line) for its screen.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using System.Text;
using System.Threading;
using Android.StandIn;

namespace AndroidHost
{
	public static class Program
	{
		private const string Help = @"commands (one per line; a target is a view's id name, its text, or name@2 for the second match; quote targets with spaces):
  show                      the screen: activity, views with ids and texts, list rows, dialogs, toasts, menus
  tap <target>              tap a view (a list row's text taps the row; a tab's text selects it)
  longpress <target>        long-press a view (context menus)
  type <target> <text>      type into a field (replaces its text); also a date (yyyy-MM-dd), time (HH:mm), slider value, search
  enter <target>            the keyboard's action key on a field
  pick <target> <row>       pick row N (from 0) of a list, spinner, pager or tabs; 'pick dialog N' for a dialog's list
  check <target> [on|off]   set a check box, switch or radio button
  back                      the back key
  menu                      list the menu items; menu <item> picks one (by title or id); 'menu up' is the navigation button
  dialog <button>           a button of the open dialog (its text, or positive/negative/neutral), or a snackbar's action
  wait [seconds]            let the app run (until idle, or for the given seconds)
  push [key=value ...]      a push message with these data values reaches the app's messaging service
  notification <title>      tap a shown notification (by its title or text): it opens what it was made to open
  file <path>               the next outside picker (documents, gallery) the app opens hands back this file
  quit";

		public static int Main(string[] args)
		{
			string app = null;
			string data = Path.Combine(Environment.CurrentDirectory, "android-data");
			var log = false;
			for (var i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--data":
						data = args[++i];
						break;
					case "--log":
						log = true;
						break;
					case "-h":
					case "--help":
						Console.WriteLine("usage: AndroidHost <app assembly path or name> [--data <dir>] [--log]");
						Console.WriteLine(Help);
						return 0;
					default:
						app = args[i];
						break;
				}
			}
			if (app == null)
			{
				Console.Error.WriteLine("usage: AndroidHost <app assembly path or name> [--data <dir>] [--log]");
				return 2;
			}
			var path = Locate(app);
			if (path == null)
			{
				Console.Error.WriteLine("app assembly not found: " + app);
				return 2;
			}
			var appDir = Path.GetDirectoryName(path);
			AssemblyLoadContext.Default.Resolving += (context, name) =>
			{
				var candidate = Path.Combine(appDir, name.Name + ".dll");
				return File.Exists(candidate) ? context.LoadFromAssemblyPath(candidate) : null;
			};
			// Native libraries of the app's packages sit under runtimes/<os>-<arch>/native, as they would in an APK's lib folder.
			var native = Path.Combine(appDir, "runtimes", (OperatingSystem.IsWindows() ? "win" : OperatingSystem.IsMacOS() ? "osx" : "linux") + "-" + RuntimeInformation.ProcessArchitecture.ToString().ToLowerInvariant(), "native");
			AssemblyLoadContext.Default.ResolvingUnmanagedDll += (assembly, name) =>
			{
				foreach (var file in new[] { name, "lib" + name + ".so", name + ".dll", "lib" + name + ".dylib" })
					if (NativeLibrary.TryLoad(Path.Combine(native, file), out var handle))
						return handle;
				return IntPtr.Zero;
			};
			Device.DataDir = Path.GetFullPath(data);
			Directory.CreateDirectory(Device.DataDir);
			Device.AppDirectory = appDir;
			if (log)
				Android.Util.Log.Sink = line => Console.Error.WriteLine(line);

			Device.Loop.Attach();
			var assembly = AssemblyLoadContext.Default.LoadFromAssemblyPath(path);
			Device.Loop.Post(() => Device.Start(assembly), TimeSpan.Zero);
			Device.Pump();
			Console.Write(Screen.Describe());

			var lines = new BlockingCollection<string>();
			var reader = new Thread(() =>
			{
				string line;
				while ((line = Console.In.ReadLine()) != null)
					lines.Add(line);
				lines.CompleteAdding();
			}) { IsBackground = true };
			reader.Start();

			while (!lines.IsCompleted)
			{
				if (!lines.TryTake(out var line, 20))
				{
					Device.Loop.RunPending();
					continue;
				}
				if (string.IsNullOrWhiteSpace(line) || line.TrimStart().StartsWith("#", StringComparison.Ordinal))
					continue;
				if (!Execute(line.Trim()))
					break;
				Console.Out.Flush();
			}
			return 0;
		}

		private static string Locate(string app)
		{
			foreach (var candidate in new[] { app, app + ".dll", Path.Combine(AppContext.BaseDirectory, app + ".dll") })
				if (File.Exists(candidate))
					return Path.GetFullPath(candidate);
			return null;
		}

		/// <summary>Runs one command; false on quit.</summary>
		private static bool Execute(string line)
		{
			var words = Split(line);
			var command = words[0].ToLowerInvariant();
			string Arg(int i) => i < words.Count ? words[i] : throw new ArgumentException(command + ": missing argument");
			try
			{
				switch (command)
				{
					case "quit":
					case "exit":
						return false;
					case "help":
						Console.WriteLine(Help);
						return true;
					case "show":
						Console.Write(Screen.Describe());
						return true;
					case "tap":
						Driver.Tap(Arg(1));
						break;
					case "longpress":
						Driver.LongPress(Arg(1));
						break;
					case "type":
						Driver.Type(Arg(1), string.Join(" ", words.Skip(2)));
						break;
					case "enter":
						Driver.Enter(Arg(1));
						break;
					case "pick":
						Driver.Pick(Arg(1), int.Parse(Arg(2)));
						break;
					case "check":
						Driver.Check(Arg(1), words.Count < 3 || !string.Equals(words[2], "off", StringComparison.OrdinalIgnoreCase));
						break;
					case "back":
						Driver.Back();
						break;
					case "menu":
						if (words.Count == 1)
						{
							Device.Pump();
							var items = Driver.CurrentMenuItems();
							Console.WriteLine(items.Count == 0 ? "(no menu)" : string.Join(Environment.NewLine, items.Select(i => "  " + i.TitleFormatted + (i.IsEnabled ? "" : " (disabled)"))));
							return true;
						}
						Driver.Menu(string.Join(" ", words.Skip(1)));
						break;
					case "dialog":
						Driver.DialogButton(string.Join(" ", words.Skip(1)));
						break;
					case "push":
						if (!Push.Deliver(words.Skip(1).Select(w => w.Split('=', 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "")))
							Console.WriteLine("(the app has no messaging service)");
						break;
					case "notification":
						Driver.TapNotification(string.Join(" ", words.Skip(1)));
						break;
					case "file":
						Device.PickedFiles.Enqueue(Path.GetFullPath(string.Join(" ", words.Skip(1))));
						break;
					case "wait":
						if (words.Count > 1)
							Device.Loop.RunFor(TimeSpan.FromSeconds(double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)));
						Device.Pump(500, 60000);
						break;
					default:
						Console.WriteLine("unknown command: " + command + " (help lists them)");
						return true;
				}
				Console.WriteLine("ok");
			}
			catch (Exception e) when (!(e is OutOfMemoryException))
			{
				Console.WriteLine("error: " + e.Message);
			}
			foreach (var crash in Device.Crashes)
				Console.WriteLine("crash: " + crash.GetType().FullName + ": " + crash.Message + Environment.NewLine + crash.StackTrace);
			Device.Crashes.Clear();
			if (Device.AppClosed)
				Console.WriteLine("(app closed)");
			return true;
		}

		/// <summary>Words split on spaces; "double quotes" keep spaces.</summary>
		private static List<string> Split(string line)
		{
			var words = new List<string>();
			var sb = new StringBuilder();
			var quoted = false;
			foreach (var c in line)
			{
				if (c == '"')
					quoted = !quoted;
				else if (c == ' ' && !quoted)
				{
					if (sb.Length > 0)
						words.Add(sb.ToString());
					sb.Clear();
				}
				else
					sb.Append(c);
			}
			if (sb.Length > 0)
				words.Add(sb.ToString());
			return words;
		}
	}
}
