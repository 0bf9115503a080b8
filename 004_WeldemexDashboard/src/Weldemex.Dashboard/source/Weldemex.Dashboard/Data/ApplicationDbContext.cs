/*
 * Abstract EF Core model for the dashboard, holding the Identity tables for AppUser plus the
 * dashboard's own tables. Provider subclasses choose the database and connection. This class adds
 * the shared keys and relationships and suppresses the pending-model-changes warning, which every
 * subclass must keep by calling the base OnConfiguring.
 */
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Weldemex.Dashboard.Data.Models;

namespace Weldemex.Dashboard.Data
{
    public abstract class ApplicationDbContext : IdentityDbContext<AppUser>
    {
        /// <summary>
        /// Lets subclasses be created without options; the subclass's OnConfiguring must then
        /// choose the provider.
        /// </summary>
        public ApplicationDbContext() { }

        public ApplicationDbContext(DbContextOptions options) : base(options) { }

        public virtual DbSet<Models.Dashboard> Dashboards { get; set; }

        public virtual DbSet<SpreadsheetFile> SpreadsheetFiles { get; set; }

        public virtual DbSet<License> Licenses { get; set; }

        public virtual DbSet<ApplicationConfiguration> ApplicationConfiguration { get; set; }

        public virtual DbSet<Avatar> Avatars { get; set; }

        public virtual DbSet<Team> Teams { get; set; }

        public virtual DbSet<Permission> Permissions { get; set; }

        public virtual DbSet<Substitute> Substitutes { get; set; }

        public virtual DbSet<UserSession> UserSessions { get; set; }

        /// <summary>
        /// Subclasses that override this must call the base method to keep the warning suppressed,
        /// as MsSqlApplicationDbContext does.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // migracje nie mają migawki modelu
            optionsBuilder.ConfigureWarnings(w => w.Ignore(RelationalEventId.PendingModelChangesWarning));
        }

        protected override void OnModelCreating(ModelBuilder builder)
        {
            // Identity's mappings are applied first, and the calls below add to or override them.
            base.OnModelCreating(builder);

            // Composite keys allow one link row per user or team and dashboard pair, so a
            // duplicate pair fails on save.
            builder.Entity<DashboardUser>().HasKey(x => new { x.UserId, x.DashboardId });
            builder.Entity<DashboardTeam>().HasKey(x => new { x.TeamId, x.DashboardId });
            // widok migracji Initial pulpitu nad jego tabelami Spreadsheet i SpreadsheetFile
            builder.Entity<SpreadsheetFile>().ToView("SpreadsheetFiles").HasKey(x => x.SpreadsheetId);

            // One avatar per user, with the foreign key on the avatar side.
            builder.Entity<Avatar>()
                .HasOne(x => x.AppUser)
                .WithOne(x => x.Avatar)
                .HasForeignKey<Avatar>(x => x.AppUserId);

            // No join entity is named, so EF Core creates the link table between users and teams
            // by convention.
            builder.Entity<Team>()
                .HasMany(x => x.Users)
                .WithMany(x => x.Teams);

            // A dashboard refers to two users, its author and its last modifier. Each relationship
            // therefore gets its own foreign key, and WithMany() is used without an inverse
            // navigation.
            builder.Entity<Models.Dashboard>(e =>
            {
                e.HasOne(x => x.Author).WithMany().HasForeignKey(x => x.AuthorId);
                e.HasOne(x => x.ModificationAuthor).WithMany().HasForeignKey(x => x.ModificationAuthorId);
            });

            // Permissions granted to a user, keyed by UserId, with no navigation back to the user.
            builder.Entity<AppUser>()
                .HasMany(x => x.AdmitedPermissions)
                .WithOne()
                .HasForeignKey(x => x.UserId);

            builder.Entity<UserSession>()
                .HasOne(x => x.User)
                .WithMany(x => x.Sessions)
                .HasForeignKey(x => x.UserId);
        }
    }
}
