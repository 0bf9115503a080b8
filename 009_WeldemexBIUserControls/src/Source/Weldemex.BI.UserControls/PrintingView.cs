/*
 * Adds a print-preview shortcut for DevExpress printing links.
 */
using DevExpress.Xpf.Printing;
using Weldemex.BI.UserControls;
using System.Windows;

namespace DevExpress.Xpf.Printing
{
    public static class PrintableControlLinkExtensions
    {
        /// <summary>
        /// Opens a non-modal PrintingView that is owned by the given window and shows the link,
        /// then returns that window so the caller can keep or close it.
        /// </summary>
        public static DevExpress.Xpf.Core.DXWindow ShowCustomPrintPreview(this LinkBase link, Window owner, string title)
        {
            PrintingView viewModel = new PrintingView();
            viewModel.Owner = owner;
            viewModel.DocumentSource = link;
            viewModel.Title = title;
            viewModel.Show();
            return viewModel;
        }
    }
}
