/*
 * Checks that after ChangePassword the user database opens with the new password only, using a
 * database under a fixed id that is deleted before and after the test.
 */
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Framework
{
    [Collection("Framework")]
    public class DatabaseLoginTests
    {
        public DatabaseLoginTests()
        {
            FrameworkTestHost.EnsurePlatform();
        }

        [Fact]
        public void AChangedPasswordOpensTheUserDatabase_AndTheOldOneNoLonger()
        {
            var db = new TestDatabaseController();
            db.DeleteDatabase(7101);
            db.CreateDatabaseForUser(7101, "ALAIN", "secret");
            Assert.True(db.Login(7101, "ALAIN", "secret"));

            db.ChangePassword("other");
            // Disconnecting ends the session, so the logins below open the database anew.
            db.Disconnect();

            Assert.False(db.Login(7101, "ALAIN", "secret"));
            Assert.True(db.Login(7101, "ALAIN", "other"));
            db.DeleteDatabase(7101);
        }
    }
}
