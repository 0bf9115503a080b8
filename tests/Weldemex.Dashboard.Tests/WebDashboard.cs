/*
 * Runs the web dashboard in-process for tests, together with a licence server and a SendGrid mail
 * server, each on a free loopback port, and gives tests ways to reach it. InitializeAsync starts
 * the two helper servers first, because the dashboard gets their addresses on its command line;
 * after it, App is the dashboard, as it was started last. Tests either drive the running site over
 * HTTP through Browser, or build page models and controllers from a service scope with a signed-in
 * principal and call them directly. DisposeAsync disposes every started app, then deletes the
 * folder that holds the database and the mails.
 */
using System.Net;
using System.Security.Claims;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.Extensions.DependencyInjection;
using Weldemex.Dashboard.Data.Models;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Weldemex.Dashboard.Tests
{
    /// <summary>
    /// The web dashboard as its Program joins it, on a new SQLite database, with the licence-server and SendGrid stand-ins.
    /// </summary>
    public abstract class WebDashboard : IAsyncLifetime
    {
        /// <summary>
        /// Passed as --environment, e.g. "Demo" or "Production".
        /// </summary>
        private readonly string environment;
        /// <summary>
        /// Apps in start order: licence server, mail server, dashboard.
        /// </summary>
        private readonly List<WebApplication> apps = new();
        /// <summary>
        /// A new temporary folder per fixture, holding bi.db and the mails folder.
        /// </summary>
        public string Folder { get; } = Directory.CreateTempSubdirectory("weldemex").FullName;
        public string Url { get; private set; }
        public WebApplication App => apps.Last();

        protected WebDashboard(string environment) => this.environment = environment;

        public async Task InitializeAsync()
        {
            // Port 0 lets the server pick a free port; StartAsync reads the real address back.
            var licenseServer = await StartAsync(LicenseServer.Program.Build(new[] { "--urls", "http://127.0.0.1:0" }));
            var sendGrid = await StartAsync(SendGridServer.Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--MailFolder", Path.Combine(Folder, "mails") }));
            // The dashboard's SQLite file and the two helper addresses come from the servers
            // started just above.
            Url = await StartAsync(Program.BuildApp(new[] { "--urls", "http://127.0.0.1:0", "--environment", environment, "--DatabaseProvider", "SQLite",
                "--ConnectionStrings:DefaultConnection", $"Data Source={Path.Combine(Folder, "bi.db")}", "--LicenseServer", licenseServer, "--SendGrid:Host", sendGrid }));
        }

        private async Task<string> StartAsync(WebApplication app)
        {
            // Added before starting, so an app whose start fails is still disposed in
            // DisposeAsync.
            apps.Add(app);
            await app.StartAsync();
            return app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        }

        public async Task DisposeAsync()
        {
            foreach (var app in apps) await app.DisposeAsync();
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// The caller owns the scope and must dispose it.
        /// </summary>
        public IServiceScope Scope() => App.Services.CreateScope();

        public Browser NewBrowser() => new Browser(Url);

        public T Service<T>(IServiceScope scope) => scope.ServiceProvider.GetRequiredService<T>();

        /// <summary>
        /// One string per mail file, in the order the file system lists them.
        /// </summary>
        public string[] Mails() => Directory.GetFiles(Path.Combine(Folder, "mails")).Select(File.ReadAllText).ToArray();

        /// <summary>Creates a user with the given password (null: none, as an invitation creates it) straight through the application's UserManager.</summary>
        public async Task<AppUser> CreateUserAsync(string email, string password, bool confirmed = true)
        {
            using var scope = App.Services.CreateScope();
            var user = new AppUser { UserName = email, Email = email, DisplayName = email, EmailConfirmed = confirmed };
            // Without a password no password hash is stored, so the user cannot sign in by
            // password yet.
            var result = password == null ? await Service<UserManager<AppUser>>(scope).CreateAsync(user) : await Service<UserManager<AppUser>>(scope).CreateAsync(user, password);
            // On failure the assertion message joins Identity's error descriptions.
            Assert.True(result.Succeeded, string.Join(" ", result.Errors.Select(e => e.Description)));
            return user;
        }

        /// <summary>A page model made by the application's services for a signed-in user: the jobs behind the licence start here.</summary>
        public T PageFor<T>(IServiceScope scope, AppUser user) where T : PageModel
        {
            // Constructor arguments are resolved from the scope, so scoped services such as the
            // database context are the same ones the test can use.
            var page = ActivatorUtilities.CreateInstance<T>(scope.ServiceProvider);
            var http = SignedIn(scope, user);
            page.PageContext = new PageContext(new ActionContext(http, new Microsoft.AspNetCore.Routing.RouteData(), new CompiledPageActionDescriptor()));
            // Temp data starts empty and is never kept between calls.
            page.TempData = new Microsoft.AspNetCore.Mvc.ViewFeatures.TempDataDictionary(http, new NullTempData());
            return page;
        }

        /// <summary>A controller made by the application's services for a signed-in user (behind the licence, as PageFor).</summary>
        public T ControllerFor<T>(IServiceScope scope, AppUser user) where T : ControllerBase
        {
            var controller = ActivatorUtilities.CreateInstance<T>(scope.ServiceProvider);
            var http = SignedIn(scope, user);
            // the route of the controller, so that its views are found and rendered
            var name = typeof(T).Name.Replace("Controller", "");
            var route = new Microsoft.AspNetCore.Routing.RouteData(new Microsoft.AspNetCore.Routing.RouteValueDictionary { ["controller"] = name });
            controller.ControllerContext = new ControllerContext(new ActionContext(http, route, new Microsoft.AspNetCore.Mvc.Controllers.ControllerActionDescriptor { ControllerName = name, RouteValues = { ["controller"] = name } }));
            // Only MVC controllers with views carry TempData; plain ControllerBase ones are left
            // without it.
            if (controller is Controller mvc) mvc.TempData = new Microsoft.AspNetCore.Mvc.ViewFeatures.TempDataDictionary(http, new NullTempData());
            return controller;
        }

        /// <summary>
        /// A non-empty authentication type makes the identity count as authenticated; the claims
        /// match what UserManager reads for the user's id and name.
        /// </summary>
        public static ClaimsPrincipal Principal(AppUser user)
            => new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.NameIdentifier, user.Id), new Claim(ClaimTypes.Name, user.UserName) }, "Identity.Application"));

        private static HttpContext SignedIn(IServiceScope scope, AppUser user)
        {
            var http = new DefaultHttpContext { RequestServices = scope.ServiceProvider, User = Principal(user) };
            http.Request.Scheme = "http";
            http.Request.Host = new HostString("127.0.0.1", 5000);
            // Code that reads the current endpoint finds one instead of null.
            http.SetEndpoint(new Endpoint(null, null, "web"));
            // Services that read the accessor in this flow see the same signed-in user as the page
            // or controller.
            scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = http;
            return http;
        }

        /// <summary>Gives the user the named permissions, as the administration does.</summary>
        public async Task GrantAsync(AppUser user, params Permission.SymbolType[] symbols)
        {
            using var scope = Scope();
            var context = Service<Data.ApplicationDbContext>(scope);
            // Symbols with no matching row are skipped; each matching permission is added once
            // even if its symbol is repeated.
            foreach (var permission in context.Permissions.Where(p => symbols.Contains(p.Symbol)).ToList())
            {
                context.Add(new UserPermission { UserId = user.Id, PermissionId = permission.Id });
            }
            await context.SaveChangesAsync();
        }

        private class NullTempData : Microsoft.AspNetCore.Mvc.ViewFeatures.ITempDataProvider
        {
            /// <summary>
            /// A fresh empty dictionary on every load.
            /// </summary>
            public IDictionary<string, object> LoadTempData(HttpContext context) => new Dictionary<string, object>();
            public void SaveTempData(HttpContext context, IDictionary<string, object> values) { }
        }
    }

    public class DemoDashboard : WebDashboard { public DemoDashboard() : base("Demo") { } }

    public class ProductionDashboard : WebDashboard { public ProductionDashboard() : base("Production") { } }

    /// <summary>
    /// One DemoDashboard instance is shared by all tests in the "demo" collection and disposed
    /// after the last of them.
    /// </summary>
    [CollectionDefinition("demo")] public class DemoCollection : ICollectionFixture<DemoDashboard> { }

    [CollectionDefinition("production")] public class ProductionCollection : ICollectionFixture<ProductionDashboard> { }

    /// <summary>An HTTP client with cookies that fills forms as a user would, antiforgery token included.</summary>
    public class Browser
    {
        private readonly HttpClient client;

        public Browser(string url)
        {
            // The cookie container keeps sign-in and antiforgery cookies between requests; with
            // redirects off, tests see the 302 and its Location themselves.
            client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { BaseAddress = new Uri(url) };
        }

        public Task<HttpResponseMessage> GetAsync(string path) => client.GetAsync(path);

        /// <summary>
        /// Decoded so assertions can match text such as apostrophes without HTML entities.
        /// </summary>
        public async Task<string> GetTextAsync(string path) => WebUtility.HtmlDecode(await (await client.GetAsync(path)).Content.ReadAsStringAsync());

        public async Task<HttpResponseMessage> PostFormAsync(string path, params (string Name, string Value)[] fields)
        {
            // the antiforgery token goes with the browser's cookie, any form gives it (a page that redirects has none)
            var response = await client.GetAsync(path);
            // A response that is not a success, such as a redirect, carries no form, so a page
            // with one is fetched instead.
            var page = await (response.IsSuccessStatusCode ? response : await client.GetAsync("/Identity/Account/ForgotPassword")).Content.ReadAsStringAsync();
            // The pattern expects the name, type and value attributes in this order; with no match
            // the token is empty and the form is posted with it.
            var token = Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
            var form = fields.Select(f => new KeyValuePair<string, string>(f.Name, f.Value)).Append(new("__RequestVerificationToken", token));
            return await client.PostAsync(path, new FormUrlEncodedContent(form));
        }

        public Task<HttpResponseMessage> PostAsync(string path, HttpContent content) => client.PostAsync(path, content);

        /// <summary>
        /// For responses from GetAsync or PostFormAsync, decoded in the same way as GetTextAsync.
        /// </summary>
        public static async Task<string> TextAsync(HttpResponseMessage response) => WebUtility.HtmlDecode(await response.Content.ReadAsStringAsync());
    }
}
