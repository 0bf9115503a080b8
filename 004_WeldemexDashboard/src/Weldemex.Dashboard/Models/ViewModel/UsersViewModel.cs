/*
 * UsersRequestViewModel carries request fields, and UsersViewModel inherits them and adds user,
 * team and substitute lists.
 */
using Weldemex.Dashboard.Data.Models;

namespace Weldemex.Dashboard.Models.ViewModel
{
    public class UsersRequestViewModel
    {
        public string Email { get; set; }
        public bool SendAgain { get; set; }
        public string UserId { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// An int, so it is 0 when no value is supplied.
        /// </summary>
        public int TeamId { get; set; }
    }

    public class UsersViewModel : UsersRequestViewModel
    {
        public List<AppUser> Users { get; set; }
        public List<Team> Teams { get; set; }
        public List<Substitute> Substitutes { get; set; }
    }
}
