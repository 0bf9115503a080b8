/*
 * Handles the forgotten-password form. It looks up the account by the posted email, creates a
 * reset token, encodes it into an absolute link to the ResetPassword page and mails that link
 * through the template email sender. Once the form passes validation, every path ends with the
 * same redirect to the confirmation page, whether the address is unknown, unconfirmed, mailed
 * successfully or failed with an exception. The response therefore looks identical whether or not
 * an account exists.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.UI.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Weldemex.Dashboard.Data.Models;
using Weldemex.Dashboard.Services.Email;
using System;
using System.ComponentModel.DataAnnotations;
using System.Text;
using System.Threading.Tasks;

namespace Weldemex.Dashboard.Areas.Identity.Pages.Account
{
    [AllowAnonymous]
    public class ForgottenPasswordModel : PageModel
    {
        private readonly UserManager<AppUser> userManager;
        /// <summary>
        /// Entries from this page are logged under the LoginModel category, because that is the
        /// logger type injected.
        /// </summary>
        private readonly ILogger<LoginModel> logger;
        private readonly ITemplateEmailSender emailSender;

        public ForgottenPasswordModel(ILogger<LoginModel> logger, UserManager<AppUser> userManager, ITemplateEmailSender emailSender)
        {
            this.userManager = userManager;
            this.logger = logger;
            this.emailSender = emailSender;
        }

        [BindProperty]
        public InputModel Input { get; set; }

        public string ReturnUrl { get; set; }

        [TempData]
        public string ErrorMessage { get; set; }

        [TempData]
        public string ForwardedMsg { get; set; }

        public IActionResult OnGet()
        {
            return Page();
        }
        public async Task<IActionResult> OnPostAsync()
        {
            try
            {
                // A missing or malformed email redisplays the form with its validation messages
                // instead of redirecting.
                if (!ModelState.IsValid)
                {
                    return Page();
                }

                var user = await userManager.FindByEmailAsync(Input.Email);
                // Unknown or unconfirmed addresses get the same redirect as success, but no token
                // is generated and no mail is sent.
                if (user == null || !(await userManager.IsEmailConfirmedAsync(user)))
                {
                    return RedirectToPage("./ForgotPasswordConfirmation");
                }

                // Send an email with the link
                var code = await userManager.GeneratePasswordResetTokenAsync(user);
                // The token is turned into UTF-8 bytes and Base64Url-encoded so it can travel as a
                // query-string value without escaping; whoever reads the code value has to reverse
                // this encoding to recover the token.
                string param1 = WebEncoders.Base64UrlEncode(Encoding.UTF8.GetBytes(code));
                // Passing Request.Scheme as protocol makes Url.Page produce an absolute URL, which
                // the link in the mail needs; the email is carried along as a query value next to
                // the code.
                var callbackUrl = Url.Page(
                    "/Account/ResetPassword",
                    pageHandler: null,
                    values: new { area = "Identity", code = param1, email = Input.Email },
                    protocol: Request.Scheme);

                await emailSender.SendTemplatePasswordResetAsync(Input.Email, user.DisplayName, callbackUrl);
            }
            catch (Exception ex)
            {
                // Exceptions from lookup, token generation or sending are logged and swallowed, so
                // the user still lands on the confirmation page.
                logger.LogError(ex, $"{ex.Message}");
            }

            return RedirectToPage("./ForgotPasswordConfirmation");
        }

        public class InputModel
        {
            [Required(ErrorMessage = "Pole email jest wymagane.")]
            [EmailAddress]
            public string Email { get; set; }
        }
    }
}
