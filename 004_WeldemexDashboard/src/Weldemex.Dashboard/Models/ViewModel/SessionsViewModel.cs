/*
 * Holds a list of user sessions that starts empty rather than null.
 */
using Weldemex.Dashboard.Data.Models;

namespace Weldemex.Dashboard.Models.ViewModel
{
    public class SessionsViewModel
    {
        public List<UserSession> Sessions { get; set; } = new();
    }
}
