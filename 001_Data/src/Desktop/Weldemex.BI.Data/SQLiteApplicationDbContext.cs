/*
 * SQLite database context for the demo, sharing the model of ApplicationDbContext. When the
 * options builder arrives unconfigured, as with the parameterless constructor, it connects with
 * LocalInfo.ConnStrDBMS. In every case it ignores the pending-model-changes warning.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Weldemex.BI.Data.Helper;

namespace Weldemex.BI.Data
{
    /// <summary> Baza SQLite (wersja demonstracyjna), wspólna z serwerem aplikacji. </summary>
    public class SQLiteApplicationDbContext : ApplicationDbContext
    {
        public SQLiteApplicationDbContext() : base() { }

        public SQLiteApplicationDbContext(DbContextOptions<SQLiteApplicationDbContext> options) : base(options) { }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            if (!optionsBuilder.IsConfigured)
                optionsBuilder.UseSqlite(LocalInfo.ConnStrDBMS);
            // migracje nie mają migawki modelu
            optionsBuilder.ConfigureWarnings(w => w.Ignore(RelationalEventId.PendingModelChangesWarning));
        }
    }
}
