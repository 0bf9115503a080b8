/*
 * Shows the locked-out page; the handler does no work.
 */
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace Weldemex.Dashboard.Areas.Identity.Pages.Account
{
    public class LockedOutModel : PageModel
    {
        public void OnGet()
        {

        }
    }
}
