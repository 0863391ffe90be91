using System.Linq;
using WelriVio.Data.Sync;
using WelriVio.Framework;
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
        public void UserDatabaseOpensWithItsPasswordOnly()
        {
            var db = new TestDatabaseController();
            db.DeleteDatabase(7101);
            db.CreateDatabaseForUser(7101, "ALAIN", "secret");
            Assert.True(db.DoesDatabaseExist(7101));

            Assert.False(db.Login(7101, "ALAIN", "wrong"));
            Assert.Equal(-1, db.ConnectedDatabaseId);
            Assert.False(db.Login(7101, "OTHER", "secret"));

            Assert.True(db.Login(7101, "ALAIN", "secret"));
            Assert.Equal(7101, db.ConnectedDatabaseId);
            var info = db.CreateDataContext().DatabaseInfos.Single();
            Assert.Equal("ALAIN", info.ActivatedUser);
            Assert.Equal(InitializeStatus.ReadyForFirstTime, new SyncDataHandler(FrameworkTestHost.Logger, db).GetInitializeStatus());

            db.ChangePassword("other");
            db.Disconnect();
            Assert.False(db.Login(7101, "ALAIN", "secret"));
            Assert.True(db.Login(7101, "ALAIN", "other"));
            db.DeleteDatabase(7101);
            Assert.False(db.DoesDatabaseExist(7101));
        }
    }
}
