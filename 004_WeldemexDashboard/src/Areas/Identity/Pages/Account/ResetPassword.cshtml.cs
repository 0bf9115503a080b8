/*
 * Sets a new password from a reset link. GET requires a code; without one it answers 400.
 * Otherwise it decodes the code from Base64Url to the token text and keeps it in Input with the
 * email. POST looks the user up by email and calls ResetPasswordAsync with that token and the new
 * password. Success redirects to ResetPasswordConfirmation with a status message; failure lists
 * the Identity errors.
 */
using System.ComponentModel.DataAnnotations;
using System.Text;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Weldemex.Dashboard.Data.Models;

namespace Weldemex.Dashboard.Areas.Identity.Pages.Account
{
    [AllowAnonymous]
    public class ResetPasswordModel : PageModel
    {
        private readonly Microsoft.AspNetCore.Identity.UserManager<AppUser> _userManager;

        public ResetPasswordModel(Microsoft.AspNetCore.Identity.UserManager<AppUser> userManager)
        {

            _userManager = userManager;
        }

        [BindProperty]
        public InputModel Input { get; set; }

        public IActionResult OnGet(string code = null, string email = null)
        {
            if (code == null)
            {
                return BadRequest("A code must be supplied for password reset.");
            }
            else
            {
                // The decoding must mirror how the link's code was encoded: Base64Url to bytes,
                // then UTF-8 to text.
                Input = new InputModel
                {
                    Code = Encoding.UTF8.GetString(WebEncoders.Base64UrlDecode(code)),
                    Email = email
                };
                return Page();
            }
        }

        public async Task<IActionResult> OnPostAsync()
        {
            if (!ModelState.IsValid)
            {
                return Page();
            }

            var user = await _userManager.FindByEmailAsync(Input.Email);
            if (user == null)
            {
                ModelState.AddModelError("", "Nieprawidłowy token."); // No user with this email
                return Page();
            }

            // Identity checks the token and the password rules here; a failure comes back in
            // result.Errors rather than as an exception.
            var result = await _userManager.ResetPasswordAsync(user, Input.Code, Input.Password);
            if (result.Succeeded)
            {
                return RedirectToPage("./ResetPasswordConfirmation", new { status = "Twoje hasło zostało zrestartowane." });
            }

            foreach (var error in result.Errors)
            {
                ModelState.AddModelError(string.Empty, error.Description);
            }
            return Page();
        }

        public class InputModel
        {
            [Required]
            [EmailAddress]
            public string Email { get; set; }

            /// <summary>
            /// Between 8 and 100 characters, and ConfirmPassword must match it through Compare.
            /// </summary>
            [Required]
            [StringLength(100, ErrorMessage = "Hasło musi składać się przynjamiej z 8 znaków.", MinimumLength = 8)]
            [DataType(DataType.Password)]
            public string Password { get; set; }

            [DataType(DataType.Password)]
            [Display(Name = "Confirm password")]
            [Compare("Password", ErrorMessage = "Hasła nie pasują do siebie.")]
            public string ConfirmPassword { get; set; }

            /// <summary>
            /// The decoded token, carried through the form from OnGet to OnPostAsync.
            /// </summary>
            public string Code { get; set; }
        }
    }
}
