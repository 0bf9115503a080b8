/*
 * Modal message window. Every public Show goes through Open, which builds the window and blocks in
 * ShowDialog until it is closed. A non-empty url adds a visible link that opens in the default
 * browser.
 */
using DevExpress.Xpf.Core;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using Weldemex.BI.Framework;

namespace Weldemex.BI.UserControls
{
    /// <summary>
    /// Okno z informacją dla użytkownika (opcjonalnie z odnośnikiem).
    /// </summary>
    public partial class InfoView : DXWindow
    {
        private InfoView(string title, string message, string url, Window owner)
        {
            InitializeComponent();
            Title = title;
            txtMessage.Text = message;
            // Without an explicit owner, OwnerWindow.Current owns the dialog.
            Owner = owner ?? OwnerWindow.Current;
            if (!string.IsNullOrEmpty(url))
            {
                // System.Uri throws UriFormatException for a relative or malformed url, before the
                // window is shown.
                link.NavigateUri = new System.Uri(url);
                link.Inlines.Add(url);
                txtLink.Visibility = Visibility.Visible;
            }
        }

        public static void Show(string message) => Open("Informacja", message, null, null);

        public static void Show(string message, string url) => Open("Informacja", message, url, null);

        public static void Show(string message, Window owner) => Open("Informacja", message, null, owner);

        /// <summary>
        /// Internal, so other assemblies reach it only through the Show overloads; ErrorInfoView in
        /// this assembly uses it with the title Błąd.
        /// </summary>
        internal static void Open(string title, string message, string url, Window owner)
        {
            new InfoView(title, message, url, owner).ShowDialog();
        }

        private void Link_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute hands the link to the default browser.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
        }
    }
}
