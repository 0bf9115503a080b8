/*
 * Exercises the Identity pages of the dashboard. Most go through an HTTP browser on the demo
 * configuration, where the test reads the redirect Location instead of following it and scrapes
 * hidden fields out of returned pages. Without a licence, sign-in leads to the licence page, and
 * activations are refused by the licence server. Confirmation and reset flows take their tokens
 * from hidden fields or captured mails and then check the stored account through UserManager.
 * Logout and ProfileTests call page-model handlers directly, through PageFor, with model state set
 * by hand.
 */
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.EntityFrameworkCore;
using Weldemex.Dashboard.Areas.Identity.Pages.Account;
using Weldemex.Dashboard.Data;
using Weldemex.Dashboard.Data.Models;
using Xunit;

namespace Weldemex.Dashboard.Tests
{
    [Collection("demo")]
    public class IdentityPagesTests
    {
        private readonly DemoDashboard web;

        public IdentityPagesTests(DemoDashboard web) => this.web = web;

        [Fact]
        public async Task NewDatabaseIsSeeded()
        {
            using var scope = web.Scope();
            var context = web.Service<ApplicationDbContext>(scope);
            // Seed counts: 12 permissions and 4 configuration rows, and the roles are compared by
            // normalized name in sorted order.
            Assert.Equal(12, await context.Permissions.CountAsync());
            Assert.Equal(new[] { "ADMIN", "PODGLAD" }, await context.Roles.Select(r => r.NormalizedName).OrderBy(n => n).ToArrayAsync());
            Assert.Equal(4, await context.ApplicationConfiguration.CountAsync());
            var demo = await context.Users.Include(u => u.AdmitedPermissions).ThenInclude(p => p.Permission).SingleAsync(u => u.UserName == "demo");
            Assert.True(demo.HasPermission(Permission.SymbolType.AD_ADMIN));
            // Besides demo, which holds AD_ADMIN, the seed also creates the supervisor login.
            Assert.True(await context.Users.AnyAsync(u => u.UserName == Supervisor.Login));
        }

        [Fact]
        public async Task WithoutLicenceLoginLeadsToTheLicencePage()
        {
            var browser = web.NewBrowser();
            // Every page redirects to the licence page while no licence is stored.
            Assert.Equal("/Identity/Account/License", (await browser.GetAsync("/Identity/Account/Login")).Headers.Location.OriginalString);
            // An unauthenticated request to the root goes to login, with the root path encoded in
            // ReturnUrl.
            Assert.Equal("/Identity/Account/Login?ReturnUrl=%2F", (await browser.GetAsync("/")).Headers.Location.PathAndQuery);
        }

        [Fact]
        public async Task LoginOfAnAdminWithoutLicenceGoesToTheLicencePageAndEmptyFieldsAreReported()
        {
            var browser = web.NewBrowser();
            var response = await browser.PostFormAsync("/Identity/Account/Login", ("Input.Email", "demo"), ("Input.Password", "demo"));
            // Valid admin credentials lead to the licence page, possibly with a query string.
            Assert.StartsWith("/Identity/Account/License", response.Headers.Location.OriginalString);

            // Empty fields render the page again with both required messages, instead of
            // redirecting.
            var empty = await Browser.TextAsync(await browser.PostFormAsync("/Identity/Account/Login", ("Input.Email", ""), ("Input.Password", "")));
            Assert.Contains("Email jest wymagany.", empty);
            Assert.Contains("Hasło jest wymagane.", empty);
        }

        [Fact]
        public async Task LogoutSignsOut()
        {
            var user = await web.CreateUserAsync("jola@firma.example", "Haslo#123");
            using var scope = web.Scope();
            var page = web.PageFor<LogoutModel>(scope, user);
            await page.OnGet();
            // the identity cookie is deleted
            Assert.StartsWith("ELLATRO_BI.Identity.Application=;", page.Response.Headers.SetCookie.ToString());
        }

        [Fact]
        public async Task LicenceActivationShowsTheLicenceServersRefusal()
        {
            // Repeating Input.Pin posts the four digits as one array field.
            var response = await web.NewBrowser().PostFormAsync("/Identity/Account/License", ("Input.NIP", "5250001009"),
                ("Input.Pin", "1"), ("Input.Pin", "2"), ("Input.Pin", "3"), ("Input.Pin", "4"));
            Assert.Contains("Nieudana próba autoryzacji aplikacji przez serwer licencji.", await Browser.TextAsync(response));
            using var scope = web.Scope();
            // A refused activation stores no licence.
            Assert.False(await web.Service<ApplicationDbContext>(scope).Licenses.AnyAsync());
        }

        [Fact]
        public async Task RegisterAdminWithAWrongPinIsRefused()
        {
            var browser = web.NewBrowser();
            var response = await browser.PostFormAsync("/Identity/Account/RegisterAdmin", ("Input.Email", "admin@firma.example"),
                ("Input.Pin", "1"), ("Input.Pin", "2"), ("Input.Pin", "3"), ("Input.Pin", "4"));
            Assert.Contains("Błędny PIN", await Browser.TextAsync(response));
            // Without any PIN field, the required message appears instead of the wrong-PIN one.
            var noPin = await browser.PostFormAsync("/Identity/Account/RegisterAdmin", ("Input.Email", "admin@firma.example"));
            Assert.Contains("PIN jest wymagane.", await Browser.TextAsync(noPin));
        }

        [Fact]
        public async Task InvitedUserRegistersWithTheTokenAndGetsTheMails()
        {
            // Starts as an invited user would: unconfirmed and without a password.
            var user = await web.CreateUserAsync("anna@firma.example", null, confirmed: false);
            string code;
            using (var scope = web.Scope())
            {
                var token = await web.Service<UserManager<AppUser>>(scope).GenerateEmailConfirmationTokenAsync(user);
                // Base64Url-encodes the token for the link's code parameter.
                code = WebEncoders.Base64UrlEncode(Encoding.UTF8.GetBytes(token));
            }
            var browser = web.NewBrowser();
            var path = $"/Identity/Account/Register?email={user.Email}&code={code}";
            // A bad Input.Token is refused even though the link carries a valid code.
            var wrongToken = await browser.PostFormAsync(path, ("Input.Email", user.Email), ("Input.Token", "zly"), ("Input.Password", "Haslo#123"), ("Input.ConfirmPassword", "Haslo#123"));
            Assert.Contains("Nie można zarejestrować konta.", await Browser.TextAsync(wrongToken));

            var page = await browser.GetTextAsync(path);
            // The valid token is read from the hidden Input.Token field of the rendered page.
            var token2 = Regex.Match(page, "id=\"Input_Token\" name=\"Input.Token\" value=\"([^\"]+)\"").Groups[1].Value;
            var response = await browser.PostFormAsync(path, ("Input.Email", user.Email), ("Input.Token", token2), ("Input.Password", "Haslo#123"), ("Input.ConfirmPassword", "Haslo#123"));

            Assert.Equal("/Identity/Account/RegisterSuccess", response.Headers.Location.OriginalString);
            // once registered, a wrong token sets no new password
            await browser.PostFormAsync(path, ("Input.Email", user.Email), ("Input.Token", "zly"), ("Input.Password", "Obcy#1234"), ("Input.ConfirmPassword", "Obcy#1234"));
            using var check = web.Scope();
            var manager = web.Service<UserManager<AppUser>>(check);
            var registered = await manager.FindByNameAsync(user.UserName);
            // The password is still the one set at registration: the later wrong-token post
            // changed nothing.
            Assert.True(registered.EmailConfirmed && await manager.CheckPasswordAsync(registered, "Haslo#123"));
            Assert.Contains(web.Mails(), m => m.Contains("anna@firma.example") && m.Contains("Potwierdzenie rejestracji"));
            // Registration sends both a confirmation mail and a mail with the desktop download
            // link.
            Assert.Contains(web.Mails(), m => m.Contains("anna@firma.example") && m.Contains("api/User/DownloadDesktop"));
        }

        [Fact]
        public async Task ForgotPasswordMailsTheResetLinkThatSetsANewPassword()
        {
            var user = await web.CreateUserAsync("piotr@firma.example", "Stare#123");
            var browser = web.NewBrowser();
            var sent = await browser.PostFormAsync("/Identity/Account/ForgotPassword", ("Input.Email", user.Email));
            Assert.Equal("/Identity/Account/ForgotPasswordConfirmation", sent.Headers.Location.OriginalString);
            var unknown = await browser.PostFormAsync("/Identity/Account/ForgotPassword", ("Input.Email", "nikt@firma.example"));
            // An unknown address gets the same confirmation redirect as a known one.
            Assert.Equal("/Identity/Account/ForgotPasswordConfirmation", unknown.Headers.Location.OriginalString);
            // Exactly one reset mail for this user is expected.
            var mail = Assert.Single(web.Mails(), m => m.Contains("piotr@firma.example") && m.Contains("Reset has"));
            var link = Regex.Match(mail, "(http://[^\"\\\\ ]*/Identity/Account/ResetPassword\\?code=[^\"\\\\ ]*?)\\\\u0026amp;email=").Groups[1].Value;

            var page = await browser.GetTextAsync(new Uri(link).PathAndQuery);
            // The code posted back is the one the reset page puts into its hidden Input.Code
            // field.
            var code = Regex.Match(page, "id=\"Input_Code\" name=\"Input.Code\" value=\"([^\"]+)\"").Groups[1].Value;
            var reset = await browser.PostFormAsync(new Uri(link).PathAndQuery, ("Input.Email", user.Email), ("Input.Code", code), ("Input.Password", "Nowe#1234"), ("Input.ConfirmPassword", "Nowe#1234"));

            // The confirmation may carry a query string.
            Assert.StartsWith("/Identity/Account/ResetPasswordConfirmation", reset.Headers.Location.OriginalString);
            using var scope = web.Scope();
            var manager = web.Service<UserManager<AppUser>>(scope);
            Assert.True(await manager.CheckPasswordAsync(await manager.FindByNameAsync(user.UserName), "Nowe#1234"));
        }

        [Fact]
        public async Task StaticPagesOpen()
        {
            // The locked-out page opens without signing in or a licence.
            Assert.Contains("Konto zablokowane", await web.NewBrowser().GetTextAsync("/Identity/Account/LockedOut"));
        }
    }

    /// <summary>
    /// Runs against the production fixture, calling SettingsModel handlers directly.
    /// </summary>
    [Collection("production")]
    public class ProfileTests
    {
        private readonly ProductionDashboard web;

        public ProfileTests(ProductionDashboard web) => this.web = web;

        [Fact]
        public async Task SignedInUserChangesNameAvatarAndPassword()
        {
            var user = await web.CreateUserAsync("ewa@firma.example", "Stare#123");
            using var scope = web.Scope();
            var page = web.PageFor<SettingsModel>(scope, user);
            // OnGetAsync fills Input, which the next lines then edit.
            Assert.IsType<Microsoft.AspNetCore.Mvc.RazorPages.PageResult>(await page.OnGetAsync());
            page.Input.Name = "Ewa Nowak";
            // The avatar is posted as a data URL, and the stored file holds only the decoded
            // bytes.
            page.Input.NewAvatar = "data:image/png;base64," + Convert.ToBase64String(new byte[] { 1, 2, 3 });
            page.ModelState.SetModelValue("Input.Name", "Ewa Nowak", "Ewa Nowak");
            // No model binding runs here, so each posted field is recorded and marked valid by
            // hand.
            page.ModelState.MarkFieldValid("Input.Name");
            Assert.IsType<Microsoft.AspNetCore.Mvc.RedirectToPageResult>(await page.OnPostAsync());

            var context = web.Service<ApplicationDbContext>(scope);
            // AsNoTracking reads the stored row instead of an entity already tracked in this
            // scope's context.
            var saved = await context.Users.AsNoTracking().Include(u => u.Avatar).SingleAsync(u => u.Id == user.Id);
            Assert.Equal("Ewa Nowak", saved.DisplayName);
            Assert.Equal(new byte[] { 1, 2, 3 }, saved.Avatar.File);

            // A password change needs ChangePassword set, the old password and a matching
            // confirmation.
            page.Input = new SettingsModel.InputModel { Name = "Ewa Nowak", ChangePassword = true, OldPassword = "Stare#123", Password = "Nowe#1234", ConfirmPassword = "Nowe#1234" };
            foreach (var field in new[] { "Input.Password", "Input.ConfirmPassword" })
            {
                page.ModelState.SetModelValue(field, "Nowe#1234", "Nowe#1234");
                page.ModelState.MarkFieldValid(field);
            }
            Assert.IsType<Microsoft.AspNetCore.Mvc.RedirectToPageResult>(await page.OnPostAsync());
            var manager = web.Service<UserManager<AppUser>>(scope);
            Assert.True(await manager.CheckPasswordAsync(await manager.FindByIdAsync(user.Id), "Nowe#1234"));
        }
    }
}
