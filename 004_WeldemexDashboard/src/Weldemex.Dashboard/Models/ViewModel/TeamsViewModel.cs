/*
 * Extends Team with the full team list and all users.
 */
using Weldemex.Dashboard.Data.Models;

namespace Weldemex.Dashboard.Models.ViewModel
{
    public class TeamsViewModel : Team
    {
        public List<Team> Teams { get; set; }
        public List<AppUser> AllUsers { get; set; }
    }
}
