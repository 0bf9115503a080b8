/*
 * Lets a visitor activate the dashboard license by entering a NIP and a four-character PIN, which
 * are passed to the license service. On GET it asks the service for the active license and for a
 * stored NIP. When no license is active but a NIP is known, it pre-fills that NIP and flags the
 * license as expired for the view. On POST it joins the PIN fragments, checks their length and
 * calls ActivateAsync. Success redirects to the LicenseActivated page; failure shows the service's
 * error message. Exceptions in either handler are logged and the form is redisplayed.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.Extensions.Logging;
using Weldemex.Dashboard.Models;
using Weldemex.Dashboard.Services.License;

namespace Weldemex.Dashboard.Areas.Identity.Pages.Account
{
    public class LicenseModel : PageModel
    {
        private readonly ILogger<LicenseModel> _logger;
        private readonly ILicenseService licenseService;

        public LicenseModel(
            ILogger<LicenseModel> logger,
            ILicenseService licenseService)
        {
            _logger = logger;
            this.licenseService = licenseService;
        }

        [BindProperty]
        public InputModel Input { get; set; }

        public string ReturnUrl { get; set; }
        public async Task<IActionResult> OnGetAsync(string returnUrl = null)
        {
            try
            {
                // Input is created before the service calls, so the view still has a model when a
                // call throws and the catch falls through to Page().
                Input = new InputModel();
                ReturnUrl = returnUrl;

                var lic = await licenseService.GetActiveLicense();
                var nip = await licenseService.GetNIPAsync();

                // if we don't have license set Input
                if (lic == null && !String.IsNullOrEmpty(nip))
                {
                    Input.LicenseExpire = true;
                    Input.NIP = nip;
                }


            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "");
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
                ReturnUrl = returnUrl;
                if (ModelState.IsValid)
                {
                    // Pin arrives as an array of strings, and only the joined length is checked.
                    // For example, ["1","2","3","4"] joins to "1234" and passes, while an empty
                    // fragment gives a shorter string and stops here.
                    if (Input.Pin == null || String.Join("", Input.Pin).Length != 4)
                    {
                        ModelState.AddModelError(string.Empty, "Podaj PIN.");
                        return Page();
                    }

                    var result = await licenseService.ActivateAsync(Input.NIP, String.Join("", Input.Pin));
                    if (result.Succeeded)
                    {
                        return LocalRedirect("/Identity/Account/LicenseActivated");
                    }
                    else
                    {
                        ModelState.AddModelError(string.Empty, result.ErrorMessage);
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, null);
            }

            // Reached on invalid model state, on a failed activation or after an exception; each
            // case redisplays the form with whatever ModelState errors were added.
            return Page();
        }

        public class InputModel
        {
            [Required(ErrorMessage = "NIP jest wymagany.")]
            public string NIP { get; set; }


            [Required(ErrorMessage = "PIN jest wymagane.")]
            public string[] Pin { get; set; }

            /// <summary>
            /// Set only by OnGetAsync, when a NIP is known but no active license was returned.
            /// </summary>
            public bool LicenseExpire { get; set; }
        }
    }
}
