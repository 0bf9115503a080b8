/*
 * Shows the confirmation page after a password reset; OnGet does nothing.
 */
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace Weldemex.Dashboard.Areas.Identity.Pages.Account
{
    public class ResetPasswordConfirmationModel : PageModel
    {
        public void OnGet()
        {

        }
    }
}
