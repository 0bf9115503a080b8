/*
 * Holds a user name and password pair, with an empty parameterless constructor.
 */
using Weldemex.Dashboard.Services.License;

namespace Weldemex.Dashboard.Models.ViewModel
{
    public class CredentialsModel
    {
        public string UserName { get; set; }
        public string Password { get; set; }


        public CredentialsModel()
        {
        }
    }
}
