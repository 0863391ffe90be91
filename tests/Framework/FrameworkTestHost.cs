using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Unity;
using Weltador.Cloud.Client;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Framework;
using WelriVio.Framework.UI.Dialogs;
using WelriVio.Services.Comm.TouchApps;
using WelriVio.Utility;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Framework
{
    [CollectionDefinition("Framework", DisableParallelization = true)]
    public class FrameworkCollection
    {
    }

    /// <summary>
    /// What the platform app gives the framework: a data folder, device details, a logger.
    /// </summary>
    internal static class FrameworkTestHost
    {
        private static readonly object Lock = new object();

        public static void EnsurePlatform()
        {
            lock (Lock)
            {
                try { _ = DataSourceHelper.Instance; }
                catch (InvalidOperationException) { DataSourceHelper.Instance = new FolderDataSource(Path.Combine(Path.GetTempPath(), "mwo-tests-" + Guid.NewGuid().ToString("N"))); }
                Bottom.TestPlatform.Ensure();
            }
        }

        public static ILogger Logger => LoggerManager.Instance.Logger;

        private sealed class FolderDataSource : IDataSourceHelper
        {
            private readonly string _root;

            public FolderDataSource(string root)
            {
                _root = root;
                Directory.CreateDirectory(root);
            }

            public string GetTemporyDir() => _root;
            public bool FileExists(string value) => File.Exists(GetPath(value));
            public Task DeleteFileAsync(string value) { File.Delete(GetPath(value)); return Task.CompletedTask; }
            public string Normalise(string value) => value;
            public string GetPath(string value) => Path.Combine(_root, value);
        }
    }

    internal sealed class TestDatabaseController : DatabaseController<WelriVio.AppData.Model.FwDataContext>
    {
        public TestDatabaseController() : base(FrameworkTestHost.Logger, null)
        {
        }

        protected override WelriVio.AppData.Model.FwDataContext OnCreateDataContext(DbInternal dbInternal) => new WelriVio.AppData.Model.FwDataContext(dbInternal);
        protected override string GetAppVersion() => "1.0";
        protected override string GetSchemaVersion() => "1";
        protected override string HashPassword(string password) => Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(password)));
    }

    internal sealed class TestTouchApp : TouchApp
    {
        public TestTouchApp(IDatabaseController db, ISettings settings)
            : base(new UnityContainer(), db, FrameworkTestHost.Logger, settings)
        {
        }

        public override string RedirectUri => "tests://app";

        protected override Task<ChangePasswordDialogResult> ShowChangePasswordDialogAsync(string message) => Task.FromResult(ChangePasswordDialogResult.Cancel);

        protected override TouchAppsCommsBase CreateTouchAppsComms(bool? devScaffold) => new OfflineComms { DevMode = devScaffold ?? false };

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
}
