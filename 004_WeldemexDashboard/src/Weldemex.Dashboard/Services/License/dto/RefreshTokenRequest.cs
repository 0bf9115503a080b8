/*
 * Request body for refreshing a token; the current token and refresh token are required.
 */
namespace Weldemex.Dashboard.Services.License.dto
{
    using System.ComponentModel.DataAnnotations;

    public class RefreshTokenRequest
    {
        [Required]
        public string Token { get; set; }
        [Required]
        public string RefreshToken { get; set; }
    }
}
