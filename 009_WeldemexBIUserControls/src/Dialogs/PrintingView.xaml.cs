/*
 * Print preview window. DocumentSource reads and writes the preview control's own property and
 * keeps no copy of it.
 */
using DevExpress.Xpf.Core;

namespace Weldemex.BI.UserControls
{
    /// <summary>
    /// Podgląd wydruku (otwierany przez PrintableControlLinkExtensions.ShowCustomPrintPreview).
    /// </summary>
    public partial class PrintingView : DXWindow
    {
        public PrintingView()
        {
            InitializeComponent();
        }

        public object DocumentSource
        {
            get { return preview.DocumentSource; }
            set { preview.DocumentSource = value; }
        }
    }
}
