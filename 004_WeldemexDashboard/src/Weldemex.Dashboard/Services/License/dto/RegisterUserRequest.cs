/*
 * Request body for registering a license user: login, Nip and key are required, IsAdmin is
 * optional.
 */
namespace Weldemex.Dashboard.Services.License.dto
{
    using System.ComponentModel.DataAnnotations;

    public class RegisterUserRequest
    {
        [Required]
        public string UserLogin { get; set; }
        [Required]
        public string Nip { get; set; }
        [Required]
        public string LicenseKey { get; set; }
        public bool IsAdmin { get; set; }
    }
}
