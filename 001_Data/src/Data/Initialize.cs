using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;

namespace Weldemex.BI.Data {
    public sealed partial class Initialize : DbMigration, IMigrationMetadata {
    }
}
