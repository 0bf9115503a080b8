using Stimulsoft.Report.Dictionary;

namespace Weldemex.Dashboard.Common
{
    /// <summary>
    /// Połączenie Stimulsoft z arkuszami zapisanymi w ELLATRO BI.
    /// </summary>
    public class SpreadsheetDatabase : StiDatabase
    {
        public SpreadsheetDatabase()
        {
            Name = "Arkusze ELLATRO BI";
        }
    }
}
