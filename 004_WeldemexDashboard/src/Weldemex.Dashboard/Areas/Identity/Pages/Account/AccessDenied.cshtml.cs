/*
 * Two page models for access-denied pages, and both GET handlers only render their page.
 */
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace Weldemex.Dashboard.Areas.Identity.Pages.Account
{
    public class AccessDeniedModel : PageModel
    {
        public void OnGet()
        {
        }
    }

    public class AccessDeniedEllatroBIModel : PageModel
    {
        public void OnGet()
        {
        }
    }
}
