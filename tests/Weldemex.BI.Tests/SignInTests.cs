using System.Linq;
using Microsoft.EntityFrameworkCore;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Service;
using Xunit;

namespace Weldemex.BI.Tests
{
    /// <summary> Connecting to the shared database and signing in to the web dashboard, which has no licence here. </summary>
    [Collection("desktop")]
    public class SignInTests
    {
        private readonly DesktopDatabase database;

        public SignInTests(DesktopDatabase database) => this.database = database;

        [Fact]
        public void DesktopMigrationRunsOnTheWebDatabaseAndItsViewsReadTheWebTables()
        {
            ApplicationDbContext.Migrate("2.5.0");

            using var db = ApplicationDbContext.GetInstance();
            Assert.IsType<SQLiteApplicationDbContext>(db);
            Assert.Contains("20220316084228_Initial", db.Database.GetAppliedMigrations());
            Assert.Contains("20220307111405_Initial", db.Database.GetAppliedMigrations());
            Assert.Equal("2.5.0", db.ApplicationConfiguration.Single(x => x.Key == "DESKTOP_VERSION").Value);
            Assert.Contains(db.UserQuery, u => u.UserName == "demo");
            Assert.Empty(db.Analysis);
        }

        [Fact]
        public void SignInIsRefusedForWantOfALicence()
        {
            // the web answers 403 with the licence server's refusal; the desktop keeps no session
            var ex = Assert.Throws<PermissionService.LoadPermissionException>(() => PermissionService.GetPermissionAndTeams("demo", "demo"));
            Assert.Contains("licencji", ex.Message);
            Assert.Null(AuthenticateService.IdentityCookie);
        }

        [Fact]
        public void SignInWithAWrongPasswordIsRefusedWithTheServersMessage()
        {
            var ex = Assert.Throws<PermissionService.LoadPermissionException>(() => PermissionService.GetPermissionAndTeams("demo", "zle"));
            Assert.Equal("Błędny login lub hasło.", ex.Message);
        }
    }
}
