/*
 * Request body for a license login, with login and key both required.
 */
namespace Weldemex.Dashboard.Services.License.dto
{
    using System.ComponentModel.DataAnnotations;

    public class LoginUserRequest
    {
        [Required]
        public string UserLogin { get; set; }
        [Required]
        public string LicenseKey { get; set; }
    }
}
