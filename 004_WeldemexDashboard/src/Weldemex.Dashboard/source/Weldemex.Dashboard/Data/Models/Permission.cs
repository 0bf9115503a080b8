/*
 * Permission catalogue entity stored in the Permissions table. CathegoryType groups permissions,
 * and its Description attributes hold display labels. SymbolType is the code that
 * AppUser.HasPermission matches, and AD_ADMIN satisfies any check. SeedData inserts one row per
 * symbol with ascending Ordinal values.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Weldemex.Dashboard.Data.Models
{
    [Table("Permissions")]
    public class Permission
    {
        public enum CathegoryType
        {
            [Description("Administracja")]
            ADMIN,
            [Description("Ad-hoc")]
            ADHOC,
            [Description("Arkusze")]
            ARKUSZE,
            [Description("Dashboardy")]
            DASHBOARDY,
            [Description("Powiadomienia")]
            POWIADOMIENIA,
            [Description("Raporty")]
            RAPORTY,
            [Description("Źródła danych")]
            ZRODLA_DANCYH
        }


        public enum SymbolType
        {
            AD_ADMIN,
            AN_PODGLAD,
            AN_EDYCJA,
            AR_PODGLAD,
            AR_EDYCJA,
            DA_PODGLAD,
            DA_EDYCJA,
            PO_PODGLAD,
            PO_EDYCJA,
            RA_PODGLAD,
            RA_EDYCJA,
            ZD_DEFINICJA,
        }

        [Key]
        public int Id { get; set; }
        public int? Ordinal { get; set; }
        public string Name { get; set; }
        public CathegoryType Cathegory { get; set; }
        public SymbolType Symbol { get; set; }
        public string Description { get; set; }


        /// <summary>
        /// Builds a per-user cache key by appending a fixed suffix: user id "abc" gives
        /// "abc_permission".
        /// </summary>
        public static string CacheKey(string userId) => $"{userId}_permission";
    }
}
