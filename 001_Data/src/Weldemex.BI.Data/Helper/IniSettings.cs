/*
 * Works out where the application's settings files live: a per-user INI file under the user's
 * application data folder and a global INI file named after the executable. It also holds the
 * setting key names, and hands the connection string and the application server address over from
 * LocalInfo.
 */
using Weldemex.BI.Framework;
using System.IO;

namespace Weldemex.BI.Data.Helper
{
    public class IniSettings
    {
        public static string name = "ELLATRO BI";


        public string IniFile
        {
            get { return Path.Combine(LocalInfo.UserAppDataPath, string.Format("{0}.ini", LocalInfo.ApplicationExeName)); }
        }

        public string GlobalIniFile
        {
            // Path.GetFullPath resolves the bare file name against the process's current working
            // directory, so this path depends on where the program was started.
            get { return Path.GetFullPath(string.Format("{0}.ini", LocalInfo.ApplicationExeName)); }
        }

        public static class ConfigKeys
        {
            public const string ServerApp = "ServerApp";
            public const string User = "User";
            public const string Password = "Passowrd";
        }

        public string ConnStrDBMS
        {
            get
            {
                return LocalInfo.ConnStrDBMS;
            }
        }

        public string GetDefaultConnection()
        {
            Log.Trace("Odczyt adresu serwera aplikacji.");
            var app = LocalInfo.GetAppServer();
            // The address is written back into LocalInfo.ServerApp as well as returned, so later
            // readers of LocalInfo see the same server.
            LocalInfo.ServerApp = app;
            return app;
        }
    }
}
