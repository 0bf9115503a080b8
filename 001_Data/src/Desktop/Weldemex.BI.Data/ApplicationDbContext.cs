/*
 * Entity Framework Core context for the BI application data. It exposes the tables as DbSets and
 * configures their relationships in OnModelCreating. Data sources cannot be deleted while
 * archives, analyses or report and spreadsheet links still point at them. Deleting an analysis,
 * report, spreadsheet or notification removes its payload row and its user and team access rows
 * with it. Users, teams, configuration and avatars are read from keyless views, and SaveChanges
 * stamps audit fields on tracked SmEntity objects. GetInstance picks the SQLite or SQL Server
 * subclass, and the static Migrate applies migrations and then records the desktop version.
 */
#nullable disable
using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Sqlite;
using Microsoft.EntityFrameworkCore.SqlServer;
using Microsoft.EntityFrameworkCore.Storage;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Service;
using Weldemex.BI.Framework;
using DevExpress.Mvvm.Native;

namespace Weldemex.BI.Data
{
    /// <summary>
    /// Abstract base: callers get a concrete context through GetInstance, which builds either the
    /// SQLite or the SQL Server subclass.
    /// </summary>
    public abstract class ApplicationDbContext : DbContext
    {
        /// <summary>
        /// The parameterless constructor is what GetInstance relies on; the options constructor
        /// lets a caller supply prebuilt options instead.
        /// </summary>
        public ApplicationDbContext() { }

        public ApplicationDbContext(DbContextOptions options) : base(options) { }

        public virtual DbSet<DataSourceUser> DataSourceUsers { get; set; }

        public virtual DbSet<DataSource> ApplicationDataSources { get; set; }

        public virtual DbSet<DataSourceArchive> DataSourceArchives { get; set; }

        public virtual DbSet<Analysis> Analysis { get; set; }

        public virtual DbSet<DataSourceConnection> DataSourceConnection { get; set; }

        public virtual DbSet<Report> Report { get; set; }

        public virtual DbSet<AnalysisData> AnalysisData { get; set; }

        public virtual DbSet<ReportData> ReportData { get; set; }

        public virtual DbSet<ReportDataSource> ReportDataSource { get; set; }

        public virtual DbSet<UserSettings> UserSettings { get; set; }

        public virtual DbSet<Spreadsheet> Spreadsheet { get; set; }

        public virtual DbSet<SpreadsheetFile> SpreadsheetFile { get; set; }

        public virtual DbSet<SpreadheetDataSource> SpreadheetDataSource { get; set; }

        public virtual DbSet<Catalog> Catalog { get; set; }

        public virtual DbSet<CatalogElement> CatalogElement { get; set; }

        public virtual DbSet<UserMenuElement> UserMenu { get; set; }

        public virtual DbSet<LogEntry> LogEntries { get; set; }

        public virtual DbSet<Notification> Notifications { get; set; }

        public virtual DbSet<NotificationAttachment> NotificationAttachments { get; set; }

        public virtual DbSet<User> Users { get; set; }

        public virtual DbSet<Team> Teams { get; set; }

        public virtual DbSet<ApplicationConfiguration> ApplicationConfiguration { get; set; }
        
        public virtual DbSet<Avatar> Avatars { get; set; }

        public virtual DbSet<NotificationTarget> NotificationTargets { get; set; }

        /// <summary>
        /// Returns a composable query, so callers can add filters or paging before it runs.
        /// Soft-deleted users and the "svcadmin" account are excluded, and the rest are ordered by
        /// display name.
        /// </summary>
        public IQueryable<User> UserQuery
        {
            get
            {
                return Users
                .Where(x => !x.IsDeleted)
                .Where(x => x.UserName != "svcadmin")
                .OrderBy(x => x.DisplayName);
            }
        }


        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Do applies the lambda to the entity builder so that all relationships of one entity
            // stay together.
            modelBuilder.Entity<DataSourceArchive>().Do(e =>
            {
                // Restrict blocks deleting a data source while archives still reference it; the
                // archives must be removed first.
                e.HasOne(x => x.DataSource).
                WithMany(x => x.Archives).
                HasForeignKey(x => x.DataSourceId).
                OnDelete(DeleteBehavior.Restrict).
                IsRequired();
            });


            modelBuilder.Entity<Analysis>().Do(e =>
            {
                // One-to-one: AnalysisData carries the foreign key AnalysisId, and deleting an
                // Analysis deletes its data row.
                e.HasOne(x => x.AnalysisData)
                    .WithOne(x => x.Analysis)
                    .HasForeignKey<AnalysisData>(d => d.AnalysisId)
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                // Analyses keep their data source from being deleted, the same way archives do.
                e.HasOne(x => x.DataSource).
                WithMany(x => x.Analysis).
                HasForeignKey(x => x.DataSourceId).
                OnDelete(DeleteBehavior.Restrict).
                IsRequired();
            });
            
            modelBuilder.Entity<Report>().Do(e =>
            {
                // Same one-to-one pattern as Analysis: the ReportData row is owned by its Report
                // and is deleted with it.
                e.HasOne(x => x.ReportData)
                .WithOne(x => x.Report)
                .HasForeignKey<ReportData>(d => d.ReportId)
                .OnDelete(DeleteBehavior.Cascade)
                .IsRequired();
            });


            modelBuilder.Entity<ReportDataSource>().Do(e =>
            {
                // ReportDataSource is a link row: it is removed with its report, but its presence
                // blocks deleting the data source.
                e.HasOne(x => x.Report).
                WithMany(x => x.ReportDataSource).
                HasForeignKey(x => x.ReportId).
                OnDelete(DeleteBehavior.Cascade).
                IsRequired();

                e.HasOne(x => x.DataSource).
                WithMany(x => x.ReportDataSources).
                HasForeignKey(x => x.DataSourceId).
                OnDelete(DeleteBehavior.Restrict).
                IsRequired();
            });
            
            // Spreadsheet owns its file row one-to-one, so deleting the spreadsheet cascades to
            // SpreadsheetFile.
            modelBuilder.Entity<Spreadsheet>().HasOne(x => x.SpreadsheetFile)
                .WithOne(x => x.Spreadsheet)
                .HasForeignKey<SpreadsheetFile>(d => d.SpreadsheetId)
                .OnDelete(DeleteBehavior.Cascade)
                .IsRequired();

            // Same link rule as reports: the link goes with the spreadsheet and blocks deletion of
            // the data source.
            modelBuilder.Entity<SpreadheetDataSource>().Do(e =>
            {
                e.HasOne(x => x.Spreadsheet).
                WithMany(x => x.DataSources).
                HasForeignKey(x => x.SpreadsheetId).
                OnDelete(DeleteBehavior.Cascade).
                IsRequired();

                e.HasOne(x => x.DataSource).
                WithMany(x => x.SpreadheetDataSources).
                HasForeignKey(x => x.DataSourceId).
                OnDelete(DeleteBehavior.Restrict).
                IsRequired();
            });

            modelBuilder.Entity<DataSourceUser>().Do(e =>
            {
                // The composite key allows each user at most one access row per data source; the
                // foreign key itself is left to convention.
                e.HasKey(x => new { UserId = x.UserId, DataSourceId = x.DataSourceId });

                e.HasOne(x => x.DataSource)
                .WithMany(x => x.Users)
                .OnDelete(DeleteBehavior.Cascade)
                .IsRequired();
            });

            // DataSourceTeam has no DbSet here; this configuration and the Teams navigation are
            // what bring it into the model.
            modelBuilder.Entity<DataSourceTeam>().Do(e =>
            {
                e.HasKey(x => new { TeamId = x.TeamId, DataSourceId = x.DataSourceId });

                e.HasOne(x => x.DataSource)
                .WithMany(x => x.Teams)
                .OnDelete(DeleteBehavior.Cascade)
                .IsRequired();
            });
            
            // Analyses, reports, spreadsheets and notifications repeat the user/team access
            // pattern. Each has a composite key of member id plus owner id, and deleting the owner
            // cascades to its access rows.
            modelBuilder.Entity<AnalysisUser>().Do(e =>
            {
                e.HasKey(x => new { UserId = x.UserId, AnalysisId = x.AnalysisId });

                e.HasOne(x => x.Analysis)
                .WithMany(x => x.Users)
                .OnDelete(DeleteBehavior.Cascade)
                .IsRequired();
            });
            
            modelBuilder.Entity<AnalysisTeam>().Do(e =>
            {
                e.HasKey(x => new { TeamId = x.TeamId, AnalysisId = x.AnalysisId });

                e.HasOne(x => x.Analysis)
                .WithMany(x => x.Teams)
                .OnDelete(DeleteBehavior.Cascade)
                .IsRequired();
            });
            
            modelBuilder.Entity<ReportUser>().Do(e =>
            {
                e.HasKey(x => new { UserId = x.UserId, ReportId = x.ReportId });

                e.HasOne(x => x.Report)
                .WithMany(x => x.Users)
                .OnDelete(DeleteBehavior.Cascade)
                .IsRequired();
            });
            
            modelBuilder.Entity<ReportTeam>().Do(e =>
            {
                e.HasKey(x => new { TeamId = x.TeamId, ReportId = x.ReportId });

                e.HasOne(x => x.Report)
                .WithMany(x => x.Teams)
                .OnDelete(DeleteBehavior.Cascade)
                .IsRequired();
            });
            
            modelBuilder.Entity<SpreadsheetUser>().Do(e =>
            {
                e.HasKey(x => new { UserId = x.UserId, SpreadsheetId = x.SpreadsheetId });

                e.HasOne(x => x.Spreadsheet)
                .WithMany(x => x.Users)
                .OnDelete(DeleteBehavior.Cascade)
                .IsRequired();
            });
            
            modelBuilder.Entity<SpreadsheetTeam>().Do(e =>
            {
                e.HasKey(x => new { TeamId = x.TeamId, SpreadsheetId = x.SpreadsheetId });

                e.HasOne(x => x.Spreadsheet)
                .WithMany(x => x.Teams)
                .OnDelete(DeleteBehavior.Cascade)
                .IsRequired();
            });
            
            // Notification recipients follow the same rule, so deleting a notification clears its
            // NotificationUsers and NotificationTeams rows.
            modelBuilder.Entity<NotificationUser>().Do(e =>
            {
                e.HasKey(x => new { UserId = x.UserId, NotificationId = x.NotificationId });

                e.HasOne(x => x.Notification)
                .WithMany(x => x.NotificationUsers)
                .OnDelete(DeleteBehavior.Cascade)
                .IsRequired();
            });
            
            modelBuilder.Entity<NotificationTeam>().Do(e =>
            {
                e.HasKey(x => new { TeamId = x.TeamId, NotificationId = x.NotificationId });

                e.HasOne(x => x.Notification)
                .WithMany(x => x.NotificationTeams)
                .OnDelete(DeleteBehavior.Cascade)
                .IsRequired();
            });
            
            modelBuilder.Entity<User>(e =>
            {
                // Keyless entities are never change-tracked, so these four sets are read-only from
                // this context and SaveChanges cannot write them.
                e.HasNoKey();
                e.ToView("AspNetUsersView");
            });
            
            modelBuilder.Entity<Team>(e =>
            {
                e.HasNoKey();
                e.ToView("TeamsView");
            });
            
            modelBuilder.Entity<ApplicationConfiguration>(e =>
            {
                e.HasNoKey();
                e.ToView("ApplicationConfigurationView");
            });
            
            modelBuilder.Entity<Avatar>(e =>
            {
                e.HasNoKey();
                e.ToView("AvatarsView");
            });
        }
        
        /// <summary>
        /// Applies pending migrations through this instance's own connection and provider.
        /// </summary>
        public void Migrate() => Database.Migrate();

        /// <summary>
        /// Creates and disposes its own context, so it needs no open instance.
        /// </summary>
        public static void Migrate(string version)
        {
            using(var context = GetInstance())
            {
                // Migrations run first so the ApplicationConfiguration table exists before it is
                // updated.
                context.Database.Migrate();
                // The interpolated version becomes a SQL parameter. The raw statement targets the
                // table rather than the view the entity maps to, and if no DESKTOP_VERSION row
                // exists it updates nothing.
                context.Database.ExecuteSqlInterpolated($"UPDATE [ApplicationConfiguration] SET [Value] = {version} WHERE [Key] = 'DESKTOP_VERSION'");
            }
        }

        public override int SaveChanges()
        {
            // The log message is Polish for "writing to the database".
            Log.Trace("Zapis do bazy.");

            // Only SmEntity objects that are added or modified are stamped; deleted and unchanged
            // entries are left as they are.
            var entries = ChangeTracker
                .Entries()
                .Where(e => e.Entity is SmEntity && (e.State == EntityState.Added || e.State == EntityState.Modified));

            foreach (var entityEntry in entries)
            {
                // Without a current user id, modified entities keep their previous modification
                // date and author.
                if (PermissionService.CurentUserId != null)
                {
                    ((SmEntity)entityEntry.Entity).ModificationDate = DateTime.Now;
                    ((SmEntity)entityEntry.Entity).ModificationAuthorId = PermissionService.CurentUserId;
                }

                // New entities always get CreateDate and ModificationDate from the same timestamp,
                // and both author ids set to the current user id, even when it is null. For
                // example, an entity added with no signed-in user gets both dates but null author
                // ids.
                if (entityEntry.State == EntityState.Added)
                {
                    ((SmEntity)entityEntry.Entity).CreateDate = ((SmEntity)entityEntry.Entity).ModificationDate = DateTime.Now;
                    ((SmEntity)entityEntry.Entity).AuthorId = ((SmEntity)entityEntry.Entity).ModificationAuthorId = PermissionService.CurentUserId;
                }
            }

            // Audit values are assigned before the base save, so they are written in the same save
            // call as the rest of the changes.
            var result = base.SaveChanges();
            return result;
        }

        public static ApplicationDbContext GetInstance()
        {
            // The cast gives the conditional a common type. The Demo flag selects SQLite,
            // otherwise SQL Server, and the caller owns disposal of the returned context.
            return Helper.LocalInfo.Demo ? new SQLiteApplicationDbContext() : (ApplicationDbContext)new MsSqlApplicationDbContext();
        }
    }
}
