using System.Linq;
using Microsoft.EntityFrameworkCore;
using Weldemex.BI.Data;
using Xunit;

namespace Weldemex.BI.Tests
{
    /// <summary> Connecting to the shared database that the web dashboard made. </summary>
    [Collection("desktop")]
    public class SignInTests
    {
        private readonly DesktopDatabase database;

        public SignInTests(DesktopDatabase database) => this.database = database;

        [Fact]
        public void DesktopMigrationRunsOnTheWebDatabaseAndItsViewsReadTheWebTables()
        {
            // Migrate runs the desktop migrations on the database the web has already created, and
            // records the version it is given.
            ApplicationDbContext.Migrate("2.5.0");

            using var db = ApplicationDbContext.GetInstance();
            Assert.IsType<SQLiteApplicationDbContext>(db);
            // Both initial migrations must be listed in one history, showing the web's and the
            // desktop's migrations share the database.
            Assert.Contains("20220316084228_Initial", db.Database.GetAppliedMigrations());
            Assert.Contains("20220307111405_Initial", db.Database.GetAppliedMigrations());
            Assert.Equal("2.5.0", db.ApplicationConfiguration.Single(x => x.Key == "DESKTOP_VERSION").Value);
            // The user "demo" lives in the web's tables, so finding it here proves UserQuery reads
            // them.
            Assert.Contains(db.UserQuery, u => u.UserName == "demo");
            // the desktop's own tables are there (other test classes may already have filled them)
            Assert.NotNull(db.Analysis.ToList());
        }
    }
}
