/*
 * Completes registration for an invited user. GET reads the email and a Base64Url-encoded code
 * from the query, decodes the code back to the confirmation token and stores both in Input, which
 * the form posts back. POST finds the user by name and verifies the token against the
 * email-confirmation provider. It then sets the chosen password through a freshly generated reset
 * token and marks the email confirmed, with DisplayName set to the email. Finally it sends the
 * confirmation and installation emails and redirects to RegisterSuccess. Without a code, or for an
 * uninvited email, it redirects to the return URL instead.
 */
using System.ComponentModel.DataAnnotations;
using System.Text;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Weldemex.Dashboard.Data;
using Weldemex.Dashboard.Data.Models;
using Weldemex.Dashboard.Repository;
using Weldemex.Dashboard.Services.Email;

namespace Weldemex.Dashboard.Areas.Identity.Pages.Account
{
    [AllowAnonymous]
    public class RegisterModel : PageModel
    {
        private readonly UserManager<AppUser> userManager;
        private readonly ILogger<LoginModel> logger;
        private readonly ApplicationDbContext dashboardContext;
        private readonly ITemplateEmailSender emailSender;
        private readonly ILicenseRepository licenseRepository;

        public RegisterModel(
            UserManager<AppUser> userManager,
            ILogger<LoginModel> logger,
            ApplicationDbContext dashboardContext,
            ITemplateEmailSender emailSender,
            ILicenseRepository licenseRepository)
        {
            this.userManager = userManager;
            this.logger = logger;
            this.dashboardContext = dashboardContext;
            this.emailSender = emailSender;
            this.licenseRepository = licenseRepository;
        }

        [BindProperty]
        public InputModel Input { get; set; }

        public string ReturnUrl { get; set; }

        [TempData]
        public string ErrorMessage { get; set; }
        [TempData]
        public string ForwardedMsg { get; set; }

        public class InputModel
        {
            [Required(ErrorMessage = "Email jest wymagany.")]
            [EmailAddress]
            public string Email { get; set; }

            [Required(ErrorMessage = "Hasło jest wymagane.")]
            [StringLength(100, ErrorMessage = "Hasło musi składać się przynjamiej z 8 znaków.", MinimumLength = 8)]
            [DataType(DataType.Password)]
            [Display(Name = "Password")]
            public string Password { get; set; }

            [DataType(DataType.Password)]
            [Display(Name = "Confirm password")]
            [Compare("Password", ErrorMessage = "Hasła nie pasują do siebie.")]
            public string ConfirmPassword { get; set; }


            /// <summary>
            /// Holds the decoded confirmation token from OnGetAsync; it must come back with the
            /// form for OnPostAsync to verify it.
            /// </summary>
            public string Token { get; set; }
        }

        public async Task<IActionResult> OnGetAsync(string returnUrl = null, string forwardedMsg = null, string email = null, string code = null)
        {
            try
            {
                if (returnUrl == null)
                    returnUrl = Url.Content("~/");


                if (!string.IsNullOrEmpty(ErrorMessage))
                    ModelState.AddModelError(string.Empty, ErrorMessage);

                if (!string.IsNullOrEmpty(forwardedMsg))
                    ForwardedMsg = forwardedMsg;

                // Without a code there is no invitation to complete, so the form is skipped and
                // the visitor goes to the return URL.
                if (code == null)
                {
                    return LocalRedirect(returnUrl);
                }

                // Reverses the invitation link's encoding: Base64Url text to bytes, then UTF-8
                // bytes to the token string. A malformed code throws and lands in the catch, which
                // still returns the page.
                var token = Encoding.UTF8.GetString(WebEncoders.Base64UrlDecode(code));
                Input = new InputModel
                {
                    Email = email,
                    Token = token
                };

                await HttpContext.SignOutAsync(IdentityConstants.ExternalScheme);

                ReturnUrl = returnUrl;
            }
            catch (Exception e)
            {
                logger.LogError(e, e.Message);

            }
            return Page();
        }

        public async Task<IActionResult> OnPostAsync(string returnUrl = null)
        {
            try
            {
                if (returnUrl == null)
                {
                    returnUrl = Url.Content("~/");
                }

                if (ModelState.IsValid)
                {

                    // The lookup is by user name; RegisterAdmin sets the user name to the email,
                    // so Input.Email must equal it.
                    var user = await userManager.FindByNameAsync(Input.Email);
                    if (user == null)
                    {
                        // User was not invited to DS
                        return LocalRedirect(returnUrl);
                    }

                    // The token is checked against the email-confirmation provider and the
                    // ConfirmEmail purpose. A mismatch ends with a generic error and the password
                    // is left unchanged.
                    if (!await userManager.VerifyUserTokenAsync(user, userManager.Options.Tokens.EmailConfirmationTokenProvider, UserManager<AppUser>.ConfirmEmailTokenPurpose, Input.Token))
                    {
                        IdentityResult result = await userManager.ConfirmEmailAsync(user, Input.Token);
                        ModelState.AddModelError("", "Nie można zarejestrować konta.");
                        return Page();
                    }

                    // A reset token is generated and used at once, so the password is replaced
                    // without knowing the current one. Password validators can still reject it,
                    // and their errors are listed below.
                    var changePassResult = await userManager.ResetPasswordAsync(user, await userManager.GeneratePasswordResetTokenAsync(user), Input.Password);

                    if (changePassResult.Succeeded)
                    {
                        // The user is reloaded through the DbContext so DisplayName and
                        // EmailConfirmed can be set directly and saved before the emails go out.
                        var userInDb = dashboardContext.Users.FirstOrDefault(x => x.Id == user.Id);
                        userInDb.DisplayName = userInDb.Email;
                        userInDb.EmailConfirmed = true;
                        await dashboardContext.SaveChangesAsync();

                        await emailSender.SendTemplateRegisterConfirmationAsync(Input.Email, Input.Email);

                        // Scheme and host come from the current request, so the installation email
                        // links to the server that handled this POST, with
                        // /api/User/DownloadDesktop appended for the download.
                        var host = $"{Request.Scheme}://{Request.Host}";
                        var linkDesktop = $"{host}/api/User/DownloadDesktop";
                        await emailSender.SendTemplateInstallationAsync(Input.Email, Input.Email, "", host, linkDesktop);

                        return LocalRedirect("~/Identity/Account/RegisterSuccess");
                    }

                    foreach (var error in changePassResult.Errors)
                    {
                        ModelState.AddModelError(string.Empty, error.Description);
                    }
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, e.Message);
            }
            // If we got this far, something failed, redisplay form
            return Page();
        }


    }
}
