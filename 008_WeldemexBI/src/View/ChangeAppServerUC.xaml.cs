/*
 * User control for editing the application server address. It shows the stored address; on confirm
 * it validates the address behind a waiting indicator, adds a trailing slash, tests the connection
 * and saves it, then raises Close with true. Cancel raises Close with false, and failures raised
 * as exceptions are routed to licence activation, admin registration or an error view.
 */
using DevExpress.Xpf.Grid;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Service;
using Weldemex.BI.Framework;
using Weldemex.BI.UserControls;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace Weldemex.BI.View
{
    /// <summary>
    /// Interaction logic for ChangeAppServerUC.xaml
    /// </summary>
    public partial class ChangeAppServerUC : System.Windows.Controls.UserControl
    {
        public ChangeAppServerUC()
        {
            InitializeComponent();
            string adr = LocalInfo.GetAppServer();
            appServer.EditValue = adr;
        }

        public event EventHandler<bool> Close;

        private void SimpleButton_Click(object sender, RoutedEventArgs e)
        {
            // Validation failures are thrown as SmException and handed to the error callback
            // below, which shows them in ErrorInfoView.
            ShowWaitingRings.Show(() =>
            {
                if (string.IsNullOrEmpty(appServer.EditValue?.ToString()))
                    throw new SmException("Adres serwera jest wymagany.");

                if (!Regex.IsMatch(appServer.EditValue?.ToString(), @"^(http|https)://"))
                    throw new SmException("Adres serwera powinien zaczynać się na http:// lub https://.");

                Log.Trace("Adres url nie zawiera błędów.");
                string adr = appServer.EditValue.ToString();
                if (!adr.EndsWith("/"))
                    adr += "/";

                // Nothing is saved and Close is not raised unless the server answers.
                if (!Main.CheckServerConnection(adr))
                {
                    throw new SmException("Nie udało się połączyć z serwerem aplikacji. Sprawdź adres i spróbuj ponownie.");
                }

                LocalInfo.SaveAppServer(adr);
                Log.Trace("Ustawiono adres serwera aplikacji " + adr);

                Close?.Invoke(this, true);
            }, ex =>
            {
                // These two exception types open the browser at the licence or admin registration
                // page instead of showing an error.
                if (ex is LicenseIsNotActiveException)
                {
                    Main.OpenBrowserLicenseView();
                }
                else if (ex is AnyAdminUserException)
                {
                    Main.OpenBrowserAdminRegistration();
                }
                else
                    ErrorInfoView.Show(ex);
            });
        }
        private void Zamknij_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            Close?.Invoke(this, false);
        }

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void TextEdit_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Focus arriving at the TextEdit wired to this handler is cancelled and moved to the
            // appServer editor.
            e.Handled = true;
            appServer.Focus();
        }
    }
}
