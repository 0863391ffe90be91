using Android.StandIn;
using Unity;
using WelriVio.Framework.UI.Activities;
using WelriVio.Utility;
using Xunit;
using UiResources = WelriVio.UI.Properties.Resources;

namespace Weltador.Mobile.MWorkOrder.Tests.Android
{
    /// <summary>Job 20: the settings screen shows the account and saves the logging level it offers.</summary>
    [Collection("Android")]
    public class SettingsTests
    {
        [Fact]
        public void TheSettingsShowTheAccountAndSaveTheLoggingLevel()
        {
            using var device = AndroidTestHost.Start();
            using var account = new OfflineAccount(device, 7305);
            var loggerManager = LoggerManager.Instance;
            var level = loggerManager.LoggingLevel;
            loggerManager.LoggingLevel = MessageType.Error;
            device.Container.RegisterInstance<ILoggerManager>(loggerManager);
            account.Login();
            try
            {
                AndroidTestHost.Launch<Settings>();
                Assert.True(Driver.Find("ALAIN (http://localhost:9)") != null, Screen.Describe());

                Driver.Tap(UiResources.Error);
                Driver.Pick("dialog", 0);
                Driver.Menu(UiResources.Save);

                Assert.Equal(MessageType.Debug, loggerManager.LoggingLevel);
                Assert.NotNull(Driver.Find(UiResources.Debug));
                AndroidTestHost.AssertNoCrash();
            }
            finally
            {
                loggerManager.LoggingLevel = level;
            }
        }
    }
}
