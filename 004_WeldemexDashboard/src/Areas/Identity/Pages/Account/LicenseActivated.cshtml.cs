/*
 * Confirms a finished license activation and sets CanAdminCreate when the users repository reports
 * no users, so the view can offer creating the first administrator.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Weldemex.Dashboard.Repository;

namespace Weldemex.Dashboard.Areas.Identity.Pages.Account
{
    public class LicenseActivated : PageModel
    {

        private readonly IUsersRepository usersRepository;

        public LicenseActivated(IUsersRepository usersRepository)
        {
            this.usersRepository = usersRepository;
        }

        /// <summary>
        /// Stays false unless OnGet finds no users.
        /// </summary>
        public bool CanAdminCreate { get; set; }

        public async Task<IActionResult> OnGet()
        {
            var users = await usersRepository.AnyUsers();
            if (!users)
            {
                CanAdminCreate = true;
            }
            return Page();
        }
    }
}
