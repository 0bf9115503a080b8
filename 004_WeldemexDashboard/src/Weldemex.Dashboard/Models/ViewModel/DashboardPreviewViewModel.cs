/*
 * Bundles a dashboard entity with a list of permission symbol types, its share model and a
 * CanEditDashboard flag; the static using brings SymbolType into scope.
 */
using static Weldemex.Dashboard.Data.Models.Permission;

namespace Weldemex.Dashboard.Models.ViewModel
{
    public class DashboardPreviewViewModel
    {
        public Data.Models.Dashboard Dashboard { get; set; }
        public List<SymbolType> Permissions { get; set; }
        public DashboardShareViewModel Share { get; set; }
        public bool CanEditDashboard { get; set; }
    }
}
