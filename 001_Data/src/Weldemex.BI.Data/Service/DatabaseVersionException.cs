using Weldemex.BI.Framework;

namespace Weldemex.BI.Data.Service
{
    /// <summary> Baza danych ma starszą wersję niż program (może ją zaktualizować administrator). </summary>
    public class OldDatabaseException : SmException
    {
        public string DatabaseVersion { get; }

        public OldDatabaseException(string message, string databaseVersion) : base(message)
        {
            DatabaseVersion = databaseVersion;
        }
    }

    /// <summary> Program ma starszą wersję niż baza danych (trzeba pobrać nowszą wersję programu). </summary>
    public class OldApplicationException : SmException
    {
        public string DatabaseVersion { get; }

        public OldApplicationException(string message, string databaseVersion) : base(message)
        {
            DatabaseVersion = databaseVersion;
        }
    }
}
