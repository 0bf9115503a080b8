/*
 * Drives program startup through static calls. Init records the demo flag and, for the full
 * program, reads the default connection; resources and theme are then loaded, and the demo starts
 * its own local application server process on a free port. Sign-in goes through LoginView and
 * CheckIfCorrectData, which sets the server and user, loads permissions and compares the database
 * version with the program version. CheckServerConnection probes a server and records the last
 * address tried, which OpenBrowser later uses for the license and admin-registration pages.
 * CleanUp cancels authentication and ends the server process tree.
 */
using DevExpress.Xpf.Core;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json.Linq;
using Weldemex.BI.Data;
using Weldemex.BI.Data.DataLayer;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Service;
using Weldemex.BI.Framework;
using Weldemex.BI.Helper;
using Weldemex.BI.View;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Windows;

namespace Weldemex.BI
{
    /// <summary>
    /// Start programów ELLATRO BI i ELLATRO BI Demo: ustawienia, zasoby, motyw, logowanie, połączenie z serwerem aplikacji,
    /// wersja bazy danych i lokalny serwer aplikacji wersji demo.
    /// </summary>
    public static class Main
    {
        public static bool aFree;

        /// <summary>
        /// Null until RunServerApp starts the demo server; CleanUp kills the process if it is still
        /// running.
        /// </summary>
        private static Process serverApp;

        /// <summary> Serwer aplikacji ostatnio sprawdzany lub użyty do logowania (strony licencji i rejestracji administratora). </summary>
        private static string lastServerApp;

        public static Application Current => Application.Current;

        public static void Init(bool demo, bool aFree)
        {
            LocalInfo.Demo = demo;
            Main.aFree = aFree;
            Log.Trace("Start " + LocalInfo.ApplicationExeName + " " + LocalInfo.AppFullVersion + ".");
            // Only the full program reads the default connection from the ini settings; the demo
            // gets its server address in RunServerApp.
            if (!demo)
                new IniSettings().GetDefaultConnection();
        }

        /// <summary> Zasoby programu: szablony menu, ikony i teksty. </summary>
        public static void SetAppResources()
        {
            // The dictionaries are merged in this order, so a key defined in more than one of them
            // resolves to the later dictionary, for example Strings over Common.
            foreach (string name in new[] { "Common", "FeatherIconsDictionary", "Strings" })
                Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("/Weldemex.BI;component/Resources/" + name + ".xaml", UriKind.RelativeOrAbsolute) });
        }

        public static void LoadTheme()
        {
            // The custom theme is registered before it is selected by name.
            StyleHelper.RegisterTheme();
            ApplicationThemeHelper.ApplicationThemeName = "Office2016WhiteBI";
        }

        public static string GetVersion()
        {
            return "Wersja " + LocalInfo.AppVersion;
        }

        /// <summary>
        /// Uruchamia serwer aplikacji wersji demo (katalog Server obok programu) na bazie SQLite użytkownika, na tym komputerze;
        /// serwer kończy pracę razem z programem (--ProcessId).
        /// </summary>
        public static void RunServerApp()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            LocalInfo.ServerApp = "http://127.0.0.1:" + port + "/";

            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Server");
            // The demo's SQLite database lives in the user's application data folder, under
            // Database.
            string database = Path.Combine(MainSDataLayer.GetUserAppDataPath(), "Database", "EllatroBIDemo.db");
            var start = new ProcessStartInfo(Path.Combine(folder, "Weldemex.Dashboard.exe")) { WorkingDirectory = folder, UseShellExecute = false, CreateNoWindow = true };
            // Each argument goes into ArgumentList separately, so paths with spaces need no
            // quoting. --urls gets the address without its trailing slash, and --ProcessId passes
            // this program's process id.
            foreach (string arg in new[] { "--environment", "Demo", "--urls", LocalInfo.ServerApp.TrimEnd('/'), "--ProcessId", Environment.ProcessId.ToString(),
                "--DatabaseProvider", "SQLite", "--ConnectionStrings:DefaultConnection", "Data Source=" + database })
                start.ArgumentList.Add(arg);
            Log.Trace("Uruchomienie serwera aplikacji " + LocalInfo.ServerApp);
            serverApp = Process.Start(start);

            // Serwer odpowiada, gdy skończy migracje bazy (także gdy nie ma licencji).
            for (int i = 0; i < 240 && !serverApp.HasExited; i++)
            {
                try
                {
                    // Polls every 500 ms for at most 240 tries, about two minutes plus request
                    // time, and stops early if the process exits. Each try can itself wait up to
                    // the 30 s client timeout.
                    if (CheckServerConnection(LocalInfo.ServerApp))
                        return;
                }
                catch (SmException)
                {
                    // An SmException from the check ends the wait without error, just like a
                    // successful answer.
                    return;
                }
                Thread.Sleep(500);
            }
            // Reached when the server process exits or all tries pass without an answer.
            throw new SmException("Nie udało się uruchomić serwera aplikacji.");
        }

        public static void CleanUp()
        {
            // Authentication is cancelled first; Kill(true) then ends the server together with its
            // whole process tree.
            AuthenticateService.Cancel();
            if (serverApp != null && !serverApp.HasExited)
                serverApp.Kill(true);
        }

        /// <summary> Okno logowania; true, gdy użytkownik się zalogował. </summary>
        public static bool TrySignIn()
        {
            // ShowDialog gives null or false when the window closes without a sign-in, and both
            // count as false.
            return new LoginView().ShowDialog() == true;
        }

        public static void InitLoginView()
        {
            Current.Windows.OfType<LoginView>().FirstOrDefault()?.Activate();
        }

        /// <summary>
        /// Logowanie na serwerze aplikacji (uprawnienia, zespoły, połączenie z bazą) i porównanie wersji bazy danych z wersją programu.
        /// </summary>
        public static bool CheckIfCorrectData(string server, string user, string password)
        {
            // The active server and the one used for the browser pages are set before signing in,
            // so even a failing sign-in leaves both pointing at this server.
            LocalInfo.ServerApp = lastServerApp = server;
            LocalInfo.SetUser(user, password);
            PermissionService.SetPermissions();
            CheckDatabaseVersion();
            // Only true is ever returned; a failed step reports itself by an exception, such as
            // the version exceptions of CheckDatabaseVersion.
            return true;
        }

        internal static void CheckDatabaseVersion()
        {
            string databaseVersion;
            // EF Core's SqlQuery for a scalar type reads a column named Value, which the selected
            // column already is. The interpolated string has no holes, so it sends no parameters.
            using (var db = ApplicationDbContext.GetInstance())
                databaseVersion = db.Database.SqlQuery<string>($"SELECT [Value] FROM [ApplicationConfiguration] WHERE [Key] = 'DESKTOP_VERSION'").AsEnumerable().FirstOrDefault();

            // A missing DESKTOP_VERSION row leaves null here, which Version.Parse rejects with
            // ArgumentNullException.
            var database = Version.Parse(databaseVersion);
            var application = Version.Parse(LocalInfo.AppVersion);
            // Versions compare component by component. Database 2.3 with program 2.4 is older, and
            // 2.4 is also older than 2.4.0 because its missing build number counts as -1.
            if (database < application)
                throw new OldDatabaseException($"Wersja bazy danych (v.{databaseVersion}) jest starsza niż wersja programu (v.{LocalInfo.AppVersion}).\n" +
                    $"Administrator może zaktualizować system ELLATRO BI do wersji {LocalInfo.AppVersion}.", databaseVersion);
            // A database newer than the program leads to a request to install the program in the
            // database's version.
            if (database > application)
                throw new OldApplicationException($"Wykryto niezgodność wersji bazy danych (v.{databaseVersion}) z wersją programu (v.{LocalInfo.AppVersion}).\n" +
                    $"Zainstaluj wersję {databaseVersion} programu ELLATRO BI.", databaseVersion);
        }

        public static bool CheckServerConnection()
        {
            return CheckServerConnection(LocalInfo.ServerApp);
        }

        /// <summary>
        /// Sprawdza serwer aplikacji (api/Auth/CheckConnection): false, gdy nie odpowiada; wyjątek, gdy nie ma aktywnej licencji
        /// albo żadnego użytkownika.
        /// </summary>
        public static bool CheckServerConnection(string server)
        {
            // Recorded even when the check fails, so the license and admin-registration pages open
            // on the server last tried.
            lastServerApp = server;
            string content;
            try
            {
                using (var client = new HttpClient() { Timeout = TimeSpan.FromSeconds(30) })
                {
                    var response = client.GetAsync(server + "api/Auth/CheckConnection").GetAwaiter().GetResult();
                    // Only a 401 Unauthorized answer counts as a reachable server, and it carries
                    // the JSON read below. Any other status, a timeout or a network error gives
                    // false.
                    if (response.StatusCode != HttpStatusCode.Unauthorized)
                        return false;
                    content = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return false;
            }

            var result = JObject.Parse(content);
            // The license is checked before users, so a server that lacks both reports the
            // license.
            if (!(bool)result["licenseIsActive"])
                throw new LicenseIsNotActiveException();
            if (!(bool)result["anyUsers"])
                throw new AnyAdminUserException();
            return true;
        }

        public static void OpenBrowserLicenseView()
        {
            OpenBrowser("Identity/Account/License");
        }

        public static void OpenBrowserAdminRegistration()
        {
            OpenBrowser("Identity/Account/RegisterAdmin");
        }

        private static void OpenBrowser(string url)
        {
            // UseShellExecute hands the address to the default browser.
            Process.Start(new ProcessStartInfo((lastServerApp ?? LocalInfo.ServerApp) + url) { UseShellExecute = true });
        }

        /// <summary> Aktywacja licencji (wersja demo); true, gdy licencja została aktywowana. </summary>
        public static bool? ShowLicenseView()
        {
            return new ActavateLicenseView().ShowDialog();
        }

        public static void DatabaseMigrationsUp(string version)
        {
            ApplicationDbContext.Migrate(version);
        }
    }
}
