/*
 * Extension that lets a report designer string identifier be turned into its localized text
 * through the DevExpress localizer.
 */
using DevExpress.Xpf.Reports.UserDesigner.Localization;
using StringId = DevExpress.Xpf.Reports.UserDesigner.Localization.ReportDesignerStringId;

namespace Weldemex.BI.Data {
    static class StringIdExtensions {
        public static string GetString(this StringId stringId) {
            return ReportDesignerLocalizer.GetString(stringId);
        }
    }
}
