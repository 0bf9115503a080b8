/*
 * Hosts a browser control that shows pages of the application server in the signed-in user's
 * session. Refresh resolves a relative address against LocalInfo.ServerApp and copies the identity
 * cookie from AuthenticateService into the WPF cookie store for that address before navigating, so
 * the page opens already authenticated. Reload, Clear and IsActiveUrl all act on the same
 * browser's current Source.
 */
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Service;
using Weldemex.BI.Framework;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldemex.BI.Dashboard
{
    /// <summary>
    /// Strony serwera aplikacji (dashboardy, projektant, administracja, profil) w przeglądarce, w sesji zalogowanego użytkownika.
    /// </summary>
    public partial class MainWindowUC : UserControl
    {
        public MainWindowUC()
        {
            InitializeComponent();
        }

        /// <summary> Otwiera stronę serwera aplikacji o adresie względnym, np. Home/Index/{dashboard}. </summary>
        public void Refresh(string relativeUrl)
        {
            Uri uri = GetUri(relativeUrl);
            var cookie = AuthenticateService.IdentityCookie;
            // Without an identity cookie the page is still opened, but without the session cookie.
            if (cookie != null)
                Application.SetCookie(uri, cookie.Name + "=" + cookie.Value + "; path=/");
            Log.Trace("Przeglądarka: " + uri);
            browser.Navigate(uri);
        }

        public void Reload()
        {
            // Before the first navigation Source is null and Reload does nothing.
            if (browser.Source != null)
                browser.Refresh();
        }

        public void Clear()
        {
            browser.Navigate("about:blank");
        }

        public bool IsActiveUrl(string relativeUrl)
        {
            return browser.Source != null && browser.Source == GetUri(relativeUrl);
        }

        private static Uri GetUri(string relativeUrl)
        {
            return new Uri(new Uri(LocalInfo.ServerApp), relativeUrl);
        }
    }
}
