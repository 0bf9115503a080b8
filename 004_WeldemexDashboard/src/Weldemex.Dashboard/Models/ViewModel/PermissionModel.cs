/*
 * Holds one user's id, names, connection text, avatar bytes, permission names, team ids and
 * related user ids.
 */
using System.Collections.Generic;

namespace Weldemex.Dashboard.Models.ViewModel
{
    public class PermissionModel
    {
        public string UserId { get; set; }
        public string DisplayName { get; set; }
        public string UserName { get; set; }
        public string Connection { get; set; }
        /// <summary>
        /// Defaults to true, and like DefaultDashboard it can be set only inside this assembly.
        /// </summary>
        public bool LicenseIsActive { get; internal set; } = true;

        public IEnumerable<string> Permissions { get; set; }
        public IEnumerable<int> Teams { get; set; }
        public IEnumerable<string> Users { get; set; }
        public byte[] Avatar { get; set; }
        public string DefaultDashboard { get; internal set; }
    }
}
