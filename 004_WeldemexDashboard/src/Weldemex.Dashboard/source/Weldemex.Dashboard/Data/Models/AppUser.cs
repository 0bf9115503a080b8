/*
 * Identity user entity extended with profile fields, an avatar, team membership, tokens, a
 * soft-delete flag and dated permission grants. The NotMapped properties carry form or UI state
 * and get no database column. HasPermission decides access from AdmitedPermissions and today's
 * date, so callers need that collection loaded together with each grant's Permission.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Weldemex.Dashboard.Data.Models
{
    public class AppUser : IdentityUser
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string DisplayName { get; set; }

        [NotMapped]
        public List<int> CheckedGroups { get; set; }
        public Avatar Avatar { get; set; }

        [NotMapped]
        public IFormFile File { get; set; }
        [NotMapped]
        public bool Block { get; set; }
        public ICollection<Team> Teams { get; set; }
        /// <summary>
        /// Lets a form exchange plain team ids. Reading projects Teams to a list of ids. Writing
        /// replaces Teams with new Team objects that hold only Id. A null value sets Teams to null.
        /// </summary>
        [NotMapped]
        public List<int> CheckedTeamsIds
        {
            get
            {
                return Teams?.Select(t => t.Id).ToList();
            }
            set
            {
                this.Teams = value?.Select(v => new Team() { Id = v }).ToList();
            }
        }
        
        public bool LicenseServerConfirmed { get; set; }
        public string Token { get; set; }
        public string RefreshToken { get; set; }
        public string DefaultDashboard { get; set; }
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Returns true when any grant is for the requested symbol or for AD_ADMIN, and today lies
        /// within DateFrom..DateTo inclusive. Example: a DA_PODGLAD grant running from yesterday to
        /// today passes a DA_PODGLAD check today but fails it tomorrow. It reads up.Permission on
        /// each grant, so that navigation must be loaded.
        /// </summary>
        public bool HasPermission(Permission.SymbolType symbol)
        {
            return AdmitedPermissions.Any(up => (up.Permission.Symbol == symbol || up.Permission.Symbol == Permission.SymbolType.AD_ADMIN)
                && up.DateFrom <= DateTime.Today && up.DateTo >= DateTime.Today);
        }

        public List<UserPermission> AdmitedPermissions { get; set; } = new List<UserPermission>();
        public ICollection<UserSession> Sessions { get; set; } = new List<UserSession>();
    }
}
