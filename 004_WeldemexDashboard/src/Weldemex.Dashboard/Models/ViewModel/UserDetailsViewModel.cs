/*
 * Holds one user with teams and permissions, plus form state in parallel dictionaries. For each
 * permission symbol there is a checked flag and optional from and to dates, and the same pattern,
 * keyed by string, covers substitutions in both directions.
 */
using Weldemex.Dashboard.Data.Models;
using static Weldemex.Dashboard.Data.Models.Permission;

namespace Weldemex.Dashboard.Models.ViewModel
{
    public class UserDetailsViewModel
    {
        public AppUser User { get; set; }
        public List<Team> Teams { get; set; }
        public List<Permission> Permissions { get; set; }

        /// <summary>
        /// The three dictionaries are separate, and indexing a key missing from one of them throws
        /// KeyNotFoundException.
        /// </summary>
        public Dictionary<SymbolType, bool> PermissionsChecked { get; set; }
        public Dictionary<SymbolType, DateTime?> PermissionsDateFrom { get; set; }
        public Dictionary<SymbolType, DateTime?> PermissionsDateTo { get; set; }

        public List<AppUser> AvailableUsers { get; set; }

        public Dictionary<string, bool> SubstituteFor { get; set; }
        public Dictionary<string, DateTime?> SubstituteForFrom { get; set; }
        public Dictionary<string, DateTime?> SubstituteForTo { get; set; }

        public Dictionary<string, bool> SubstituteBy { get; set; }
        public Dictionary<string, DateTime?> SubstituteByFrom { get; set; }
        public Dictionary<string, DateTime?> SubstituteByTo { get; set; }
        public string NewAvatar { get; set; }
    }
}
