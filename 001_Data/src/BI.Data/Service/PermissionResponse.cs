/*
 * Holds what the permission lookup returns for a user: permission symbols, team ids, user names,
 * licence state, default dashboard and identity fields.
 */
namespace Weldemex.BI.Data.Service
{
    using System.Collections.Generic;

    public class PermissionResponse
    {
        public List<string> Permissions { get; set; }

        public List<int> Teams { get; set; }

        public List<string> Users { get; set; }

        public bool LicenseIsActive { get; set; }

        public string DefaultDashboard { get; set; }

        /// <summary>
        /// Identity strings default to empty, so unset values read as "" rather than null.
        /// </summary>
        public string UserId { get; set; } = "";
        public string UserName { get; set; } = "";
        public string DisplayName { get; set; } = "";
        public string Connection { get; set; } = "";
        public string Avatar { get; set; } = "";
    }
}
