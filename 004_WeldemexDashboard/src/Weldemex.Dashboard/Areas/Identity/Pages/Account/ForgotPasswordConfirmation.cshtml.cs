/*
 * Backs the confirmation page shown after a password-reset request, and its GET handler only
 * renders it.
 */
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace Weldemex.Dashboard.Areas.Identity.Pages.Account
{
    public class ForgotPasswordConfirmation : PageModel
    {
        public void OnGet()
        {
        }
    }
}
