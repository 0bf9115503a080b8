/*
 * Extends the common e-mail model with the ResetLink for a password-reset message.
 */
namespace Weldemex.Dashboard.Models.Email
{
    public class PasswordResetViewModel : CommonViewModel
    {
        public string ResetLink { get; set; }
    }
}
