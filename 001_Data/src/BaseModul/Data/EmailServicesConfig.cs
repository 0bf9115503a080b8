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
    }
}
