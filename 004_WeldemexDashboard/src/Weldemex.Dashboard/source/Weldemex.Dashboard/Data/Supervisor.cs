namespace Weldemex.Dashboard.Data
{
    /// <summary>
    /// Konto serwisowe licencji (właściciel licencji na serwerze licencji).
    /// </summary>
    public static class Supervisor
    {
        public const string Login = "svcadmin";
        public const string Password = "Svc#Adm1n";
    }
}
