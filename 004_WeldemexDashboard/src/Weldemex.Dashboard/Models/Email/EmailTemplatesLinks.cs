/*
 * Groups the link strings used by e-mail templates: home site, desktop and mobile install pages,
 * admin contact, and three social-profile links.
 */
using Microsoft.Extensions.Options;

namespace Weldemex.Dashboard.Models.Email
{
    public class EmailTemplatesLinks
    {
        public string HomeSite { get; set; }
        public string InstallDesktop { get; set; }
        public string InstallMobile { get; set; }
        public string AdminContact { get; set; }
        public string Facebook { get; set; }
        public string Linkedin { get; set; }
        public string Youtube { get; set; }
    }
}
