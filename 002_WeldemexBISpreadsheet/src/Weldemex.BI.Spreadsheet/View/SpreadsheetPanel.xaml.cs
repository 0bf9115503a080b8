/*
 * Document panel that shows one SmSpreadsheetControl under a given caption, keeps a public
 * reference to it and sets it as the content of sp.
 */
using DevExpress.Xpf.Docking;

namespace Weldemex.BI.Spreadsheet.View
{
    public partial class SpreadsheetPanel:DocumentPanel
    {
        public SmSpreadsheetControl spreadsheetItem;

        public void SetPanelClosed(bool closed)
        {
            sp.Closed = closed;
        }

        public SpreadsheetPanel(SmSpreadsheetControl spreadsheetItem, string title)
        {
            InitializeComponent();
            Caption = title;
            this.spreadsheetItem = spreadsheetItem;
            sp.Content = spreadsheetItem;
        }
    }
}
