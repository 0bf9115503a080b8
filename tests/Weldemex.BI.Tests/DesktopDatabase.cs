using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Service;
using Weldemex.Dashboard.Data.Models;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Weldemex.BI.Tests
{
    /// <summary>
    /// The web dashboard (demo configuration, licence-server and SendGrid stand-ins) on a new SQLite database,
    /// to which the desktop's own migrations are then applied: the shared database as the programs make it.
    /// </summary>
    public class DesktopDatabase : IAsyncLifetime
    {
        /// <summary>
        /// Every started host is kept in start order so DisposeAsync can stop them all; the
        /// dashboard is added last, which is why Web returns the last one.
        /// </summary>
        private readonly List<WebApplication> apps = new List<WebApplication>();
        /// <summary>
        /// One folder per fixture holds bi.db, the mails folder and the desktop's log (APPDATA
        /// points here).
        /// </summary>
        public string Folder { get; } = Directory.CreateTempSubdirectory("weldemex-bi").FullName;
        public WebApplication Web => apps.Last();

        public async Task InitializeAsync()
        {
            // the desktop's log goes to %APPDATA%
            Environment.SetEnvironmentVariable("APPDATA", Folder);
            // Port 0 lets the system pick a free port. The two servers start first because their
            // bound addresses go into the dashboard's arguments.
            var licenseServer = await StartAsync(LicenseServer.Program.Build(new[] { "--urls", "http://127.0.0.1:0" }));
            var sendGrid = await StartAsync(SendGridServer.Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--MailFolder", Path.Combine(Folder, "mails") }));
            var connection = $"Data Source={Path.Combine(Folder, "bi.db")}";
            var url = await StartAsync(Weldemex.Dashboard.Program.BuildApp(new[] { "--urls", "http://127.0.0.1:0", "--environment", "Demo", "--DatabaseProvider", "SQLite",
                "--ConnectionStrings:DefaultConnection", connection, "--LicenseServer", licenseServer, "--SendGrid:Host", sendGrid }));

            LocalInfo.Demo = true;
            LocalInfo.ServerApp = url + "/";
            LocalInfo.SetConnStrDBMS(connection);
            // This runs only after the dashboard has started on bi.db, so the desktop's migrations
            // are applied on top of the dashboard's schema rather than to an empty file.
            ApplicationDbContext.Migrate("1.0.0");
        }

        private async Task<string> StartAsync(WebApplication app)
        {
            apps.Add(app);
            await app.StartAsync();
            // With a single --urls value there is a single address, and after StartAsync it holds
            // the real port in place of 0.
            return app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        }

        public async Task DisposeAsync()
        {
            foreach (var app in apps) await app.DisposeAsync();
        }

        /// <summary> Creates a user of the web dashboard (as its administration does) and returns its id. </summary>
        public string CreateUser(string name)
        {
            using var scope = Web.Services.CreateScope();
            var user = new AppUser { UserName = name, Email = name + "@example.com", DisplayName = name, EmailConfirmed = true };
            var result = scope.ServiceProvider.GetRequiredService<UserManager<AppUser>>().CreateAsync(user, "Haslo123!").GetAwaiter().GetResult();
            Assert.True(result.Succeeded);
            return user.Id;
        }

        /// <summary> Adds a data source of the application, as the data-source window saves it. </summary>
        public static Data.Model.DataSource NewDataSource(string name)
        {
            using var db = ApplicationDbContext.GetInstance();
            var dataSource = new Data.Model.DataSource { Name = name, Type = "SQLite", Data = Encoding.UTF8.GetBytes("<SqlDataSource />") };
            db.ApplicationDataSources.Add(dataSource);
            db.SaveChanges();
            return dataSource;
        }

        /// <summary> Creates a team of the web dashboard and returns its id. </summary>
        public int CreateTeam(string name)
        {
            using var scope = Web.Services.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<Weldemex.Dashboard.Data.ApplicationDbContext>();
            var team = new Team { Name = name };
            context.Teams.Add(team);
            context.SaveChanges();
            return team.Id;
        }

        /// <summary> The desktop's session as PermissionService keeps it after a sign-in answer. </summary>
        public static void SignedIn(string userId, IEnumerable<SymbolType> permissions, params int[] teams)
        {
            PermissionService.CurentUserId = userId;
            // Reflection reaches the setter whatever its accessibility, the way the sign-in answer
            // fills it.
            typeof(PermissionService).GetProperty(nameof(PermissionService.PermissionsSymbol)).SetValue(null, permissions.ToList());
            // Each call replaces the whole session. The user list holds only this user and the
            // teams only those passed, so with no teams passed the user belongs to none.
            DataPermissionService.Users = new List<string> { userId };
            DataPermissionService.Teams = teams.ToList();
        }
    }

    /// <summary>
    /// Every class in this collection shares one fixture. Session state lives in static members, so
    /// the assembly attribute at the top makes the tests run one at a time.
    /// </summary>
    [CollectionDefinition("desktop")] public class DesktopCollection : ICollectionFixture<DesktopDatabase> { }
}
