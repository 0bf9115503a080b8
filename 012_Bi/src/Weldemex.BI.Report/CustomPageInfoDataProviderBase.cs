/*
 * Supplies the text for page info bricks in a printed report. The user name given to the
 * constructor fills only bricks of the UserName kind.
 */
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;

namespace Weldemex.BI.Report
{
    /// <summary>
    /// Page info custome provider
    /// Źródło: https://supportcenter.devexpress.com/ticket/details/t732113/how-can-i-insert-logged-user-information-within-my-report
    /// </summary>
    public class CustomPageInfoDataProviderBase : PageInfoDataProviderBase
    {
        readonly string userName;

        public CustomPageInfoDataProviderBase(string userName)
        {
            this.userName = userName;
        }

        public override string GetText(PrintingSystemBase ps, PageInfoTextBrickBase brick)
        {
            // Every other page info kind gets null back, which leaves that brick's text to the
            // base handling.
            if (brick.PageInfo != PageInfo.UserName) return null;
            return userName;
        }
    }
}
