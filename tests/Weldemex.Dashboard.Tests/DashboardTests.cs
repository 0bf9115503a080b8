/*
 * Exercises the dashboard pages against the demo fixture. A user created by DesignerAsync saves
 * dashboards the way the designer page does. The home controller then lists, opens, exports,
 * renames, shares, marks as startup and deletes them. Assertions read the database through
 * AsNoTracking queries or other scopes. One test also listens on the SignalR hub for list-change
 * notifications.
 */
using System.Text;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.EntityFrameworkCore;
using Stimulsoft.Report;
using Weldemex.Dashboard.Controllers;
using Weldemex.Dashboard.Data;
using Weldemex.Dashboard.Data.Models;
using Weldemex.Dashboard.Models.ViewModel;
using Xunit;

namespace Weldemex.Dashboard.Tests
{
    [Collection("demo")]
    public class DashboardTests
    {
        private readonly DemoDashboard web;

        public DashboardTests(DemoDashboard web) => this.web = web;

        /// <summary>
        /// Each test's user is created here with DA_EDYCJA, which saving and the
        /// RequireDashboardAdmin check below depend on.
        /// </summary>
        private async Task<AppUser> DesignerAsync(string email)
        {
            var user = await web.CreateUserAsync(email, "Haslo#123");
            await web.GrantAsync(user, Permission.SymbolType.DA_EDYCJA);
            return user;
        }

        /// <summary>Saves a dashboard as the designer page does: the report document from GetReport, posted back to SaveReport.</summary>
        private async Task<string> SaveFromDesignerAsync(AppUser user, string name, string id = null)
        {
            // Passing an existing id saves over that dashboard.
            id ??= Guid.NewGuid().ToString();
            using var scope = web.Scope();
            var designer = web.ControllerFor<DesignerController>(scope, user);
            // GetReport answers with the report document as bytes, which are posted back as UTF-8
            // text.
            var document = (FileContentResult)await designer.GetReport(id);
            // SaveReportAsync reads the report and its name from the request form, so the form is
            // set on the request directly.
            designer.ControllerContext.HttpContext.Request.Form = new Microsoft.AspNetCore.Http.FormCollection(new()
            {
                ["report"] = Encoding.UTF8.GetString(document.FileContents), ["reportName"] = name
            });
            Assert.IsType<OkResult>(await designer.SaveReportAsync(id));
            return id;
        }

        [Fact]
        public async Task DashboardSavedInTheDesignerIsListedOpensAndExports()
        {
            var user = await DesignerAsync("projektant@firma.example");
            var id = await SaveFromDesignerAsync(user, "Sprzedaż");

            using var scope = web.Scope();
            var home = web.ControllerFor<HomeController>(scope, user);
            var view = Assert.IsType<ViewResult>(await home.Index(id));
            Assert.Equal("Sprzedaż", ((DashboardPreviewViewModel)view.Model).Dashboard.Name);
            // the exported report is the saved one, with the signed-in user in its UserName variable
            var stored = new StiReport().Load(((FileContentResult)await home.ExportPdfAsync(id)).FileContents);
            Assert.Equal(("Sprzedaż", "projektant@firma.example"), (stored.ReportName, stored.Dictionary.Variables["UserName"].Value));
            Assert.IsType<NotFoundResult>(await home.GetXml(id)); // szablon tylko dla konta serwisowego

            // saved again: the stored dashboard gets the new modification date
            var dashboards = web.Service<ApplicationDbContext>(scope).Dashboards.AsNoTracking();
            var saved = await dashboards.SingleAsync(d => d.DashboardId == id);
            await SaveFromDesignerAsync(user, "Sprzedaż", id);
            Assert.True((await dashboards.SingleAsync(d => d.DashboardId == id)).ModificationDate > saved.ModificationDate);
        }

        [Fact]
        public async Task DashboardIsRenamedAndSharedWithATeamAndClientsAreTold()
        {
            var user = await DesignerAsync("autor@firma.example");
            var id = await SaveFromDesignerAsync(user, "Koszty");
            var told = new List<string>();
            // The anonymous hub client connects before any change, so it can receive every
            // notification.
            await using var hub = new HubConnectionBuilder().WithUrl(web.Url + "/mainhub").Build();
            // The handler runs off the test's thread, so the list is locked on both sides.
            hub.On<string, string>("DashboardListChanged", (dashboard, message) => { lock (told) told.Add(dashboard); });
            await hub.StartAsync();

            int teamId;
            using var scope = web.Scope();
            var context = web.Service<ApplicationDbContext>(scope);
            var reader = await web.CreateUserAsync("czytelnik@firma.example", "Haslo#123");
            await web.GrantAsync(reader, Permission.SymbolType.DA_PODGLAD);
            var team = new Team { Name = "Finanse", Users = new List<AppUser> { await context.Users.FindAsync(reader.Id) } };
            context.Teams.Add(team);
            await context.SaveChangesAsync();
            teamId = team.Id;

            var home = web.ControllerFor<HomeController>(scope, user);
            await home.ChangeNameAsync(new HomeController.ChangeNameDashboardViewModel { DashboardId = id, DashboardName = "Koszty 2025" });
            // Preview without Edit is stored as a DashboardTeam with Edit false.
            var shared = (JsonResult)await home.Share(new DashboardPreviewViewModel { Share = new DashboardShareViewModel { DashboardId = id,
                Teams = new() { new ShareItem { Id = teamId.ToString(), Preview = true } }, Users = new() } });

            Assert.Equal("Pomyślnie udostępniono.", ((Toastr.ViewModel)shared.Value).Message);
            Assert.Equal("Koszty 2025", (await context.Dashboards.AsNoTracking().SingleAsync(d => d.DashboardId == id)).Name);
            Assert.True(await context.Set<DashboardTeam>().AnyAsync(t => t.DashboardId == id && t.TeamId == teamId && !t.Edit));
            using var readerScope = web.Scope();
            var readerHome = web.ControllerFor<HomeController>(readerScope, reader);
            // The reader opens the dashboard through the team share.
            Assert.Equal("Koszty 2025", ((DashboardPreviewViewModel)((ViewResult)await readerHome.Index(id)).Model).Dashboard.Name);
            // Notifications arrive asynchronously, and the pause gives them time. Two for this id
            // are expected across the rename and the share.
            await Task.Delay(500);
            lock (told) Assert.Equal(2, told.Count(d => d == id));
        }

        [Fact]
        public async Task StartupDashboardIsOpenedFirstAndADeletedOneIsGone()
        {
            var user = await DesignerAsync("start@firma.example");
            var first = await SaveFromDesignerAsync(user, "A");
            var second = await SaveFromDesignerAsync(user, "B");
            using var scope = web.Scope();
            var home = web.ControllerFor<HomeController>(scope, user);

            await home.SetStartup(new HomeController.SetStartupDto { DashboardId = second, Checked = true });
            // Index with no id redirects to the startup dashboard.
            Assert.Equal(second, ((RedirectToActionResult)await home.Index(null)).RouteValues["id"]);

            Assert.IsType<RedirectToActionResult>(await home.DeleteAsync(second));
            Assert.False(await web.Service<ApplicationDbContext>(scope).Dashboards.AnyAsync(d => d.DashboardId == second));
            // Once the startup dashboard is deleted, Index redirects to the other dashboard the
            // user saved.
            Assert.Equal(first, ((RedirectToActionResult)await home.Index(null)).RouteValues["id"]);
        }

        [Fact]
        public async Task UserWithoutThePermissionIsRefused()
        {
            var author = await DesignerAsync("wlasciciel@firma.example");
            var id = await SaveFromDesignerAsync(author, "Tajny");
            var viewer = await web.CreateUserAsync("bez-uprawnien@firma.example", "Haslo#123");
            await web.GrantAsync(viewer, Permission.SymbolType.DA_PODGLAD);
            using var scope = web.Scope();

            var authorization = web.Service<IAuthorizationService>(scope);
            Assert.False((await authorization.AuthorizeAsync(WebDashboard.Principal(viewer), "RequireDashboardAdmin")).Succeeded);
            Assert.True((await authorization.AuthorizeAsync(WebDashboard.Principal(author), "RequireDashboardAdmin")).Succeeded);
            Assert.IsType<ViewResult>(await web.ControllerFor<HomeController>(scope, viewer).Index(null)); // nic nie udostępniono
            // Without DA_EDYCJA, opening the designer redirects to the Home controller.
            var edit = await web.ControllerFor<DesignerController>(scope, viewer).IndexAsync(id);
            Assert.Equal("Home", ((RedirectToActionResult)edit).ControllerName);
        }

        [Fact]
        public async Task AvatarFallsBackToTheDefaultImage()
        {
            var user = await DesignerAsync("avatar@firma.example");
            using var scope = web.Scope();
            var home = web.ControllerFor<HomeController>(scope, user);
            // With no avatar row, GetAvatar serves the default image file. Once a row exists, its
            // bytes are served.
            Assert.Equal("/img/avatars/default.png", ((VirtualFileResult)await home.GetAvatar(user.Id)).FileName);
            var context = web.Service<ApplicationDbContext>(scope);
            context.Avatars.Add(new Avatar { AppUserId = user.Id, File = new byte[] { 7 } });
            await context.SaveChangesAsync();
            Assert.Equal(new byte[] { 7 }, ((FileContentResult)await home.GetAvatar(user.Id)).FileContents);
        }

        [Fact]
        public async Task ErrorPageExplainsTheStatus()
        {
            var user = await DesignerAsync("blad@firma.example");
            using var scope = web.Scope();
            var error = (ViewResult)await web.ControllerFor<HomeController>(scope, user).ErrorAsync("404");
            Assert.Equal("Nie znaleziono", ((ErrorViewModel)error.Model).Title);
            // Requested over HTTP, Home/Error redirects to the Identity error page and keeps the
            // code.
            Assert.Equal("/Identity/Error?code=404", (await web.NewBrowser().GetAsync("/Home/Error?code=404")).Headers.Location.OriginalString);
        }
    }
}
