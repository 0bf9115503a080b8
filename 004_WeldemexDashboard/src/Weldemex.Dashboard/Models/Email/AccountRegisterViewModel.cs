/*
 * Carries the single InviteLink value for an e-mail template model.
 */
using Weldemex.Dashboard.Data.Models;

namespace Weldemex.Dashboard.Models.Email
{
    public class AccountRegisterViewModel
    {
        public string InviteLink { get; set; }
    }
}
