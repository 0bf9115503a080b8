/*
 * Gathers the main menu's section labels as string constants, so each entry from data sources to
 * logout is referenced by name rather than by repeating its literal text.
 */
namespace Weldemex.BI.Model
{
    public static class EllatroMenuKeys
    {
        public const string DataSource = "Źródła danych";
        public const string Adhoc = "Ad-hoc";
        public const string Report = "Raporty";
        public const string Spreadsheet = "Arkusze";
        public const string Notification = "Powiadomienia";
        public const string Administration = "Administracja";
        public const string Teams = "Zespoły";
        public const string Users = "Użytkownicy";
        public const string Account = "Konto";
        public const string Dashboards = "Dashboardy";
        public const string Profile = "Profil";
        public const string Logout = "Wyloguj";
    }
}
