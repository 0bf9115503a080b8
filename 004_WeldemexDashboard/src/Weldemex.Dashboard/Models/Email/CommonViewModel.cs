/*
 * Shared e-mail model fields: user name, message, server app and DesktorpUrl;
 * PasswordResetViewModel extends it.
 */
namespace Weldemex.Dashboard.Models.Email
{
    public class CommonViewModel
    {
        public string UserName { get; set; }
        public string Message { get; set; }
        public string ServerApp { get; set; }
        public string DesktorpUrl { get; set; }
    }
}
