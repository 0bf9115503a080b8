/*
 * Configures the Stimulsoft reporting engine and supplies custom functions for report expressions.
 * The static constructor registers MonthIdentPl, DateToStr and RegionMapPl with StiFunctions,
 * pointing at this class's static methods of the same names. Initialize sets the license key and
 * hides the designer's Open and Save As file entries. It also disables a fixed set of data adapter
 * and database connection services and adds a spreadsheet database. These settings live on the
 * global StiOptions, so they apply process-wide. Calling Initialize first runs the static
 * constructor, so the functions are registered before any report can use them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Stimulsoft.Report;
using Stimulsoft.Base;
using Stimulsoft.Report.Dictionary;
using System.Collections;
using System.Data;
using Stimulsoft.Data.Functions;

namespace Weldemex.Dashboard.Common
{
    public class StimulsoftConfig
    {
        static StimulsoftConfig()
        {
            // Declared with one object argument and an object return, so the call can take a
            // single value or a collection; MonthIdentPl handles both shapes.
            StiFunctions.AddFunction("Date", "MonthIdentPl", "MonthIdentPl", "Polskie nazwy miesięcy np. 01 Styczeń", typeof(StimulsoftConfig), typeof(object), "", new Type[] { typeof(object) }, new string[] { "" }, new string[] { "" });

            // The declared argument types and names mirror DateToStr's parameters, a DateTime
            // value and a string format.
            StiFunctions.AddFunction("Strings", "DateToStr", "DateToStr", "Konwertuje datę na ciąg znaków", typeof(StimulsoftConfig), typeof(string), "Zwraca datę w wybranym formacie",
                new Type[] { typeof(DateTime), typeof(string) }, new string[] { "value", "format" }, new string[] { "Data", "Format daty" });

            // The parameter description shows both accepted forms, a bare name and a
            // "woj."-prefixed one, because RegionMapPl strips the prefix.
            StiFunctions.AddFunction("Strings", "RegionMapPl", "RegionMapPl", "Mapowanie nazw województw na klucz kontrolki RegionMap", typeof(StimulsoftConfig), typeof(string), "", 
                new Type[] { typeof(string) }, new string[] { "nazwa województwa np. \"mazowieckie\" lub \"woj. mazowieckie\"" }, new string[] { "" });
        }

        public static void Initialize()
        {
            StiLicense.Key = "YOUR_STIMULSOFT_LICENSE_KEY";

            // Removes Save As and Open from the designer's File page menu.
            Stimulsoft.Report.StiOptions.Designer.MainMenu.ShowFilePageSaveAs = false;
            Stimulsoft.Report.StiOptions.Designer.MainMenu.ShowFilePageOpen = false;

            // Wyłączamy adaptery bazy danych
            HideDataAdapter<StiCrossTabAdapterService>();
            HideDataAdapter<StiDataViewAdapterService>();
            HideDataAdapter<StiVirtualAdapterService>();
            HideDataAdapter<StiUserAdapterService>();
            HideDataAdapter<StiDBaseAdapterService>();
            HideDataAdapter<StiDB2AdapterService>();
            HideDataAdapter<StiDotConnectUniversalAdapterService>();
            HideDataAdapter<StiInformixAdapterService>();
            HideDataAdapter<StiMSAccessAdapterService>();
            HideDataAdapter<StiOdbcAdapterService>();
            HideDataAdapter<StiOleDbAdapterService>();
            HideDataAdapter<StiSqlCeAdapterService>();
            HideDataAdapter<StiSybaseAdapterService>();
            HideDataAdapter<StiSybaseAdsAdapterService>();
            HideDataAdapter<StiTeradataAdapterService>();
            HideDataAdapter<StiVistaDBAdapterService>();
            HideDataAdapter<StiODataAdapterService>();
            HideDataAdapter<StiMongoDbAdapterService>();
            HideDataAdapter<Stimulsoft.Report.Dictionary.Adapters.Google.StiGoogleSheetsAdapterService>();
            HideDataAdapter<StiAzureTableStorageAdapterService>();
            HideDataAdapter<StiAzureBlobStorageAdapterService>();
            HideDataAdapter<Stimulsoft.Report.Dictionary.Adapters.Azure.StiCosmosDbAdapterService>();
            HideDataAdapter<Stimulsoft.Report.Dictionary.Adapters.OnlineService.StiDataWorldAdapterService>();
            HideDataAdapter<StiQuickBooksAdapterService>();
            HideDataAdapter<Stimulsoft.Report.Dictionary.Adapters.Google.StiFirebaseAdapterService>();
            HideDataAdapter<Stimulsoft.Report.Dictionary.Adapters.Google.StiBigQueryAdapterService>();
            HideDataAdapter<Stimulsoft.Report.Dictionary.Adapters.Google.StiGoogleAnalyticsAdapterService>();

            // Wyłączamy połączenia bazy danych
            HideDatabase<StiDB2Database>();
            HideDatabase<StiDotConnectUniversalDatabase>();
            HideDatabase<StiInformixDatabase>();
            HideDatabase<StiMSAccessDatabase>();
            HideDatabase<StiOdbcDatabase>();
            HideDatabase<StiOleDbDatabase>();
            HideDatabase<StiSqlCeDatabase>();
            HideDatabase<StiSybaseDatabase>();
            HideDatabase<StiSybaseAdsDatabase>();
            HideDatabase<StiTeradataDatabase>();
            HideDatabase<StiVistaDBDatabase>();
            HideDatabase<StiODataDatabase>();
            HideDatabase<StiAzureTableStorageDatabase>();
            HideDatabase<Stimulsoft.Report.Dictionary.Databases.Azure.StiCosmosDbDatabase>();
            HideDatabase<StiMongoDbDatabase>();
            HideDatabase<Stimulsoft.Report.Dictionary.Databases.Google.StiGoogleSheetsDatabase>();
            HideDatabase<StiDBaseDatabase>();
            HideDatabase<StiGisDatabase>();
            HideDatabase<StiDataWorldDatabase>();
            HideDatabase<StiQuickBooksDatabase>();
            HideDatabase<Stimulsoft.Report.Dictionary.Databases.Google.StiFirebaseDatabase>();
            HideDatabase<Stimulsoft.Report.Dictionary.Databases.Google.StiBigQueryDatabase>();
            HideDatabase<Stimulsoft.Report.Dictionary.Databases.Google.StiGoogleAnalyticsDatabase>();
            HideDatabase<Stimulsoft.Report.Dictionary.Databases.Azure.StiAzureSqlDatabase>();
            HideDatabase<StiAzureBlobStorageDatabase>();

            // Dodajemy adapter arkuszy excel
            StiOptions.Services.Databases.Add(new SpreadsheetDatabase());
        }

        private static void HideDataAdapter<TStiDataAdapterService>() where TStiDataAdapterService : StiDataAdapterService
        {
            // Matches by runtime type with is, so subclasses of the given adapter type are
            // disabled too; the services stay registered with ServiceEnabled set to false, and
            // ToList is used because ForEach is a List method.
            StiOptions.Services.DataAdapters.Where(s => s is TStiDataAdapterService).ToList().ForEach(s => s.ServiceEnabled = false);
        }

        /// <summary>
        /// Same type-based disabling as HideDataAdapter, but applied to the registered database
        /// connection types; unlike the adapter variant, it is public.
        /// </summary>
        public static void HideDatabase<TStiDatabase>() where TStiDatabase : StiDatabase
        {
            StiOptions.Services.Databases.Where(s => s is TStiDatabase).ToList().ForEach(s => s.ServiceEnabled = false);
        }

        /// <summary>
        /// Polish month names numbered 1 to 12, so casting a month number to this enum yields its
        /// name, as MonthIdentPl does.
        /// </summary>
        public enum MonthPl
        {
            Styczeń = 1,
            Luty,
            Marzec,
            Kwiecień,
            Maj,
            Czerwiec,
            Lipec,
            Sierpień,
            Wrzesień,
            Październik,
            Listopad,
            Grudzień
        }

        public static string DateToStr(DateTime value, string format)
        {
            // Square brackets are removed from the format before .NET formatting, e.g.
            // "[dd].[MM].[yyyy]" becomes "dd.MM.yyyy"; the result follows the current culture's
            // formatting rules.
            return value.ToString(format.Replace("[","").Replace("]",""));
        }

        public static string RegionMapPl(string value)
        {
            // Trimming and lowercasing make matching ignore case and surrounding spaces, e.g. "
            // Woj. Mazowieckie " becomes "woj. mazowieckie", then "mazowieckie" below, which
            // returns "Mazovia".
            value = value.Trim().ToLower();
            // The prefix is removed wherever it occurs and the remainder trimmed again, leaving
            // only the voivodeship name.
            if(value.Contains("woj."))
                value = value.Replace("woj.", "").Trim();
            switch (value)
            {
                case "zachodniopomorskie":
                    return "WestPomerania";
                case "pomorskie":
                    return "Pomerania";
                case "warmińsko-mazurskie":
                    return "WarmiaMasuria";
                case "podlaskie":
                    return "Podlaskie";
                case "lubuskie":
                    return "Lubusz";
                case "wielkopolskie":
                    return "GreaterPoland";
                case "kujawsko-pomorskie":
                    return "KuyaviaPomerania";
                case "mazowieckie":
                    return "Mazovia";
                case "dolnośląskie":
                    return "LowerSilesia";
                case "łódzkie":
                    return "Łódź";
                case "lubelskie":
                    return "Lublin";
                case "opolskie":
                    return "Opole";
                case "śląskie":
                    return "Silesia";
                case "świętokrzyskie":
                    return "Świętokrzyskie";
                case "małopolskie":
                    return "LesserPoland";
                case "podkarpackie":
                    return "Subcarpathia";
                default:
                    // Any name outside the sixteen cases above throws instead of returning a key.
                    throw new Exception("Błędna nazwa województwa.");
            }
        }

        public static object MonthIdentPl(object value)
        {
            object result = value;
            // The library's MonthIdent result is then handled as a single StiMonth, a sequence of
            // StiMonth, or anything else, in that order.
            result = StiFunctionsDate.MonthIdent(result);

            if (result is StiMonth)
            {
                StiMonth result2 = (StiMonth)result;
                // The month's integer value is padded to two digits and also selects the MonthPl
                // name, e.g. 3 gives "03 Marzec".
                return $"{((int)result).ToString().PadLeft(2, '0')} {(MonthPl)(int)result}"; // dodajemy prefiks dla miesięcy, aby dało się posortować alfabetycznie po nazwie miesiąca
            }
            else if (result is IEnumerable<StiMonth>)
            {
                IEnumerable<StiMonth> result2 = (IEnumerable<StiMonth>)result;
                // A sequence is mapped month by month the same way and returned as a List of
                // strings.
                return result2.Select(x => $"{((int)x).ToString().PadLeft(2, '0')} {(MonthPl)x}").ToList();
            }
            else
            {
                // Any other result from MonthIdent is returned unchanged, without a Polish name.
                return result;
            }
        }
    }
}
