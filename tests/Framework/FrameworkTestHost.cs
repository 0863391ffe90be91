/*
 * Gives framework tests a shared platform setup, a database controller over the framework's data
 * context, and a TouchApp that builds its own comms subclass. EnsurePlatform can be called from
 * any test constructor. Its lock keeps collections running in parallel from setting up the folder
 * and the platform at the same time.
 */
using System;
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
                Bottom.FolderDataSource.Ensure();
                Bottom.TestPlatform.Ensure();
            }
        }

        public static ILogger Logger => LoggerManager.Instance.Logger;
    }

    internal sealed class TestDatabaseController : DatabaseController<WelriVio.AppData.Model.FwDataContext>
    {
        public TestDatabaseController() : base(FrameworkTestHost.Logger, null)
        {
        }

        protected override WelriVio.AppData.Model.FwDataContext OnCreateDataContext(DbInternal dbInternal) => new WelriVio.AppData.Model.FwDataContext(dbInternal);
        protected override string GetAppVersion() => "1.0";
        protected override string GetSchemaVersion() => "1";
        /// <summary>
        /// Hashes the password's UTF-8 bytes with SHA-256 and Base64-encodes the digest, so the
        /// same password always gives the same hash.
        /// </summary>
        protected override string HashPassword(string password) => Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(password)));
    }

    internal sealed class TestTouchApp : TouchApp
    {
        public TestTouchApp(IDatabaseController db, ISettings settings)
            : base(new UnityContainer(), db, FrameworkTestHost.Logger, settings)
        {
        }

        public override string RedirectUri => "tests://app";

        /// <summary>
        /// Every request to change the password is answered with Cancel.
        /// </summary>
        protected override Task<ChangePasswordDialogResult> ShowChangePasswordDialogAsync(string message) => Task.FromResult(ChangePasswordDialogResult.Cancel);

        /// <summary>
        /// A null devScaffold gives DevMode false.
        /// </summary>
        protected override TouchAppsCommsBase CreateTouchAppsComms(bool? devScaffold) => new OfflineComms { DevMode = devScaffold ?? false };

        private sealed class OfflineComms : TouchAppsCommsBase
        {
            public OfflineComms() : base(FrameworkTestHost.Logger)
            {
            }

            /// <summary>
            /// Identifies the client with a fixed app name; activation resources are left unchanged
            /// below.
            /// </summary>
            protected override ClientInfo GetClientInfo() => new ClientInfo { AppName = "tests" };

            protected override void PrepareActivateResource(ActivateResource resource)
            {
            }
        }
    }
}
