using System;
using System.IO;
using System.Reflection;

namespace Weldemex.BI.Data.Helper
{
    /// <summary>
    /// Ustawienia lokalne programu: tryb, serwer aplikacji, użytkownik, połączenie z bazą, ścieżki i wersja.
    /// Serwer i zapamiętany użytkownik są zapisywane w pliku INI użytkownika (IniSettings.IniFile) pod kluczami IniSettings.ConfigKeys.
    /// </summary>
    public static class LocalInfo
    {
        private static string user;
        private static string password;

        /// <summary> Wersja demonstracyjna (baza SQLite, lokalny serwer aplikacji). </summary>
        public static bool Demo { get; set; }

        /// <summary> Tryb podany w wierszu poleceń programu. </summary>
        public static string Mode { get; set; }

        /// <summary> Adres serwera aplikacji (ELLATRO BI Web). </summary>
        public static string ServerApp { get; set; }

        /// <summary> Połączenie z bazą danych otrzymane od serwera aplikacji przy logowaniu. </summary>
        public static string ConnStrDBMS { get; private set; }

        /// <summary> Nazwa programu; serwer rozpoznaje po niej (User-Agent "ELLATRO_BI...") sesję programu desktop. </summary>
        public static string ApplicationExeName => IniSettings.name + (Demo ? " Demo" : "");

        public static string UserAppDataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Weldemex.pl", ApplicationExeName);

        /// <summary> Katalog z plikami arkuszy używanych jako źródła danych. </summary>
        public static string SpreadsheetDataSource => Path.Combine(UserAppDataPath, "Spreadsheet");

        private static Version Version => (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;

        /// <summary> Wersja programu porównywana z wersją bazy (DESKTOP_VERSION). </summary>
        public static string AppVersion => $"{Version.Major}.{Version.Minor}.{Version.Build}";

        public static string AppFullVersion => Version.ToString();

        private static Ini IniFile => new Ini(new IniSettings().IniFile);

        public static void SetConnStrDBMS(string connStrDBMS)
        {
            ConnStrDBMS = connStrDBMS;
        }

        public static string GetAppServer()
        {
            return IniFile.ReadString(IniSettings.name, IniSettings.ConfigKeys.ServerApp, "");
        }

        public static void SaveAppServer(string serverApp)
        {
            IniFile.WriteString(IniSettings.name, IniSettings.ConfigKeys.ServerApp, serverApp);
            ServerApp = serverApp;
        }

        public static string GetUser() => user;

        public static string GetPassword() => password;

        /// <summary> Użytkownik logowania (bez zapisu do pliku; SaveUser zapamiętuje go po zalogowaniu). </summary>
        public static void SetUser(string user, string password)
        {
            LocalInfo.user = user;
            LocalInfo.password = password;
        }

        /// <summary>
        /// Zapamiętuje użytkownika w programie; do pliku tylko gdy remember, w przeciwnym razie usuwa go z pliku.
        /// </summary>
        public static void SaveUser(string user, string password, bool remember)
        {
            LocalInfo.user = user;
            LocalInfo.password = password;
            IniFile.WriteString(IniSettings.name, IniSettings.ConfigKeys.User, remember ? user : null);
            IniFile.WriteString(IniSettings.name, IniSettings.ConfigKeys.Password, remember ? password : null);
        }

        /// <summary>
        /// Odczytuje zapamiętanego użytkownika; zwraca true, gdy był zapisany w pliku.
        /// </summary>
        public static bool ReadUser(out string user, out string password)
        {
            user = IniFile.ReadString(IniSettings.name, IniSettings.ConfigKeys.User, null);
            password = IniFile.ReadString(IniSettings.name, IniSettings.ConfigKeys.Password, null);
            if (user != null)
                return true;
            user = LocalInfo.user;
            password = LocalInfo.password;
            return false;
        }
    }
}
