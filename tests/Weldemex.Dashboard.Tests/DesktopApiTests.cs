/*
 * Calls the desktop-facing API of the demo fixture, either over HTTP or through controllers built
 * in a scope. It checks the licence state, sign-in refusals, installer links, the dashboard menu,
 * avatars and session refresh. Further tests drive the SignalR hub with a fake signed-in
 * connection and run one round of the token refresh service through reflection. Another starts a
 * separate demo host that must stop when its desktop process has gone. No licence is active in the
 * fixture, so several answers are the licence server's refusal.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Http.Headers;
using System.Reflection;
using System.Security.Claims;
using Microsoft.AspNetCore.Connections;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.SignalR.Protocol;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using Weldemex.Dashboard.Controllers;
using Weldemex.Dashboard.Data;
using Weldemex.Dashboard.Data.Models;
using Weldemex.Dashboard.Models.ViewModel;
using Weldemex.Dashboard.Repository;
using Weldemex.Dashboard.Services;
using Weldemex.Dashboard.Services.License;
using Xunit;

namespace Weldemex.Dashboard.Tests
{
    /// <summary>The web dashboard's API for the desktop, its SignalR hub and background services, called as the desktop calls them.</summary>
    [Collection("demo")]
    public class DesktopApiTests
    {
        private readonly DemoDashboard web;

        public DesktopApiTests(DemoDashboard web) => this.web = web;

        private HttpClient Desktop()
        {
            // A new client per call means no cookie carries over. Redirects are not followed so
            // tests can read Location, and the user agent carries the desktop's product token.
            var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri(web.Url) };
            client.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue("ELLATRO_BI", "1.0.0"));
            return client;
        }

        private static StringContent Json(string json) => new StringContent(json, System.Text.Encoding.UTF8, "application/json");

        private async Task<(HttpStatusCode, string)> PostAsync(string path, string json)
        {
            var response = await Desktop().PostAsync(path, Json(json));
            return (response.StatusCode, await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task CheckConnectionAnswers401WithTheLicenceStateAndUsers()
        {
            // Even unauthorized, the response carries JSON with the licence state and whether any
            // user exists.
            var response = await Desktop().GetAsync("/api/Auth/CheckConnection");
            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            var state = JObject.Parse(await response.Content.ReadAsStringAsync());
            Assert.Equal((false, true), ((bool)state["licenseIsActive"], (bool)state["anyUsers"]));
        }

        [Fact]
        public async Task DesktopSignInIsRefusedWithoutLicenceAndOnWrongOrMissingCredentials()
        {
            // The demo credentials are not treated as wrong, yet sign-in is refused for the
            // licence and no cookie is issued.
            var demo = await Desktop().PostAsync("/api/User/Permissions", Json("{\"UserName\":\"demo\",\"Password\":\"demo\"}"));
            Assert.Equal((HttpStatusCode.Forbidden, LicenseServer.Program.Refusal), (demo.StatusCode, await demo.Content.ReadAsStringAsync()));
            Assert.False(demo.Headers.Contains("Set-Cookie"));
            Assert.Equal((HttpStatusCode.Forbidden, "Błędny login lub hasło."), await PostAsync("/api/User/Permissions", "{\"UserName\":\"demo\",\"Password\":\"zle\"}"));
            // An empty object binds but carries no credentials.
            Assert.Equal((HttpStatusCode.Forbidden, "Login i hasło jest wymagane."), await PostAsync("/api/User/Permissions", "{}"));
            // An empty body does not bind, so it gets 400 instead of the 403 refusals above.
            Assert.Equal(HttpStatusCode.BadRequest, (await PostAsync("/api/User/Permissions", "")).Item1);
        }

        [Fact]
        public async Task LicenceActivationShowsTheLicenceServersRefusal()
        {
            // The fixture's licence server refuses activation, which comes back as 400 with a JSON
            // message.
            var (status, body) = await PostAsync("/api/License/Activate", "{\"NIP\":\"5250001009\",\"PIN\":\"1234\"}");
            Assert.Equal(HttpStatusCode.BadRequest, status);
            Assert.Equal("Nieudana próba autoryzacji aplikacji przez serwer licencji.", (string)JObject.Parse(body)["message"]);
        }

        [Fact]
        public async Task DownloadDesktopRedirectsToTheDesktopVersionOfTheDatabase()
        {
            // The installer file is named after the desktop version stored in
            // ApplicationConfiguration.
            Assert.EndsWith("BI_Desktop-latest.exe", (await Desktop().GetAsync("/api/User/DownloadDesktop")).Headers.Location.OriginalString);
            using var scope = web.Scope();
            var version = await web.Service<ApplicationDbContext>(scope).ApplicationConfiguration.SingleAsync(c => c.Key == ApplicationConfiguration.DESKTOP_VERSION);
            version.Value = "2.1.0";
            await web.Service<ApplicationDbContext>(scope).SaveChangesAsync();
            // The version lives in the shared database, so the finally block writes 0.0.0 back
            // even if the assertion fails.
            try
            {
                Assert.EndsWith("BI_Desktop-2.1.0.exe", (await Desktop().GetAsync("/api/User/DownloadDesktop")).Headers.Location.OriginalString);
            }
            finally
            {
                version.Value = "0.0.0";
                await web.Service<ApplicationDbContext>(scope).SaveChangesAsync();
            }
        }

        [Fact]
        public async Task DashboardMenuAnswers401WithoutSessionAndListsWhatTheUserMaySee()
        {
            // Without a session the menu answers 401.
            Assert.Equal(HttpStatusCode.Unauthorized, (await Desktop().GetAsync("/api/User/GetDashboards")).StatusCode);

            var nobody = await web.CreateUserAsync("bez.uprawnien@firma.example", "Haslo#123");
            using var scope = web.Scope();
            var demo = await web.Service<UserManager<AppUser>>(scope).FindByNameAsync("demo");
            web.Service<IDashboardRepository>(scope).Save(new Data.Models.Dashboard { DashboardId = "menu-1", Name = "Sprzedaż", Data = new byte[] { 1 } }, demo);

            var listed = (List<Models.Dto.Dashboard>)Assert.IsType<OkObjectResult>(await web.ControllerFor<UserController>(scope, demo).GetDashboardsAsync()).Value;
            Assert.Contains(listed, d => d.DashboardId == "menu-1" && d.Name == "Sprzedaż");
            // A user with no permissions and nothing shared gets an empty list.
            Assert.Empty((List<Models.Dto.Dashboard>)Assert.IsType<OkObjectResult>(await web.ControllerFor<UserController>(scope, nobody).GetDashboardsAsync()).Value);
        }

        [Fact]
        public async Task SignedInUserChangesAndRestoresTheAvatar()
        {
            var user = await web.CreateUserAsync("awatar@firma.example", "Haslo#123");
            using var scope = web.Scope();
            var controller = web.ControllerFor<UserController>(scope, user);
            // The query is AsNoTracking and runs again at each assertion, so it sees what each
            // call saved or removed.
            var avatars = web.Service<ApplicationDbContext>(scope).Avatars.AsNoTracking().Where(a => a.AppUserId == user.Id);

            Assert.IsType<BadRequestResult>(await controller.ChangeAvatarAsync(new ChangeAvatarViewModel()));
            // The image is posted as a data URL, and its base64 part is stored decoded, as checked
            // below.
            Assert.IsType<OkObjectResult>(await controller.ChangeAvatarAsync(new ChangeAvatarViewModel { Image = "data:image/png;base64,AQID" }));
            Assert.Equal(new byte[] { 1, 2, 3 }, (await avatars.SingleAsync()).File);
            // Restoring the default deletes the avatar row.
            Assert.IsType<OkResult>(await controller.SetDefaultAvatar());
            Assert.False(await avatars.AnyAsync());
        }

        [Fact]
        public async Task RefreshKeepsOnlyADesktopSessionAliveAndLogoutClearsTheCookie()
        {
            var user = await web.CreateUserAsync("odswiez@firma.example", "Haslo#123");
            using var scope = web.Scope();
            var auth = web.ControllerFor<AuthController>(scope, user);
            // With no desktop session for the user, Refresh answers 401.
            Assert.IsType<UnauthorizedResult>(await auth.Refresh());

            var context = web.Service<ApplicationDbContext>(scope);
            // The session's last activity is ten minutes old, and its token is still valid for ten
            // more.
            var session = new UserSession { UserId = user.Id, ApplicationType = ApplicationType.Desktop, LastActivity = DateTimeOffset.UtcNow.AddMinutes(-10), TokenExpire = DateTime.Now.AddMinutes(10) };
            context.UserSessions.Add(session);
            await context.SaveChangesAsync();
            Assert.IsType<OkResult>(await auth.Refresh());
            // Refresh moves LastActivity to the current time, with a minute's margin allowed.
            Assert.True((await context.UserSessions.AsNoTracking().SingleAsync(s => s.Id == session.Id)).LastActivity > DateTimeOffset.UtcNow.AddMinutes(-1));

            Assert.IsType<OkResult>(await auth.Logout());
            // Logout expires the identity cookie with an empty value and an expiry in the past.
            Assert.Contains(auth.Response.Headers.SetCookie, c => c.StartsWith("ELLATRO_BI.Identity.Application=;") && c.Contains("1970"));
        }

        [Fact]
        public async Task HubBroadcastsDashboardChangesAndKillsTheSessionOfTheNamedUserOnly()
        {
            var user = await web.CreateUserAsync("hub@firma.example", "Haslo#123");
            // the desktop of a signed-in user as the hub knows it (a signed-in connection needs the licence)
            var signedIn = new UserConnection(user.Id);
            // Adding the fake straight to the lifetime manager makes it reachable by user id
            // without signing in over HTTP.
            var connections = web.App.Services.GetRequiredService<HubLifetimeManager<MainHub>>();
            await connections.OnConnectedAsync(signedIn);

            // The real client connects anonymously, so no user id is bound to it.
            await using var client = new HubConnectionBuilder().WithUrl(web.Url + "/mainhub").Build();
            var changed = new TaskCompletionSource<string>();
            var killed = false;
            client.On<string, string>("DashboardListChanged", (name, message) => changed.TrySetResult(name + " " + message));
            client.On<string>("SessionKill", _ => killed = true);
            await client.StartAsync();

            // SendMessage broadcasts, so the anonymous sender receives its own message.
            await client.InvokeAsync("SendMessage", "menu-1", "Zmieniono");
            Assert.Equal("menu-1 Zmieniono", await changed.Task.WaitAsync(TimeSpan.FromSeconds(10)));
            await client.InvokeAsync("SessionKill", user.Id, "Sesja zakończona.");
            // SessionKill goes only to the named user's connections: the fake records it and the
            // anonymous client does not.
            Assert.Equal("Sesja zakończona.", Assert.Single(signedIn.Received, m => m.Target == "SessionKill").Arguments[0]);
            Assert.False(killed);
            // The fake is removed so it is not left in the manager for other tests.
            await connections.OnDisconnectedAsync(signedIn);
        }

        /// <summary>
        /// A hub connection without a transport. It carries a user id and records each message
        /// written to it instead of sending it.
        /// </summary>
        private class UserConnection : HubConnectionContext
        {
            public List<InvocationMessage> Received { get; } = new();

            public UserConnection(string userId) : base(new DefaultConnectionContext(Guid.NewGuid().ToString()), new HubConnectionContextOptions(), NullLoggerFactory.Instance)
                => UserIdentifier = userId;

            public override ValueTask WriteAsync(SerializedHubMessage message, CancellationToken cancellationToken = default)
            {
                // Every message written here is cast to an invocation.
                Received.Add((InvocationMessage)message.Message);
                return default;
            }
        }

        [Fact]
        public async Task RefreshServiceEndsExpiredAndRefusedSessionsAndKeepsFreshOnes()
        {
            var expired = await web.CreateUserAsync("wygasla@firma.example", "Haslo#123");
            var refused = await web.CreateUserAsync("odnowa@firma.example", "Haslo#123");
            var fresh = await web.CreateUserAsync("swieza@firma.example", "Haslo#123");
            using var scope = web.Scope();
            var context = web.Service<ApplicationDbContext>(scope);
            // Tokens expired 240 and 10 minutes ago, or expire in 10 minutes; every session was
            // active just now.
            foreach (var (user, minutes) in new[] { (expired, -240), (refused, -10), (fresh, 10) })
            {
                context.UserSessions.Add(new UserSession { UserId = user.Id, Token = "t", RefreshToken = "r", TokenExpire = DateTime.Now.AddMinutes(minutes), LastActivity = DateTimeOffset.UtcNow });
            }
            await context.SaveChangesAsync();

            // one round of the loop of the service the program hosts (rounds are 60 s apart)
            var service = web.App.Services.GetServices<IHostedService>().OfType<LicenseRefreshTokenService>().Single();
            // LoopProcess is private, so reflection runs it once with this scope's repository and
            // licence service instead of waiting for the hosted loop.
            var round = typeof(LicenseRefreshTokenService).GetMethod("LoopProcess", BindingFlags.Instance | BindingFlags.NonPublic);
            await (Task)round.Invoke(service, new object[] { web.Service<ISessionRepository>(scope), web.Service<ILicenseService>(scope) });

            var left = await context.UserSessions.AsNoTracking().Select(s => s.UserId).ToListAsync();
            // Only the session whose token has not expired is kept.
            Assert.Equal((false, false, true), (left.Contains(expired.Id), left.Contains(refused.Id), left.Contains(fresh.Id)));
        }
    }

    /// <summary>A host of its own, started as the demo desktop starts it (the process id is kept in a static, reset after).</summary>
    public class DemoAppStatusTests
    {
        [Fact]
        public async Task DemoHostStopsWhenTheDesktopProcessHasEnded()
        {
            // The true command exits at once, so its id names a process that has already ended.
            using var desktop = Process.Start("true");
            await desktop.WaitForExitAsync();
            var folder = Directory.CreateTempSubdirectory("weldemex").FullName;
            var database = Path.Combine(folder, "bi.db");
            // Port 0 lets the system choose a free port, and a temporary SQLite file keeps this
            // host apart from the fixtures' databases.
            var app = Program.BuildApp(new[] { "--urls", "http://127.0.0.1:0", "--environment", "Demo", "--DatabaseProvider", "SQLite",
                "--ConnectionStrings:DefaultConnection", $"Data Source={database}", "--ProcessId", desktop.Id.ToString() });
            var stopping = app.Lifetime.ApplicationStopping;
            try
            {
                // the desktop is checked at the start and then every 60 s: here it is gone at the start, which cancels it
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => app.RunAsync().WaitAsync(TimeSpan.FromSeconds(30)));
                // Hitting the timeout would throw TimeoutException, which the assertion above
                // rejects. Reaching this point means the host stopped itself through its lifetime.
                Assert.True(stopping.IsCancellationRequested);
            }
            finally
            {
                // ProcessId is static, so it is reset to keep other hosts in the test process from
                // watching the ended process.
                DemoAppStatus.ProcessId = 0;
                await app.DisposeAsync();
                Directory.Delete(folder, true);
            }
        }
    }
}
