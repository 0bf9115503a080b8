/*
 * A sign-in request whose user name and password are both required, and a response carrying an
 * issued token with its date.
 */
using System.ComponentModel.DataAnnotations;

namespace Weldemex.Dashboard.Services
{
    public class SignInModel
    {
        [Required]
        public string? UserName { set; get; }
        [Required]
        public string? Password { set; get; }
    }
    public class AuthenticateResponse
    {
        public string? Token { get; set; }
        public DateTime Date { get; set; }

        public AuthenticateResponse(DateTime date, string token)
        {
            Date = date;
            Token = token;
        }
    }
}
