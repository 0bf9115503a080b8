/*
 * Drives the login page. GET clears any external and application sign-in, sends some return URLs
 * to Register and embedded requests to an access-denied page. It then routes to license activation
 * or first-admin registration while no license or no user exists yet. POST signs in through
 * SmSignInManager with a license check. On failure it chooses between the lockout page, license
 * handling and a generic message. Two private helpers decide what an administrator gets when the
 * license is inactive or the license server rejects the sign-in. Both helpers read Input.Email, so
 * they depend on the form having been bound by the POST.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Weldemex.Dashboard.Identity;
using Microsoft.AspNetCore.WebUtilities;
using Weldemex.Dashboard.Data;
using Weldemex.Dashboard.Data.Models;
using Microsoft.AspNetCore.Identity;
using static Weldemex.Dashboard.Data.Models.Permission;
using Microsoft.Extensions.Logging;
using Weldemex.Dashboard.Services;
using Weldemex.Dashboard.Repository;
using Weldemex.Dashboard.Models;

namespace Weldemex.Dashboard.Areas.Identity.Pages.Account
{
    [AllowAnonymous]
    public class LoginModel : PageModel
    {
        private readonly UserManager<AppUser> _userManager;
        private readonly SmSignInManager signInManager;
        private readonly ILogger<LoginModel> _logger;
        private readonly IUsersRepository _usersRepository;
        private readonly ILicenseRepository licenseRepository;

        public LoginModel(SmSignInManager signInManager, ILogger<LoginModel> logger, UserManager<AppUser> userManager, IUsersRepository usersRepository, ILicenseRepository licenseRepository, IWebHostEnvironment env)
        {
            _userManager = userManager;
            this.signInManager = signInManager;
            _logger = logger;
            _usersRepository = usersRepository;
            this.licenseRepository = licenseRepository;
            this.env = env;
        }
        readonly IWebHostEnvironment env;
        /* Methods */

        // Starting point of the login process
        public async Task<IActionResult> OnGetAsync(string returnUrl = null, string forwardedMsg = null, string b = null)
        {
            // ErrorMessage is TempData, so an error stored by an earlier request before
            // redirecting here is shown once and then cleared.
            if (!string.IsNullOrEmpty(ErrorMessage))
                ModelState.AddModelError(string.Empty, ErrorMessage);

            if (!string.IsNullOrEmpty(forwardedMsg))
                ForwardedMsg = forwardedMsg;

            if (returnUrl == null)
                returnUrl = Url.Content("~/");

            // Clear the existing external cookie to ensure a clean login process
            await HttpContext.SignOutAsync(IdentityConstants.ExternalScheme);

            // REDiRECT
            string pattern = @"(email=)[\w!#$%&'*+\-/=?\^_`{|}~]+(\.[\w!#$%&'*+\-/=?\^_`{|}~]+)*@(([\-\w]+\.)+[a-zA-Z]{2,4})|(([0-9]{1,3}\.){3}[0-9]{1,3})";
            if (!string.IsNullOrEmpty(returnUrl) && Regex.IsMatch(returnUrl, pattern))
            {
                var email = Regex.Match(returnUrl, pattern).Value;
                if (!string.IsNullOrEmpty(email))
                {
                    return RedirectToPage("./Register", new { returnUrl = returnUrl });
                }

            }
            // REDiRECT

            ExternalLogins = (await signInManager.GetExternalAuthenticationSchemesAsync()).ToList();
            // Signs out any current application session, so the login form always starts without a
            // signed-in user.
            await signInManager.SignOutAsync();
            ReturnUrl = returnUrl;

            // A request with the page-mode header set to "embedded" never reaches the login form.
            if (Request.Headers.ContainsKey("page-mode") && Request.Headers["page-mode"] == "embedded")
            {
                return RedirectToPage("./AccessDeniedEllatroBI");
            }

            // The order matters. Without a license the License page wins even when no users exist;
            // only once a license exists does an empty user store lead to RegisterAdmin.
            var anyLicense = await _usersRepository.AnyLicense();
            if (!anyLicense)
                return RedirectToPage("./License");

            var anyUser = await _usersRepository.AnyUsers();
            if (!anyUser)
                return RedirectToPage("./RegisterAdmin");

            return Page();
        }

        public async Task<IActionResult> OnPostAsync(string returnUrl = null)
        {
            try
            {
                if (returnUrl == null)
                    returnUrl = Url.Content("~/");


                // Invalid model state skips sign-in entirely and falls through to redisplay the
                // form with the validation errors.
                if (ModelState.IsValid)
                {

                    // Try login

                    var result = await signInManager.PasswordSignInWithLicenseAsync(
                        Input.Email,
                        Input.Password,
                        Input.RememberMe,
                        true,
                        ApplicationType.Web);

                    // Check login errors
                    if (result.Succeeded)
                    {
                        return LocalRedirect(returnUrl);

                    }
                    // Lockout is checked before the license, so a locked account goes to LockedOut
                    // whatever the license state.
                    if (result.IsLockedOut)
                    {
                        return RedirectToPage("./LockedOut");
                    }

                    // Check license
                    var isLicenseActive = await licenseRepository.LicenseIsActive();
                    // The license is checked only after a failed sign-in, and an inactive license
                    // takes precedence over any server license error or credential message.
                    if (!isLicenseActive)
                    {
                        return await LicenseIsNotActive(returnUrl);
                    }

                    // LICENSE CLIENT ERROR
                    if (result.IsServerLicenseError)
                    {
                        return await ServerLicenseError(result);
                    }

                    // Reached when sign-in failed with an active license and no server license
                    // error.
                    ModelState.AddModelError(string.Empty, "Błędny login lub hasło.");
                    return Page();
                }

                // If we got this far, something failed, redisplay form
                ReturnUrl = returnUrl;
                return Page();
            }
            catch (Exception e)
            {
                _logger.LogError(e, "");
                // Any exception is logged and reported with the same generic failure text used for
                // an unknown user.
                ModelState.AddModelError(string.Empty, "Nieudana próba logowania.");
            }
            return Page();
        }
        /// <summary>
        /// Decides the response after a failed sign-in with an inactive license. A known user
        /// holding the AD_ADMIN dashboard permission is sent to the License page with the return
        /// URL. Other known users get an expiry message. An unknown login gets the generic failure
        /// text.
        /// </summary>
        private async Task<IActionResult> LicenseIsNotActive(string returnUrl)
        {
            var user = await _userManager.FindByNameAsync(Input.Email);

            if (user != null)
            {
                var permissions = await _usersRepository.GetDashboardPermissionAsync(user);
                if (permissions.Contains(SymbolType.AD_ADMIN))
                    return RedirectToPage("License", new { returnUrl = returnUrl });

                ModelState.AddModelError(string.Empty, "Licencja wygasła. Skontaktuj się z administratorem.");
                return Page();
            }
            else
            {
                ModelState.AddModelError(string.Empty, "Nieudana próba logowania.");
                return Page();
            }
        }
        /// <summary>
        /// Handles a sign-in rejected by the license server. The user is signed in through
        /// SignInAdminWithClaimAsync and sent to the Admin controller only when all of these hold:
        /// the error code is "users", there is no page-mode header, the login is not
        /// Supervisor.Login, and the user holds AD_ADMIN. Every other case shows
        /// ServerLicenseError, or an empty message when that is null.
        /// </summary>
        private async Task<IActionResult> ServerLicenseError(SmSignInResult result)
        {
            var user = await _userManager.FindByNameAsync(Input.Email);
            if (user != null && result.ErrorCode == "users" && !Request.Headers.ContainsKey("page-mode") && user.UserName != Supervisor.Login)
            {
                var permissions = await _usersRepository.GetDashboardPermissionAsync(user);
                if (permissions.Contains(SymbolType.AD_ADMIN))
                {
                    await signInManager.SignInAdminWithClaimAsync(user, Input.RememberMe);
                    return RedirectToAction("", "Admin");
                }
            }
            ModelState.AddModelError(string.Empty, result.ServerLicenseError ?? "");
            return Page();
        }

        /* Objects */

        [BindProperty]
        public InputModel Input { get; set; }


        public string ReturnUrl { get; set; }

        [TempData]
        public string ErrorMessage { get; set; }
        /// <summary>
        /// TempData that survives one redirect; OnGetAsync copies the forwardedMsg query value into
        /// it.
        /// </summary>
        [TempData]
        public string ForwardedMsg { get; set; }

        /// <summary>
        /// Filled only by OnGetAsync; it stays null after a POST.
        /// </summary>
        public IList<AuthenticationScheme> ExternalLogins { get; set; }

        public class InputModel
        {
            [Required(ErrorMessage = "Email jest wymagany.")]
            public string Email { get; set; }

            [Required(ErrorMessage = "Hasło jest wymagane.")]
            [DataType(DataType.Password)]
            public string Password { get; set; }

            [Display(Name = "Remember me?")]
            public bool RememberMe { get; set; }
        }


        /// <summary>
        /// Shows the same message whether or not a user has the entered email. For a known user it
        /// builds a ConfirmEmail URL carrying the user id and a fresh confirmation token.
        /// </summary>
        public async Task<IActionResult> OnPostSendVerificationEmailAsync()
        {
            if (!ModelState.IsValid)
            {
                return Page();
            }

            var user = await _userManager.FindByEmailAsync(Input.Email);
            if (user == null)
            {
                ModelState.AddModelError(string.Empty, "Verification email sent. Please check your email.");
                return Page();
            }

            var userId = await _userManager.GetUserIdAsync(user);
            var code = await _userManager.GenerateEmailConfirmationTokenAsync(user);
            var callbackUrl = Url.Page(
                "/Account/ConfirmEmail",
                pageHandler: null,
                values: new { userId = userId, code = code },
                protocol: Request.Scheme);

            ModelState.AddModelError(string.Empty, "Verification email sent. Please check your email.");
            return Page();
        }
    }
}
