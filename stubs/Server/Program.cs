// Stand-in for the backend server the app syncs with: starts StubServer on 127.0.0.1 with the rows of data.json.
using System;
using System.IO;
using System.Threading;

namespace WeltadorServerStub
{
    public static class Program
    {
        public const int DefaultPort = 48080;

        public static int Main(string[] args)
        {
            var port = DefaultPort;
            var portSetting = Environment.GetEnvironmentVariable("WELTADOR_STUB_PORT");
            if (!string.IsNullOrEmpty(portSetting))
                port = int.Parse(portSetting);
            var dataFile = Path.Combine(AppContext.BaseDirectory, "data.json");

            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port":
                        port = int.Parse(args[i + 1]);
                        break;
                    case "--data":
                        dataFile = args[i + 1];
                        break;
                    default:
                        Console.Error.WriteLine("usage: WeltadorServerStub [--port N] [--data file.json]");
                        return 2;
                }
            }

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            using (var server = new StubServer(DataStore.Load(dataFile), port))
            {
                server.Log = Console.WriteLine;
                server.Start();
                Console.WriteLine("Backend stand-in listening on " + server.Address + " (system id " + server.Store.SystemId + ", data " + dataFile + ")");
                stop.Wait();
            }
            return 0;
        }
    }
}
