using Weldemex.BI.Data.Helper;
using System.IO;

namespace Weldemex.BI.Data.DataLayer {
    /// <summary>
    /// Te metode muszą być statyczne żeby były dostępne dla wszystkich programów działający w tym samym procesie. 
    /// Tworzenie referencji do Data nie działa poprawnie. 
    /// Ważne jest nie tworzyć jej na poziomie startowym programu. 
    /// Muszą być wstawione w miejscu gdzie tworzone są należyte konteksty danych czyli w zachowaniach. 
    /// Poza tym Services mogła by zostać zmiksowana przez wykorzystywania mnogość ilość pojedynczych
    /// użytkowników w aplikacji i programie. Nie mogą mieć wspólnego stanu aplikacji. 
    /// </summary>
    public static class MainSDataLayer {

        /// <summary>
        /// This is process-wide. Once SetServicesMode runs, no call returns to the local user path.
        /// </summary>
        private static bool Services = false;
        private static string ServicesPath { get; set; }

        public static void SetServicesMode(string path) {
            Services = true;
            // A null path here makes Path.Combine throw later in GetXMLLayoutPathPath.
            ServicesPath = path;
        }

        public static string GetUserAppDataPath() {
            return Services ? ServicesPath : LocalInfo.UserAppDataPath;
        }
        public static string GetXMLLayoutPathPath() {
            // The Layout folder is created on first use. CreateDirectory also creates missing
            // parent folders.
            string path = Path.Combine(GetUserAppDataPath(), "Layout");
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            return path;
        }

    }

}
