/*
 * Backs an Identity area page whose GET handler only renders it.
 */
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace Weldemex.Dashboard.Areas.Identity.Pages {
    public class IndexModel : PageModel {
        public void OnGet() {
        }
    }
}
