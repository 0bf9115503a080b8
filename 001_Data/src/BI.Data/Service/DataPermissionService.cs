/*
 * Decides whether the current user may save an analysis, report, spreadsheet or notification.
 * There is one overload per entity type, and the overloads differ only in the permission symbol
 * they check. The static Teams and Users lists are shared state that start empty.
 */
using System.Collections.Generic;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;

namespace Weldemex.BI.Data.Service
{
    public static class DataPermissionService
    {
        public static List<int> Teams { get; set; } = new List<int>();
        public static List<string> Users { get; set; } = new List<string>();

        /// <summary>
        /// Returns false for null, for a user without the module's edit symbol, or for a non-admin
        /// saving an existing entity (Id not 0) that CanEdit rejects. For example, a non-admin with
        /// Id 5 and CanEdit false gets false, while Id 0 passes on the symbol alone.
        /// </summary>
        public static bool CanSave(Analysis entity)
        {
            if (entity == null ||
                !PermissionService.HavePermission(SymbolType.AN_EDYCJA) ||
                ((!PermissionService.IsAdmin() && entity.Id != 0) && !entity.CanEdit()))
                return false;

            return true;
        }
        public static bool CanSave(Report entity)
        {
            if (entity == null ||
                !PermissionService.HavePermission(SymbolType.RA_EDYCJA) ||
                ((!PermissionService.IsAdmin() && entity.Id != 0) && !entity.CanEdit()))
                return false;

            return true;
        }
        public static bool CanSave(Spreadsheet entity)
        {
            if (entity == null ||
                !PermissionService.HavePermission(SymbolType.AR_EDYCJA) ||
                ((!PermissionService.IsAdmin() && entity.Id != 0) && !entity.CanEdit()))
                return false;

            return true;
        }
        public static bool CanSave(Notification entity)
        {
            if (entity == null ||
                !PermissionService.HavePermission(SymbolType.PO_EDYCJA) ||
                ((!PermissionService.IsAdmin() && entity.Id != 0) && !entity.CanEdit()))
                return false;

            return true;
        }
    }
}
