/*
 * Drives AdminController as a signed-in administrator would, against the production and demo
 * configurations, and checks what reaches the database, the mails and the authorisation policy.
 * Admin is the shared helper. It finds or creates the administrator, renders an action's result to
 * decoded HTML, and binds a page's form, with the user's edits, into the model the matching post
 * action takes. A typical test renders a page, binds its form, posts it to the controller and
 * reads the outcome through a new scope. Toast replies are unpacked by Admin.Message from the
 * JsonResult.
 */
using System.Globalization;
using System.Net;
using System.Security.Claims;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Routing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;
using Weldemex.Dashboard.Controllers;
using Weldemex.Dashboard.Data;
using Weldemex.Dashboard.Data.Models;
using Weldemex.Dashboard.Models.ViewModel;
using Weldemex.Dashboard.Repository;
using Weldemex.Dashboard.Services;
using Xunit;
using static Weldemex.Dashboard.Data.Models.Permission;

namespace Weldemex.Dashboard.Tests
{
    /// <summary>
    /// Shares the "production" fixture, so all tests here see the same database. Each creates users
    /// under its own address.
    /// </summary>
    [Collection("production")]
    public class AdminTests
    {
        private readonly ProductionDashboard web;

        public AdminTests(ProductionDashboard web) => this.web = web;

        [Fact]
        public async Task AdminListsUsersAndChangesPermissionsTeamsAndName()
        {
            var user = await web.CreateUserAsync("marek@firma.example", "Haslo#123");
            using var scope = web.Scope();
            var admin = web.ControllerFor<AdminController>(scope, await Admin.UserAsync(web));
            // TeamsCreate does not hand back the team, so its id is looked up by name.
            await admin.TeamsCreate(new Team { Name = "Sprzedaż" });
            var team = await web.Service<ApplicationDbContext>(scope).Teams.SingleAsync(t => t.Name == "Sprzedaż");

            // "Users" sets the action route value, so the Users view is the one rendered.
            var list = await Admin.RenderAsync(admin, await admin.Users(), "Users");
            Assert.Contains("marek@firma.example", list);
            // The trailing "<" matches the supervisor login only as element text.
            Assert.DoesNotContain(Supervisor.Login + "<", list);

            var page = await Admin.RenderAsync(admin, await admin.PermissionUser(user.Id), "PermissionUser");
            // The changes tick the DA_EDYCJA box, give it an end date and attach the team, on top
            // of what the rendered form already holds.
            var form = await Admin.BindAsync<UserDetailsViewModel>(admin, page, "/Admin/PermissionUser",
                ("User.DisplayName", "Marek Nowak"), ("PermissionsChecked[DA_EDYCJA]", "true"), ("PermissionsDateTo[DA_EDYCJA]", "2099-12-31"),
                ("User.CheckedTeamsIds", team.Id.ToString()));
            // A redirect means the post was accepted. A failed validation would render the page
            // again.
            Assert.IsType<RedirectToActionResult>(await admin.PermissionUser(form));

            // A fresh scope has its own DbContext, so the query reads stored rows rather than
            // entities the controller's context tracks.
            using var check = web.Scope();
            var saved = await web.Service<ApplicationDbContext>(check).Users.Include(u => u.Teams).Include(u => u.AdmitedPermissions).ThenInclude(p => p.Permission).SingleAsync(u => u.Id == user.Id);
            Assert.Equal("Marek Nowak", saved.DisplayName);
            Assert.Equal(new DateTime(2099, 12, 31), Assert.Single(saved.AdmitedPermissions, p => p.Permission.Symbol == SymbolType.DA_EDYCJA).DateTo);
            Assert.Equal(team.Id, Assert.Single(saved.Teams).Id);
        }

        [Fact]
        public async Task AdminBlocksAndDeletesAUser()
        {
            var user = await web.CreateUserAsync("ola@firma.example", "Haslo#123");
            using var scope = web.Scope();
            var admin = web.ControllerFor<AdminController>(scope, await Admin.UserAsync(web));
            var page = await Admin.RenderAsync(admin, await admin.PermissionUser(user.Id), "PermissionUser");
            // Ticking User.Block is expected to lock the account out in Identity.
            await admin.PermissionUser(await Admin.BindAsync<UserDetailsViewModel>(admin, page, "/Admin/PermissionUser", ("User.Block", "true")));
            var manager = web.Service<UserManager<AppUser>>(web.Scope());
            Assert.True(await manager.IsLockedOutAsync(await manager.FindByIdAsync(user.Id)));

            // Deletion sets IsDeleted: FindByIdAsync still finds the user afterwards.
            Assert.Equal("Usunięto użytkownika.", Admin.Message(await admin.DeleteUser(new AppUser { Id = user.Id })));
            Assert.True((await web.Service<UserManager<AppUser>>(web.Scope()).FindByIdAsync(user.Id)).IsDeleted);
            // The partial list no longer contains the deleted user.
            Assert.DoesNotContain("ola@firma.example", await Admin.RenderAsync(admin, await admin.UsersListPartial()));
        }

        [Fact]
        public async Task TheLastAdminCannotGiveUpTheAdminPermission()
        {
            using var scope = web.Scope();
            var admin = web.ControllerFor<AdminController>(scope, await Admin.UserAsync(web));
            var id = (await Admin.UserAsync(web)).Id;
            var page = await Admin.RenderAsync(admin, await admin.PermissionUser(id), "PermissionUser");
            // A null change removes the ticked AD_ADMIN value and leaves only the hidden "false",
            // so the permission is posted as unchecked.
            var result = await admin.PermissionUser(await Admin.BindAsync<UserDetailsViewModel>(admin, page, "/Admin/PermissionUser", ("PermissionsChecked[AD_ADMIN]", null)));

            // Instead of redirecting, the result renders the page again with the refusal, which
            // the test expects because no other user holds AD_ADMIN.
            Assert.Contains("Nie można usunąć uprawnienia Administrator ponieważ nie ma innego użytkownika z takim uprawnieniem.", await Admin.RenderAsync(admin, result, "PermissionUser"));
            // The permission is still held after the refused post.
            Assert.True(await web.Service<IUsersRepository>(web.Scope()).HasPermissionAsync(WebDashboard.Principal(await Admin.UserAsync(web)), SymbolType.AD_ADMIN));
        }

        [Fact]
        public async Task AdminEndsSessionsButTheLicenceServerRefusesToEndTheLastOne()
        {
            var user = await web.CreateUserAsync("jan@firma.example", "Haslo#123");
            // Two sessions for the user, one Desktop and one with the default application type.
            // They are saved in a scope disposed before the controller is made.
            using (var seed = web.Scope())
            {
                var context = web.Service<ApplicationDbContext>(seed);
                context.UserSessions.AddRange(new UserSession { UserId = user.Id, ApplicationType = ApplicationType.Desktop, OperatingSystem = "Windows 10" },
                    new UserSession { UserId = user.Id, OperatingSystem = "Linux" });
                await context.SaveChangesAsync();
            }
            using var scope = web.Scope();
            var admin = web.ControllerFor<AdminController>(scope, await Admin.UserAsync(web));
            var sessions = await Admin.RenderAsync(admin, await admin.Sessions(user.Id));
            Assert.Contains("Windows 10", sessions);

            // Binds the first kill form on the rendered page. Which session that is depends on
            // render order, so the test only checks that the other one remains.
            var killed = await Admin.BindAsync<UserSession>(admin, sessions, "/Admin/KillSession");
            admin = web.ControllerFor<AdminController>(web.Scope(), await Admin.UserAsync(web));
            // A redirect follows a removed session.
            Assert.IsType<RedirectToActionResult>(await admin.KillSession(killed));
            var left = await web.Service<ApplicationDbContext>(web.Scope()).UserSessions.Where(s => s.UserId == user.Id).ToListAsync();
            Assert.NotEqual(killed.Id, Assert.Single(left).Id);

            // Killing the remaining session leaves it in place: the user keeps exactly one.
            await admin.KillSession(left[0]);
            Assert.Single(web.Service<ApplicationDbContext>(web.Scope()).UserSessions.Where(s => s.UserId == user.Id));
        }

        [Fact]
        public async Task AdminCreatesRenamesFillsAndDeletesATeam()
        {
            var (ala, iza) = (await web.CreateUserAsync("ala@firma.example", "Haslo#123"), await web.CreateUserAsync("iza@firma.example", "Haslo#123"));
            using var scope = web.Scope();
            var admin = web.ControllerFor<AdminController>(scope, await Admin.UserAsync(web));
            // The Id of 7 passed in is not relied on: the stored id is found by name below.
            Assert.Equal("Pomyślnie dodano zespół.", Admin.Message(await admin.TeamsCreate(new Team { Id = 7, Name = "Zakupy" })));
            var teams = web.Service<ApplicationDbContext>(web.Scope()).Teams;
            var id = (await teams.SingleAsync(t => t.Name == "Zakupy")).Id;
            Assert.Equal("Pomyślnie zmieniono nazwę zespołu.", Admin.Message(await admin.TeamsEdit(new Team { Id = id, Name = "Logistyka" })));
            // Attaches the first user to the renamed team before the team form is rendered.
            await admin.TeamsAddUser(new UsersRequestViewModel { UserId = ala.Id, TeamId = id });

            var page = await Admin.RenderAsync(admin, await admin.Teams(), "Teams");
            Assert.Contains("Logistyka", page);
            // Finds the position of this team in the Teams form list. For example,
            // name="Teams[2].Id" value="15" with id 15 gives index "2".
            var index = Regex.Match(page, $"name=\"Teams\\[(\\d+)\\].Id\" value=\"{id}\"").Groups[1].Value;
            // The change replaces the first AttachedUsersIds entry of that team with the second
            // user. The assertion below expects that to leave only this user attached.
            var form = await Admin.BindAsync<TeamsViewModel>(admin, page, "/Admin/TeamsUsersSave", ($"Teams[{index}].AttachedUsersIds", iza.Id));
            Assert.Equal("Pomyślnie zedytowano zespoły.", Admin.Message(await admin.TeamsUsersSave(form)));
            Assert.Equal(new[] { iza.Id }, (await web.Service<ApplicationDbContext>(web.Scope()).Teams.Include(t => t.Users).SingleAsync(t => t.Id == id)).Users.Select(u => u.Id));

            Assert.Equal("Pomyślnie usunięto zespół.", Admin.Message(await admin.TeamsDelete(new Team { Id = id })));
            Assert.False(await web.Service<ApplicationDbContext>(web.Scope()).Teams.AnyAsync(t => t.Id == id));
        }

        [Fact]
        public async Task InvitationAndInstallerAreMailed()
        {
            using var scope = web.Scope();
            var admin = web.ControllerFor<AdminController>(scope, await Admin.UserAsync(web));
            Assert.Equal("Wysłano zaproszenie.", Admin.Message(await admin.SendInviteAsync(new UsersRequestViewModel { Email = "nowy@firma.example" })));
            // The register link carries the invited address as a query parameter.
            Assert.Contains(web.Mails(), m => m.Contains("nowy@firma.example") && m.Contains("/Identity/Account/Register?email="));
            var invited = await web.Service<ApplicationDbContext>(web.Scope()).Users.Include(u => u.AdmitedPermissions).ThenInclude(p => p.Permission).SingleAsync(u => u.UserName == "nowy@firma.example");
            // An invited user gets the four view symbols, compared in enum order.
            Assert.Equal(new[] { SymbolType.AN_PODGLAD, SymbolType.AR_PODGLAD, SymbolType.DA_PODGLAD, SymbolType.RA_PODGLAD }, invited.AdmitedPermissions.Select(p => p.Permission.Symbol).Order());
            // till the invited user registers, no password opens the account
            Assert.False(await web.Service<UserManager<AppUser>>(scope).CheckPasswordAsync(invited, Supervisor.Password));
            // A second invite to the same address is refused with a message.
            Assert.Equal("Użytkownik z takim adresem email już istnieje.", Admin.Message(await admin.SendInviteAsync(new UsersRequestViewModel { Email = "nowy@firma.example" })));

            Assert.Equal("Pomyślnie wysłano instalator.", Admin.Message(await admin.SendInstallationAsync(new UsersRequestViewModel { UserId = invited.Id, Message = "Pobierz aplikacje" })));
            Assert.Contains(web.Mails(), m => m.Contains("nowy@firma.example") && m.Contains("Pobierz aplikacje"));

            Assert.Equal("Wysłano zaproszenie.", Admin.Message(await admin.SendInviteAsync(new UsersRequestViewModel { Email = "jan+bi@firma.example" })));
            // "+" and "@" are percent-encoded in the register link, as %2B and %40.
            Assert.Contains(web.Mails(), m => m.Contains("/Identity/Account/Register?email=jan%2Bbi%40firma.example"));
        }

        [Fact]
        public async Task LicenceReactivationShowsTheLicenceServersRefusal()
        {
            using var scope = web.Scope();
            var admin = web.ControllerFor<AdminController>(scope, await Admin.UserAsync(web));
            // The GET redirects to the identity licence page, with the admin licence page as
            // returnUrl.
            Assert.Equal("/Identity/Account/License?returnUrl=/Admin/License", Assert.IsType<LocalRedirectResult>(await admin.LicenseAsync()).Url);

            await admin.LicenseAsync(new ActivateLicenseViewModel { Pin = new[] { "1", "2", "3", "4" } });
            // The licence server's refusal text reaches the toast kept in TempData, and no licence
            // row is stored.
            Assert.Contains(LicenseServer.Program.Refusal, (string)admin.TempData[Toastr.VIEW_DATA_KEY]);
            Assert.False(await web.Service<ApplicationDbContext>(scope).Licenses.AnyAsync());
        }

        [Fact]
        public async Task OnlyAnAdminPassesTheAdministrationPolicy()
        {
            var user = await web.CreateUserAsync("kasia@firma.example", "Haslo#123");
            using var scope = web.Scope();
            var authorization = web.Service<IAuthorizationService>(scope);
            // The policy name is used as registered. A user without admin rights fails it.
            Assert.False((await authorization.AuthorizeAsync(WebDashboard.Principal(user), "RequireAplicationAdmin")).Succeeded);
            Assert.True((await authorization.AuthorizeAsync(WebDashboard.Principal(await Admin.UserAsync(web)), "RequireAplicationAdmin")).Succeeded);
            // An anonymous browser asking for the users list is redirected to the login page.
            Assert.Contains("/Identity/Account/Login", (await web.NewBrowser().GetAsync("/Admin/Users")).Headers.Location.OriginalString);
        }
    }

    /// <summary>
    /// Uses the "demo" fixture, where Admin.UserAsync returns the demo user.
    /// </summary>
    [Collection("demo")]
    public class AdminDemoTests
    {
        private readonly DemoDashboard web;

        public AdminDemoTests(DemoDashboard web) => this.web = web;

        [Fact]
        public async Task DemoRefusesInvitationsInstallerAndDeletion()
        {
            using var scope = web.Scope();
            var admin = web.ControllerFor<AdminController>(scope, await Admin.UserAsync(web));
            var demo = await web.Service<UserManager<AppUser>>(scope).FindByNameAsync("demo");
            Assert.Equal("Dodawanie użytkowników w wersji demo jest niedostępne.", Admin.Message(await admin.SendInviteAsync(new UsersRequestViewModel { Email = "gosc@firma.example" })));
            Assert.Equal("Opcja jest niedostępna w wersji demo.", Admin.Message(await admin.SendInstallationAsync(new UsersRequestViewModel { UserId = demo.Id })));
            Assert.Equal("Opcja jest niedostępna w wersji demo.", Admin.Message(await admin.DeleteUser(demo)));
            // None of the refused actions leaves a user or a mail behind.
            Assert.Null(await web.Service<UserManager<AppUser>>(scope).FindByNameAsync("gosc@firma.example"));
            Assert.DoesNotContain(web.Mails(), m => m.Contains("gosc@firma.example"));
        }
    }

    /// <summary>The administration as a signed-in administrator uses it: the controller from the application's services, its views rendered and its forms bound.</summary>
    internal static class Admin
    {
        /// <summary>The administrator: demo in the demo configuration, else one user given the admin permission by the application.</summary>
        public static async Task<AppUser> UserAsync(WebDashboard web)
        {
            // The scope is disposed on return, so the returned user is detached from the context
            // that loaded it.
            using var scope = web.Scope();
            var manager = web.Service<UserManager<AppUser>>(scope);
            // Prefers demo. In the production configuration, the first call creates the admin and
            // gives it the admin permission, and later calls find the same user by name.
            var admin = await manager.FindByNameAsync("demo") ?? await manager.FindByNameAsync("admin@firma.example");
            if (admin == null)
            {
                await web.CreateUserAsync("admin@firma.example", "Admin#123");
                admin = await manager.FindByNameAsync("admin@firma.example");
                await web.Service<IPermissionRepository>(scope).AddAdminPermissionAsync(admin);
            }
            return admin;
        }

        public static async Task<string> RenderAsync(Controller controller, IActionResult result, string action = null)
        {
            // A view result that names no view is looked up by the action route value, so setting
            // it on RouteData and the descriptor chooses the view that renders.
            controller.RouteData.Values["action"] = controller.ControllerContext.ActionDescriptor.RouteValues["action"] = action;
            var body = new MemoryStream();
            // Replacing the response body captures the rendered output.
            controller.Response.Body = body;
            await result.ExecuteResultAsync(controller.ControllerContext);
            // Razor HTML-encodes non-ASCII characters and quotes, so decoding lets assertions
            // match the Polish text directly.
            return WebUtility.HtmlDecode(Encoding.UTF8.GetString(body.ToArray()));
        }

        /// <summary>Binds the first form of the page that posts to <paramref name="action"/>, as a browser sends it, with the user's changes (null unchecks a box).</summary>
        public static async Task<T> BindAsync<T>(Controller controller, string page, string action, params (string Name, string Value)[] changes) where T : class, new()
        {
            // The action may be followed by a query string. The lazy body stops at the first
            // </form>. With no matching form, the body is empty and the model binds only the
            // changes.
            var form = Regex.Match(page, $"<form[^>]*action=\"{action}[^\"]*\"[^>]*>(.*?)</form>", RegexOptions.Singleline).Groups[1].Value;
            var fields = new List<(string Name, string Value)>();
            // The attribute pattern skips quoted values, so a '>' inside a value does not end the
            // tag.
            foreach (Match input in Regex.Matches(form, "<input((?:[^>\"]|\"[^\"]*\")*)>"))
            {
                // An attribute without a value, such as checked, maps to an empty string.
                var attributes = Regex.Matches(input.Groups[1].Value, "([\\w-]+)(?:=\"([^\"]*)\")?").ToDictionary(a => a.Groups[1].Value, a => a.Groups[2].Value);
                var box = attributes.GetValueOrDefault("type") == "checkbox";
                // Unticked checkboxes send nothing, as in a browser. The hidden "false" input that
                // follows a checkbox is kept as it stands.
                if (attributes.TryGetValue("name", out var name) && (!box || attributes.ContainsKey("checked")))
                    fields.Add((name, attributes.GetValueOrDefault("value", "")));
            }
            foreach (var change in changes)
            {
                // Skipping "false" entries makes a change target the ticked value, not the hidden
                // one. For example, ("X","true"),("X","false") with ("X",null) leaves only
                // "false", so the box binds as false.
                var at = fields.FindIndex(f => f.Name == change.Name && f.Value != "false");
                if (at >= 0) fields.RemoveAt(at);
                // A new value goes where the old one was, or to the front. An unticked box with
                // ("X","true") yields "true" before the hidden "false", and the first value wins.
                if (change.Value != null) fields.Insert(Math.Max(at, 0), change);
            }
            // Repeated names, such as the ticked value and the hidden false, become one
            // multi-value entry.
            var values = fields.GroupBy(f => f.Name).ToDictionary(g => g.Key, g => new StringValues(g.Select(f => f.Value).ToArray()));
            var model = new T();
            // Invariant culture makes dates such as 2099-12-31 parse whatever the machine culture.
            // The empty prefix binds the names as the form writes them.
            Assert.True(await controller.TryUpdateModelAsync(model, "", new FormValueProvider(BindingSource.Form, new FormCollection(values), CultureInfo.InvariantCulture)));
            return model;
        }

        /// <summary>
        /// Fails the test unless the action answered with a toast JsonResult.
        /// </summary>
        public static string Message(IActionResult result) => ((Toastr.ViewModel)Assert.IsType<JsonResult>(result).Value).Message;
    }
}
