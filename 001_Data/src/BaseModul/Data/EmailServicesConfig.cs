/*
 * Reads the e-mail notification service's settings from an ini file that sits beside the executing
 * assembly. The Ini object is created on first access to File and kept in a static field. After
 * that, every property asks it for one key of the ELLATRO_BI_Mail section on each get and supplies
 * a default when the key is absent.
 */
using Weldemex.BI.Data.Helper;
using System.IO;
using System.Reflection;

namespace Weldemex.BI.Data
{
    public static class EmailServicesConfig
    {
        const string iniFileName = "Weldemex.BI.EmailServices";

        private static Ini _file;

        public const string configSection = "ELLATRO_BI_Mail";

        public static string AppPath
        {
            get 
            {
                Assembly thisExe;
                thisExe = Assembly.GetExecutingAssembly();
                return Path.GetDirectoryName(thisExe.Location);
            }
        }

        public static Ini File 
        {
            get 
            {
                // The path is built only once. Later calls reuse the cached Ini even if AppPath
                // would resolve differently.
                if (_file == null)
                {
                    var iniFilePath = Path.Combine(AppPath, iniFileName + ".ini");
                    _file = new Ini(iniFilePath);
                }
                return _file;
            }
        }

        public static int LoopDelay
        {
            get
            {
               // Passes 30000 as the default, so that number is used whenever the reader returns
               // its fallback for MainLoopSleep.
               return File.ReadInteger(configSection,"MainLoopSleep",30000);
            }
        }

        public static string ApiKey
        {
            get
            {
                return File.ReadString(configSection,"SendGridApiKey","");
            }
        }

        /// <summary> Adres serwera SendGrid; pusty = serwer SendGrid w internecie. </summary>
        public static string SendGridHost
        {
            get
            {
                var host = File.ReadString(configSection, "SendGridHost", "");
                // Only an exactly empty string becomes null. A value made only of whitespace is
                // returned unchanged.
                return host == "" ? null : host;
            }
        }

        /// <summary> Adres nadawcy powiadomień. </summary>
        public static string SenderAddress
        {
            get
            {
                return File.ReadString(configSection, "SenderAddress", "");
            }
        }

        /// <summary> Połączenie z bazą powiadomień (SQL Server, w wersji demo SQLite). </summary>
        public static string ConnectionString
        {
            get
            {
                return File.ReadString(configSection, "ConnectionString", "");
            }
        }

        public static bool Demo
        {
            get
            {
                // True only when the value parses as a boolean and is true, as with "true" or
                // "True". A missing, empty or unparsable value gives false.
                return bool.TryParse(File.ReadString(configSection, "Demo", ""), out bool demo) && demo;
            }
        }
    }
}
