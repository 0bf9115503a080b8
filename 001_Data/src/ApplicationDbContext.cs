/*
 * Configures Entity Framework migrations for ApplicationDbContext so schema changes run only
 * through explicit migrations, never automatically dropping data.
 */
using System.Data.Entity.Migrations;

namespace Weldemex.BI.Data
{
    public class Configuration : DbMigrationsConfiguration<ApplicationDbContext> {
        public Configuration() {
            AutomaticMigrationsEnabled = false;
            AutomaticMigrationDataLossAllowed = false;
        }
    }
}
