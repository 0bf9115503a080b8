using System.Net;
using System.Net.Sockets;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Service;
using Weldemex.BI.ViewModel;
using Xunit;

namespace Weldemex.BI.Tests
{
    /// <summary> The desktop programs' start (Main): the server check, the sign-in, the saved settings and the database version. </summary>
    [Collection("desktop")]
    public class StartTests
    {
        /// <summary>
        /// The fixture is taken only so the collection's shared database exists before Main's
        /// checks.
        /// </summary>
        public StartTests(DesktopDatabase database) { }

        [Fact]
        public void ServerCheckRaisesTheMissingLicence()
        {
            // api/Auth/CheckConnection answers licenseIsActive false: the login window opens the web's licence page
            Assert.Throws<LicenseIsNotActiveException>(() => Main.CheckServerConnection(LocalInfo.ServerApp));
        }

        [Fact]
        public void ServerCheckRefusesAnAddressWithoutTheApplicationServer()
        {
            // Port 0 lets the system pick a free port; once the listener stops, nothing listens
            // there and the connection is refused rather than left waiting.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string closed = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
            listener.Stop();

            Assert.False(Main.CheckServerConnection(closed));
            // A reachable server with no application at that path also fails.
            Assert.False(Main.CheckServerConnection(LocalInfo.ServerApp + "brak/"));
        }

        [Fact]
        public void SignInIsRefusedWithTheServersMessage()
        {
            // without a licence the web refuses even the right password, with the licence server's message
            var noLicence = Assert.Throws<PermissionService.LoadPermissionException>(() => Main.CheckIfCorrectData(LocalInfo.ServerApp, "demo", "demo"));
            Assert.Contains("licencji", noLicence.Message);
            var wrongPassword = Assert.Throws<PermissionService.LoadPermissionException>(() => Main.CheckIfCorrectData(LocalInfo.ServerApp, "demo", "zle"));
            Assert.Equal("Błędny login lub hasło.", wrongPassword.Message);
            // A refused sign-in leaves no identity cookie.
            Assert.Null(AuthenticateService.IdentityCookie);
        }

        [Fact]
        public void TheSavedServerAndTheRememberedUserFillTheLoginWindow()
        {
            string server = LocalInfo.ServerApp;
            // LocalInfo is static and shared by the collection, so the finally block restores the
            // demo mode and the server for later tests.
            try
            {
                // the desktop program (not the demo) keeps them in its own INI file
                LocalInfo.Demo = false;
                LocalInfo.SaveAppServer("https://bi.example/");
                LocalInfo.SaveUser("jan", "haslo", true);
                // Init reads the saved server back into LocalInfo.ServerApp, as the first value of
                // the assertion checks.
                Main.Init(false, false);

                var login = new LoginViewModel(() => { });
                Assert.Equal(("https://bi.example/", "https://bi.example/", "jan", "haslo", true), (LocalInfo.ServerApp, login.ServerApp, login.Username, login.Password, login.RememberMe));

                // Saved without remembering, the next login window starts with RememberMe off.
                LocalInfo.SaveUser("jan", "haslo", false);
                Assert.False(new LoginViewModel(() => { }).RememberMe);
            }
            finally
            {
                LocalInfo.Demo = true;
                LocalInfo.ServerApp = server;
            }
        }

        [Fact]
        public void DatabaseVersionIsComparedWithTheProgramsAndUpgraded()
        {
            // A stored version older than the program's raises OldDatabaseException, a newer one
            // OldApplicationException; both carry the stored version.
            Main.DatabaseMigrationsUp("0.0.1");
            Assert.Equal("0.0.1", Assert.Throws<OldDatabaseException>(Main.CheckDatabaseVersion).DatabaseVersion);

            Main.DatabaseMigrationsUp("999.0.0");
            Assert.Equal("999.0.0", Assert.Throws<OldApplicationException>(Main.CheckDatabaseVersion).DatabaseVersion);

            // the administrator's upgrade (TryUpdateDatabase) stores the program's version
            Main.DatabaseMigrationsUp(LocalInfo.AppVersion);
            Main.CheckDatabaseVersion();
        }
    }
}
