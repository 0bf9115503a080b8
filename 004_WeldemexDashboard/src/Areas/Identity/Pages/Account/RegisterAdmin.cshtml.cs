/*
 * Handles the one-time creation of the first administrator account. A POST joins the posted PIN
 * pieces and checks them with the users repository, then stops if the repository reports existing
 * users. It then finds or creates an AppUser keyed by the email; creation also grants admin
 * permission. Finally it emails a confirmation link to the Register page and redirects to a fixed
 * success page. Every rejection or exception adds a model error and redisplays the form.
 */
using System.ComponentModel.DataAnnotations;
using System.Text;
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
    public class RegisterAdminModel : PageModel
    {

        private readonly UserManager<AppUser> userManager;
        private readonly ILogger<LicenseModel> _logger;
        private readonly IUsersRepository _usersRepository;
        private readonly ITemplateEmailSender emailSender;
        private readonly IPermissionRepository permissionRepository;

        public RegisterAdminModel(ILogger<LicenseModel> logger, UserManager<AppUser> userManager, IUsersRepository usersRepository, IPermissionRepository permissionRepository, ITemplateEmailSender emailSender)
        {
            this.userManager = userManager;
            _logger = logger;
            _usersRepository = usersRepository;
            this.emailSender = emailSender;
            this.permissionRepository = permissionRepository;
        }

        [BindProperty]
        public InputModel Input { get; set; }

        public string ReturnUrl { get; set; }

        /// <summary>
        /// Only stores returnUrl for the rendered page; no checks run on GET.
        /// </summary>
        public IActionResult OnGetAsync(string returnUrl = null)
        {
            ReturnUrl = returnUrl;
            return Page();
        }


        public async Task<IActionResult> OnPostAsync(string returnUrl = null)
        {
            // An absent returnUrl becomes the site root; the successful path still redirects to a
            // fixed page rather than to this value.
            if (returnUrl == null)
            {
                returnUrl = Url.Content("~/");
            }
            ReturnUrl = returnUrl;
            if (ModelState.IsValid)
            {
                // Pin arrives as an array, and only the joined length is checked, e.g.
                // ["1","2","3","4"] and ["12","3","4"] both give "1234" and pass, while
                // ["1","2","3"] gives "123" and is rejected.
                if (Input.Pin == null || String.Join("", Input.Pin).Length != 4)
                {
                    ModelState.AddModelError(string.Empty, "Podaj PIN.");
                    return Page();
                }

                try
                {
                    var pin = String.Join("", Input.Pin);

                    var verify = await _usersRepository.CheckPin(pin);
                    if (!verify)
                    {
                        ModelState.AddModelError(string.Empty, "Błędny PIN");
                        return Page();
                    }

                    // Once the repository reports any users, the page refuses, so the PIN route
                    // works only while that check is false.
                    var usersWithPasswords = await _usersRepository.AnyUsers();
                    if (usersWithPasswords)
                    {
                        ModelState.AddModelError(string.Empty, "Konto administracyjne zostało już założone.");
                        return Page();
                    }

                    // Users made here have UserName equal to the email, so lookup by name finds
                    // them; an existing unconfirmed user skips creation and just gets a new
                    // invitation.
                    var invitedUser = await userManager.FindByNameAsync(Input.Email);
                    if (invitedUser != null && invitedUser.EmailConfirmed)
                    {
                        ModelState.AddModelError(string.Empty, "Użytkownik z takim adresem email już istnieje.");
                        return Page();
                    }

                    if (invitedUser == null)
                    {
                        // Created without a password, so the account is usable only after the
                        // emailed Register link is followed.
                        invitedUser = new AppUser
                        {
                            UserName = Input.Email,
                            DisplayName = Input.Email,
                            Email = Input.Email,
                            LicenseServerConfirmed = true,
                            FirstName = "",
                            LastName = ""
                        };

                        var register = await Register(invitedUser);
                        if (!register)
                        {
                            ModelState.AddModelError(string.Empty, "Nie udało się dodać użytkownika.");
                            return Page();
                        }
                    }


                    // The token is Base64Url-encoded so it can sit in a query string unchanged;
                    // the Register page has to decode it the same way before confirming.
                    var token = await userManager.GenerateEmailConfirmationTokenAsync(invitedUser);
                    var code = WebEncoders.Base64UrlEncode(Encoding.UTF8.GetBytes(token));

                    // The link reuses the scheme and host of the current request; the email is
                    // escaped while the code is already URL-safe.
                    var uriBuilder = new UriBuilder()
                    {
                        Scheme = Request.Scheme,
                        Host = Request.Host.Host,
                        Path = "/Identity/Account/Register",
                        Query = "email=" + Uri.EscapeDataString(invitedUser.Email) + "&code=" + code
                    };

                    // The port is copied only when the request named one explicitly, otherwise the
                    // scheme's default applies.
                    if (Request.Host.Port != null)
                        uriBuilder.Port = Request.Host.Port.Value;

                    await emailSender.SendTemplateAccountRegisterAsync(invitedUser.Email, uriBuilder.ToString());

                    return LocalRedirect("/Identity/Account/RegisterAdminSuccess");
                }
                catch (Exception e)
                {
                    // Only the message is logged. A user created before the failure stays in the
                    // store, so a retry finds it unconfirmed and resends.
                    _logger.LogError(e.Message);
                    ModelState.AddModelError(string.Empty, "Nie udało się wysłać zaproszenia.");
                }
            }

            // If we got this far, something failed, redisplay form
            return Page();
        }

        /// <summary>
        /// Returns false if creation fails, if granting admin permission returns false, or on an
        /// exception. A created user is not removed when the permission step fails.
        /// </summary>
        private async Task<bool> Register(AppUser invitedUser)
        {
            try
            {
                var result = await userManager.CreateAsync(invitedUser);
                if (!result.Succeeded)
                {
                    return false;
                }


                var permissionResult = await permissionRepository.AddAdminPermissionAsync(invitedUser);
                return permissionResult;


            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error while trying to register user using LicenseClient: " + e.Message);
                return false;
            }

        }
        /// <summary>
        /// Pin is bound as a string array, which the POST handler joins before checking its length.
        /// </summary>
        public class InputModel
        {
            [Required(ErrorMessage = "Email jest wymagany.")]
            [EmailAddress(ErrorMessage = "Błędny format adresu Email")]
            public string Email { get; set; }


            [Required(ErrorMessage = "PIN jest wymagane.")]
            public string[] Pin { get; set; }
        }
    }
}
