/*
 * Builds the dashboard web application. It picks the EF Core provider from configuration and sets
 * up Identity with cookie sign-in, authorization policies, MVC, Razor Pages and SignalR. It also
 * registers the app's repositories, services and hosted services, seeds the database and wires the
 * request pipeline. Main only runs what BuildApp returns. BuildApp stores the root service
 * provider in a static field that CreateScope relies on, so CreateScope works only after BuildApp
 * has built the app.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Weldemex.Dashboard.Authorization;
using Weldemex.Dashboard.Common;
using Weldemex.Dashboard.Data;
using Weldemex.Dashboard.Data.Models;
using Weldemex.Dashboard.Identity;
using Weldemex.Dashboard.Repository;
using Weldemex.Dashboard.Services;
using Weldemex.Dashboard.Services.Email;
using Weldemex.Dashboard.Services.License;

namespace Weldemex.Dashboard
{
    public class Program
    {
        /// <summary>
        /// Root provider of the built app. It is set once in BuildApp after Build and is null until
        /// then.
        /// </summary>
        private static IServiceProvider services;

        /// <summary>
        /// Lets code outside dependency injection resolve scoped services. The caller owns and
        /// disposes the returned scope.
        /// </summary>
        public static IServiceScope CreateScope() => services.CreateScope();

        public static void Main(string[] args)
        {
            BuildApp(args).Run();
        }

        public static WebApplication BuildApp(string[] args)
        {
            // The content root is the executable's folder, so settings and static files are found
            // there whatever the working directory is.
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory, ApplicationName = typeof(Program).Assembly.GetName().Name });
            var configuration = builder.Configuration;
            var demo = builder.Environment.IsDemo();
            // aplikacja demonstracyjna podaje identyfikator swojego procesu
            if (int.TryParse(configuration["ProcessId"], out var processId))
            {
                DemoAppStatus.ProcessId = processId;
            }

            var connectionString = configuration.GetConnectionString("DefaultConnection");
            // Only the exact value "SQLite" selects SQLite; any other value, or a missing setting,
            // selects SQL Server. Both contexts are registered as ApplicationDbContext, so
            // consumers depend only on the base type.
            if (configuration["DatabaseProvider"] == "SQLite")
            {
                builder.Services.AddDbContext<ApplicationDbContext, SQLiteApplicationDbContext>(o => o.UseSqlite(connectionString));
            }
            else
            {
                builder.Services.AddDbContext<ApplicationDbContext, MsSqlApplicationDbContext>(o => o.UseSqlServer(connectionString));
            }

            // Identity keeps users and roles in ApplicationDbContext and uses the app's own error
            // describer, sign-in manager and user manager, so SmUserManager is what gets injected
            // as the user manager.
            builder.Services.AddIdentity<AppUser, IdentityRole>(o =>
            {
                if (demo)
                {
                    // konto demo/demo
                    o.Password.RequiredLength = 4;
                    // The chained assignment turns off the digit, upper-case and symbol rules
                    // together. With a minimum length of 4, this accepts the password "demo".
                    o.Password.RequireDigit = o.Password.RequireUppercase = o.Password.RequireNonAlphanumeric = false;
                }
            })
                .AddEntityFrameworkStores<ApplicationDbContext>()
                .AddDefaultTokenProviders()
                .AddErrorDescriber<SmIdentityErrorDescriber>()
                .AddSignInManager<SmSignInManager>()
                .AddUserManager<SmUserManager>();

            builder.Services.ConfigureApplicationCookie(o =>
            {
                o.Cookie.Name = "ELLATRO_BI.Identity.Application";
                o.LoginPath = "/Identity/Account/Login";
                o.LogoutPath = "/Identity/Account/Logout";
                o.AccessDeniedPath = "/Identity/Account/AccessDenied";
                // With a session store the cookie carries only a key, and CustomTicketStore keeps
                // the authentication ticket itself.
                o.SessionStore = new CustomTicketStore();
                // Both redirect events go through ApiStatusOrRedirect. API calls get a bare 401 or
                // 403, while page requests are still sent to the login or access-denied page.
                o.Events.OnRedirectToLogin = context => ApiStatusOrRedirect(context, StatusCodes.Status401Unauthorized);
                o.Events.OnRedirectToAccessDenied = context => ApiStatusOrRedirect(context, StatusCodes.Status403Forbidden);
            });

            builder.Services.AddAuthorization(o =>
            {
                // Policies are registered under the member names, so an Authorize attribute must
                // use nameof(Policy.…) to match them.
                o.AddPolicy(nameof(Policy.RequireDashboardAdmin), Policy.RequireDashboardAdmin);
                o.AddPolicy(nameof(Policy.RequireAplicationAdmin), Policy.RequireAplicationAdmin);
            });
            builder.Services.AddScoped<IAuthorizationHandler, PermissionHandler>();

            builder.Services.AddControllersWithViews().AddNewtonsoftJson();
            builder.Services.AddRazorPages();
            builder.Services.AddSignalR();
            builder.Services.AddMemoryCache();
            builder.Services.AddHttpContextAccessor();

            // The BaseAddress delegate runs each time a typed client is created. A missing or
            // malformed LicenseServer setting therefore fails at that point rather than at
            // startup.
            builder.Services.AddHttpClient<ILicenseService, LicenseService>(c => c.BaseAddress = new Uri(configuration["LicenseServer"]));
            builder.Services.Configure<SendGridSettings>(configuration.GetSection("SendGrid"));
            builder.Services.Configure<Models.Email.EmailTemplatesLinks>(configuration.GetSection("EmailTemplatesLinks"));

            builder.Services.AddScoped<IDashboardRepository, DashboardRepository>();
            builder.Services.AddScoped<ILicenseRepository, LicenseRepository>();
            builder.Services.AddScoped<IPermissionRepository, PermissionRepository>();
            builder.Services.AddScoped<ISessionRepository, SessionRepository>();
            builder.Services.AddScoped<ITeamsRepository, TeamsRepository>();
            builder.Services.AddScoped<IUsersRepository, UsersRepository>();
            builder.Services.AddScoped<IDashboardService, DashboardService>();
            builder.Services.AddScoped<IAdminService, AdminService>();
            builder.Services.AddScoped<IUserService, UserService>();
            builder.Services.AddScoped<IAuthService, AuthService>();
            builder.Services.AddScoped<IAppInfo, AppInfo>();
            builder.Services.AddScoped<IViewRenderer, ViewRenderer>();
            builder.Services.AddScoped<ITemplateEmailSender, EmailSender>();
            // EmailSender serves both the template sender and Identity UI's IEmailSender. Because
            // these are two scoped registrations, each interface gets its own instance within a
            // request.
            builder.Services.AddScoped<Microsoft.AspNetCore.Identity.UI.Services.IEmailSender, EmailSender>();

            // usługi w tle są singletonami: usługi o zasięgu żądania biorą z własnego zakresu
            builder.Services.AddHostedService(sp => ActivatorUtilities.CreateInstance<LicenseRefreshTokenService>(sp,
                sp.CreateScope().ServiceProvider.GetRequiredService<ILicenseService>()));
            // Registered in every environment, not only in the demo.
            builder.Services.AddHostedService<DemoAppStatus>();

            var app = builder.Build();
            // Set right after Build and before seeding, so CreateScope works from here on.
            services = app.Services;

            StimulsoftConfig.Initialize();
            using (var scope = app.Services.CreateScope())
            {
                // Seeding runs once, synchronously, in its own scope before any request is served;
                // if it throws, BuildApp throws and the app does not start. ApplicationBuilder
                // only wraps the scoped provider for the seeder.
                SeedData.EnsurePopulatedAsync(new ApplicationBuilder(scope.ServiceProvider), app.Environment).GetAwaiter().GetResult();
            }

            // Unhandled exceptions and bare error status codes both re-execute /Home/Error; for
            // status codes the code goes in the query, so a 404 becomes /Home/Error?code=404.
            app.UseExceptionHandler("/Home/Error");
            app.UseStatusCodePagesWithReExecute("/Home/Error", "?code={0}");
            app.UseStaticFiles();
            // Routing must come before authentication and authorization so that both see the
            // chosen endpoint and its Authorize metadata.
            app.UseRouting();
            app.UseAuthentication();
            app.UseAuthorization();
            app.MapControllerRoute("default", "{controller=Home}/{action=Index}/{id?}");
            app.MapRazorPages();
            // SignalR clients connect to MainHub at /mainhub.
            app.MapHub<MainHub>("/mainhub");
            return app;
        }

        /// <summary>
        /// Cookie redirect hook: for paths under /api it only sets the status code, and otherwise
        /// it redirects as the default handler would. StartsWithSegments matches whole segments, so
        /// /api and /api/teams get 401 or 403. By contrast, /apidocs or /Dashboards get a 302 to
        /// RedirectUri, which carries the return URL.
        /// </summary>
        private static Task ApiStatusOrRedirect(Microsoft.AspNetCore.Authentication.RedirectContext<Microsoft.AspNetCore.Authentication.Cookies.CookieAuthenticationOptions> context, int statusCode)
        {
            if (context.Request.Path.StartsWithSegments("/api"))
            {
                context.Response.StatusCode = statusCode;
                // sam kod dla pulpitu: bez przekierowania strony błędu (Home/Error) na logowanie
                context.HttpContext.Features.Get<Microsoft.AspNetCore.Diagnostics.IStatusCodePagesFeature>()?.Enabled = false;
            }
            else
            {
                context.Response.Redirect(context.RedirectUri);
            }
            return Task.CompletedTask;
        }
    }
}
