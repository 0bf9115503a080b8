/*
 * A static data-access layer over ApplicationDbContext for spreadsheets, reports, analyses, data
 * sources, user menu pins and notifications. Each method opens its own context from
 * ApplicationDbContext.GetInstance inside a using block, runs one query or change and disposes it,
 * so returned entities are no longer tracked and carry only the navigation properties the query
 * included. List queries go through PermissionService: admins get everything, users with the
 * matching view or edit symbols get the WhereCanEdit filter, and everyone else gets an empty list.
 * Deletes and renames save first and then raise the static RefreshMenu and name-change events, so
 * subscribers only see committed changes.
 */
using DevExpress.Mvvm.Native;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using DevExpress.Xpf.DataAccess;
using DevExpress.Xpf.Grid.Printing;
using Microsoft.EntityFrameworkCore;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Service;
using Weldemex.BI.Framework;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Weldemex.BI.Data
{
    public static class DataService
    {
        /// <summary>
        /// Static, so one value is shared by the whole process.
        /// </summary>
        public static string DefaultDashboard { get; set; }

        /// <summary>
        /// Raised by RaiseRefreshMenu after a delete or rename has been saved. Handlers run
        /// synchronously on the caller's thread, and a static event keeps its subscribers
        /// referenced until they unsubscribe.
        /// </summary>
        public static event Action RefreshMenu;
        /// <summary>
        /// Carries the report id and its new name; raised only after ChangeNameReport has saved.
        /// </summary>
        public static event Action<int, string> ChangeReportName;
        /// <summary>
        /// Carries the analysis id and its new name; raised only after ChangeNameAnalysis has
        /// saved.
        /// </summary>
        public static event Action<int, string> ChangeAnalysisName;
        /// <summary>
        /// Carries the spreadsheet id and its new name; raised only after ChangeNameSpreadsheet has
        /// saved.
        /// </summary>
        public static event Action<int, string> ChangeSpreadsheetName;


        /// <summary>
        /// Pobiera szczegóły arkusza wraz z danymi.
        /// UWAGA: ta operacja może zająć dużo czasu!
        /// </summary>
        /// <param name="id">Id arkusza do pobrania.</param>
        /// <returns>Obiekt "Arkusz" z pobranymi danymi.</returns>
        public static Spreadsheet GetSpreadsheetWithData(int id)
        {
            Log.Trace($"Pobieranie arkusza ID = {id}.");

            using (var db = ApplicationDbContext.GetInstance())
            {
                // Only SpreadsheetFile is included, so data sources, teams and users are not
                // loaded by this query. The result is null when no spreadsheet has this id.
                var spreadsheet = db.Spreadsheet
                     .Include(x => x.SpreadsheetFile)
                     .FirstOrDefault(x => x.Id == id);

                return spreadsheet;
            }
        }

        /// <summary>
        /// Pobiera szczegóły arkusza wraz z źródłami danych.
        /// </summary>
        /// <param name="id">Id arkusza do pobrania.</param>
        /// <returns>Obiekt "Arkusz" z pobranymi źródłami danych.</returns>
        public static Spreadsheet GetSpreadsheetWithDataSources(int id)
        {
            Log.Trace($"Pobieranie arkusza ID = {id}.");

            using (var db = ApplicationDbContext.GetInstance())
            {
                // FirstOrDefault gives null for an unknown id, and the loop below reads
                // spreadsheet.DataSources straight away.
                var spreadsheet = db.Spreadsheet
                     .Include(x => x.SpreadsheetFile)
                     .Include(x => x.DataSources).ThenInclude(ds => ds.DataSource)
                     .Include(x => x.Teams)
                     .Include(x => x.Users)
                     .FirstOrDefault(x => x.Id == id);

                // Brings each linked data source's stored parameter list in line with the
                // parameters the data source declares now. For example, stored {A, B} and declared
                // {B, C} first become {B} and then {B, C}. B keeps its stored object and value,
                // and C is added with its declared default. Nothing is saved here; the adjusted
                // list lives only on the returned object.
                foreach (var item in spreadsheet.DataSources)
                {
                    var param = item.DataSource.GetParameters();

                    // Drops stored parameters whose Name no longer appears among the declared
                    // ones. The comparison is exact and case-sensitive.
                    item.Parameters.RemoveAll(x => !param.Any(p => p.Name == x.Name));

                    // Appends only declared parameters that have no stored entry yet, so a name
                    // never appears twice.
                    item.Parameters.AddRange(param.Where(x => !item.Parameters.Any(p => p.Name == x.Name)));
                }


                return spreadsheet;
            }
        }

        internal static DataSourceConnection GetDataSourceConnection(string connectionName)
        {
            using (var db = ApplicationDbContext.GetInstance())
            {
                // Exact match on Name; null when no connection has that name.
                return db.DataSourceConnection.FirstOrDefault(x => x.Name == connectionName);
            }
        }

        /// <summary>
        /// Pobiera szczegóły raportu wraz z danymi.
        /// UWAGA: ta operacja może zająć dużo czasu!
        /// </summary>
        /// <param name="id">Id raportu do pobrania.</param>
        /// <returns>Obiekt "Raport" z pobranymi danymi.</returns>
        public static Model.Report GetReportWithData(int id)
        {
            using (var db = ApplicationDbContext.GetInstance())
            {
                // Loads the report with its data blob, its data sources (each with its DataSource
                // entity), users and teams in one query; null for an unknown id.
                return db.Report
                    .Include(x => x.ReportData)
                    .Include(x => x.ReportDataSource).ThenInclude(d => d.DataSource)
                    .Include(x => x.Users)
                    .Include(x => x.Teams)
                    .FirstOrDefault(x => x.Id == id);
            }
        }



        #region Dodawanie raportu

        public static string AddReport(Model.Report report)
        {
            using (var db = ApplicationDbContext.GetInstance())
            {

                // The report is saved in its own context, and its Id is read only after
                // SaveChanges, when a generated key has been written back to the entity.
                db.Report.Add(report);
                db.SaveChanges();
                return report.Id.ToString();
            }
        }
        #endregion

        public static List<User> GetUsers()
        {
            using (var db = ApplicationDbContext.GetInstance())
            {
                return db.UserQuery.ToList();
            }
        }

        /// <summary>
        /// Pobiera analizę wraz ze źródłem danych.
        /// </summary>
        /// <param name="id">Id analizy.</param>
        /// <returns>Analiza.</returns>
        public static Analysis GetAnalysisWithData(int id)
        {
            using (var db = ApplicationDbContext.GetInstance())
            {
                // Includes the data source and the AnalysisData blob along with users and teams;
                // null when the id is unknown.
                var analysis = db.Analysis
                .Include(x => x.DataSource)
                .Include(x => x.AnalysisData)
                .Include(x => x.Users)
                .Include(x => x.Teams)
                .FirstOrDefault(x => x.Id == id);

                return analysis;
            }
        }

        internal static SpreadsheetFile GetSpreadsheetFile(int id)
        {
            using (var db = ApplicationDbContext.GetInstance())
            {
                // Looks the file up through its owning spreadsheet, so id is the spreadsheet's id,
                // not the file's.
                return db.SpreadsheetFile.FirstOrDefault(x => x.Spreadsheet.Id == id);
            }
        }

        public static string GetDataSourceName(int dataSourceId)
        {
            using (var db = ApplicationDbContext.GetInstance())
            {
                // The null-conditional operator turns an unknown id into a null name instead of an
                // exception.
                return db.ApplicationDataSources.FirstOrDefault(x => x.Id == dataSourceId)?.Name;
            }
        }

        internal static ApplicationConfiguration GetPrintingSettings()
        {
            using (var db = ApplicationDbContext.GetInstance())
            {
                // Reads the single configuration row stored under the PrintingSettings key; null
                // when that row is absent.
                return db.ApplicationConfiguration.FirstOrDefault(x => x.Key == ApplicationConfiguration.PrintingSettings);
            }
        }

        public static void RefreshCurrentUser()
        {
            using (var db = ApplicationDbContext.GetInstance())
            {
                // Refreshes the cached display name and avatar of the current user from the
                // database. Each cached value changes only when its row is found, so a missing
                // user or avatar leaves the old value in PermissionService.
                var user = db.Users.FirstOrDefault(x => x.Id == PermissionService.CurentUserId);

                if (user != null)
                    PermissionService.CurentUserName = user.DisplayName;

                var avatar = db.Avatars.FirstOrDefault(x => x.AppUserId == PermissionService.CurentUserId);

                if (avatar != null)
                    PermissionService.UserImage = avatar.File;
            }
        }

        /// <summary>
        /// Pobiera szczegóły danych.
        /// </summary>
        /// <param name="name">Nazwa.</param>
        /// <returns>Obiekt "Źródło danych".</returns>
        public static DataSource GetDataSourceWithName(string name)
        {
            using (var db = ApplicationDbContext.GetInstance())
            {
                // Both sides have spaces replaced by underscores before comparing, so a stored
                // "Sales Data" matches a requested "Sales_Data" and the other way round.
                return db.ApplicationDataSources.FirstOrDefault(x => x.Name.Replace(" ", "_") == name.Replace(" ", "_"));
            }
        }




        /// <summary> Pobiera analizę bez danych </summary>
        public static Analysis GetAnalysisWithoutData(int id)
        {
            using (var db = ApplicationDbContext.GetInstance())
            {
                // The permission-filtered query is applied before the id filter, so an analysis
                // the user may not see returns null, the same as a missing one.
                return GetQueryAnalysisWithoutData(db).FirstOrDefault(x => x.Id == id);
            }
        }

        /// <summary> Pobiera listę analiz bez danych. </summary>
        public static List<Analysis> GetAnalysisWithoutData()
        {
            using (var db = ApplicationDbContext.GetInstance())
            {
                return GetQueryAnalysisWithoutData(db).ToList();
            }
        }

        /// <summary> Pobiera listę analiz bez danych. </summary>
        public static List<Analysis> GetAnalysisWithoutData(DataSource dataSource)
        {
            using (var db = ApplicationDbContext.GetInstance())
            {
                // Matches on dataSource.Id only, so any DataSource instance with the right Id
                // works, tracked or not.
                return GetQueryAnalysisWithoutData(db).Where(x => x.DataSourceId == dataSource.Id).ToList();
            }
        }

        /// <summary>
        /// Builds, but does not run, the permission-filtered analysis query. Because the query is
        /// deferred, this try block only catches errors raised while building it. Errors from the
        /// database surface later in the calling method, which runs the query.
        /// </summary>
        static IQueryable<Analysis> GetQueryAnalysisWithoutData(ApplicationDbContext dbv)
        {
            try
            {
                Log.Trace($"Pobieranie listy analiz.");

                var result = dbv.Analysis;

                // Admins get the whole set with no filter.
                if (PermissionService.IsAdmin())
                    return result;

                // Users holding the analysis view or edit symbol get only what WhereCanEdit lets
                // through.
                if (PermissionService.HavePermission(SymbolType.AN_PODGLAD, SymbolType.AN_EDYCJA))
                    return result.WhereCanEdit();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            // Users without those permissions, or a failure above, get an empty in-memory
            // queryable. Callers can then chain Where, ToList or FirstOrDefault and get nothing or
            // null instead of an error.
            return new List<Analysis>().AsQueryable<Analysis>();
        }

        /// <summary> Pobiera listę raportów bez danych </summary>
        public static List<Model.Report> GetReportWithoutData(int id = 0, Model.DataSource dataSource = null)
        {
            try
            {
                Log.Trace($"Pobieranie listy raportów.");

                using (var db = ApplicationDbContext.GetInstance())
                {
                    // The data source filter takes precedence over the id filter. For example, id
                    // 5 together with a data source returns every visible report using that data
                    // source, and id 5 is ignored. Id 0 with no data source means no filter.
                    var query = db.Report.AsQueryable();

                    if (dataSource != null)
                        query = query.Where(x => x.ReportDataSource.Any(y => y.DataSourceId == dataSource.Id));
                    else if (id != 0)
                        query = query.Where(x => x.Id == id);

                    if (PermissionService.IsAdmin())
                    {
                        // Unlike the analysis query, this one runs inside the try block, so
                        // database errors are logged and turn into an empty list.
                        return query.ToList();
                    }

                    if (PermissionService.HavePermission(SymbolType.RA_PODGLAD, SymbolType.RA_EDYCJA))
                    {
                        return query.WhereCanEdit().ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            return new List<Model.Report>();
        }

        /// <summary> Sprawdza czy raport o podanym Id istnieje. </summary>
        public static bool IsValidReportId(string url)
        {
            // The argument is treated as a plain number, so any non-numeric text such as "12a"
            // returns false without opening a database context.
            if (!int.TryParse(url, out var reportId))
                return false;

            using (var db = ApplicationDbContext.GetInstance())
            {
                return db.Report.Any(x => x.Id == reportId);
            }
        }


        /// <summary> Usuwa analizę o podanym id. </summary>
        public static void DeleteAnalysis(int id)
        {
            Log.Trace($"Usuwanie analizy ID = {id}.");

            using (var db = ApplicationDbContext.GetInstance())
            {
                // The analysis and its notification attachments are removed in one SaveChanges, so
                // both deletions are committed together. Attachments point to documents through
                // DocumentId paired with Type, so they are found and removed here explicitly.
                var analysis = db.Analysis.FirstOrDefault(x => x.Id == id);
                if (analysis != null)
                {
                    db.Analysis.Remove(analysis);

                    var attachment = db.NotificationAttachments.Where(x => x.Type == AttachmentType.Analysis && x.DocumentId == id).ToList();
                    // The count check only skips RemoveRange when no attachment references this
                    // analysis.
                    if(attachment.Count > 0)
                        db.NotificationAttachments.RemoveRange(attachment);


                    db.SaveChanges();
                    // The menu is refreshed only when something was actually deleted.
                    RaiseRefreshMenu();
                }
            }
        }

        public static void ChangeNameDataSource(int id, string nameToSave)
        {
            Log.Trace($"Zmiana nazwy źródła.");

            using (var db = ApplicationDbContext.GetInstance())
            {
                // The entity found here is a data source, looked up by its id.
                var analysis = db.ApplicationDataSources.FirstOrDefault(x => x.Id == id);
                if (analysis != null)
                {
                    analysis.Name = nameToSave;
                    // The name is set both on the entity and on its deserialized DataSourceObj,
                    // because the object's XML is what gets written back to Data below.
                    analysis.DataSourceObj.Name = nameToSave;
                    using (MemoryStream st = new MemoryStream())
                    {
                        // Serializes DataSourceObj to XML and stores the bytes in Data, so the
                        // persisted blob carries the new name as well as the Name column.
                        XElement xml = analysis.DataSourceObj.SaveToXml();

                        xml.Save(st);

                        analysis.Data = st.ToArray();
                    }
                    

                    // No menu refresh or name-change event is raised for data sources.
                    db.SaveChanges();
                }
            }
        }

        public static void CopyDataSource(int id, string nameToSave)
        {
            Log.Trace($"Kopiowanie źródła.");

            using (var db = ApplicationDbContext.GetInstance())
            {
                var dataSource = db.ApplicationDataSources.FirstOrDefault(x => x.Id == id);

                if (dataSource != null)
                {
                    // The copy gets the new name and the current user and time as author and
                    // modifier, and it shares the source's Type and Data byte array. No uniqueness
                    // check is made here; CanSaveApplicationDataSource does that check separately.
                    var copyDataSource = new DataSource()
                    {
                        Name = nameToSave,
                        Edit = true,
                        AuthorId = PermissionService.CurentUserId,
                        CreateDate = DateTime.Now,
                        ModificationDate = DateTime.Now,
                        ModificationAuthorId = PermissionService.CurentUserId,
                        Data = dataSource.Data,
                        Type = dataSource.Type
                    };
                    db.ApplicationDataSources.Add(copyDataSource);
                    db.SaveChanges();
                }
            }
        }

        public static void ChangeNameAnalysis(int id, string nameToSave)
        {
            Log.Trace($"Zmiana nazwy analizy.");

            using (var db = ApplicationDbContext.GetInstance())
            {
                // The name is saved before the events fire, so RefreshMenu and ChangeAnalysisName
                // handlers that re-read the database see the new name.
                var analysis = db.Analysis.FirstOrDefault(x => x.Id == id);
                if (analysis != null)
                {
                    analysis.Name = nameToSave;

                    db.SaveChanges();
                    RaiseRefreshMenu();
                    RaiseChangeAnalysisName(id, nameToSave);
                }
            }
        }



        /// <summary> Usuwa raport o podanym id. </summary>
        public static void DeleteReport(int id)
        {
            Log.Trace($"Usuwanie raportu ID = {id}");

            using (var db = ApplicationDbContext.GetInstance())
            {
                // Same pattern as DeleteAnalysis, but it removes attachments whose Type is Report.
                var report = db.Report.FirstOrDefault(x => x.Id == id);
                if (report != null)
                {
                    db.Report.Remove(report);

                    var attachment = db.NotificationAttachments.Where(x => x.Type == AttachmentType.Report && x.DocumentId == id).ToList();
                    if (attachment.Count > 0)
                        db.NotificationAttachments.RemoveRange(attachment);

                    db.SaveChanges();
                    RaiseRefreshMenu();
                }
            }
        }

        /// <summary>
        /// Loads all non-archived data sources into memory and keeps those whose Name is a prefix
        /// of any requested name, keyed by Name. For example, a requested "Sales_2020" matches both
        /// "Sales" and "Sales_2020". ToDictionary throws on duplicate names, which
        /// CanSaveApplicationDataSource prevents among non-archived sources. Both branches below
        /// run the same query.
        /// </summary>
        internal static Dictionary<string, DataSource> GetDependencyDataSources(List<string> dependencyDataSourcesNames)
        {
            using (var db = ApplicationDbContext.GetInstance())
            {
                if (db is SQLiteApplicationDbContext)
                {
                    return db.ApplicationDataSources
                                            .Where(x => !x.IsArchive)
                                            .ToList()
                                            .Where(x => dependencyDataSourcesNames.Any(d => d.StartsWith(x.Name)))
                                            .ToDictionary(x => x.Name, y => y);
                }

                return db.ApplicationDataSources
                             .Where(x => !x.IsArchive)
                             .ToList()
                             .Where(x => dependencyDataSourcesNames.Any(d => d.StartsWith(x.Name)))
                             .ToDictionary(x => x.Name, y => y); //Ze wzgledu na bug w EF 3.1
            }
        }

        public static void ChangeNameReport(int id, string nameToSave)
        {
            Log.Trace($"Zmiana nazwy raportu.");

            using (var db = ApplicationDbContext.GetInstance())
            {
                // Rename, save, then RefreshMenu and ChangeReportName, in that order.
                var report = db.Report.FirstOrDefault(x => x.Id == id);
                if (report != null)
                {
                    report.Name = nameToSave;

                    db.SaveChanges();
                    RaiseRefreshMenu();
                    RaiseChangeReportName(id, nameToSave);
                }
            }
        }

        /// <summary>
        /// Usuwa arkusz o podanym id.
        /// </summary>
        public static void DeleteSpreadsheet(int id)
        {
            Log.Trace($"Usuwanie arkusza ID = {id}.");

            using (var db = ApplicationDbContext.GetInstance())
            {
                // Same pattern as DeleteAnalysis, but it removes attachments whose Type is Sheet.
                var spreadsheet = db.Spreadsheet.FirstOrDefault(x => x.Id == id);

                if (spreadsheet != null)
                {
                    db.Spreadsheet.Remove(spreadsheet);

                    var attachment = db.NotificationAttachments.Where(x => x.Type == AttachmentType.Sheet && x.DocumentId == id).ToList();
                    if (attachment.Count > 0)
                        db.NotificationAttachments.RemoveRange(attachment);

                    db.SaveChanges();
                    RaiseRefreshMenu();
                }
            }
        }

        public static void ChangeNameSpreadsheet(int id, string nameToSave)
        {
            Log.Trace($"Zmiana nazwy arkusza.");

            using (var db = ApplicationDbContext.GetInstance())
            {
                // Rename, save, then RefreshMenu and ChangeSpreadsheetName, in that order.
                var spreadsheet = db.Spreadsheet.FirstOrDefault(x => x.Id == id);
                if (spreadsheet != null)
                {
                    spreadsheet.Name = nameToSave;

                    db.SaveChanges();
                    RaiseRefreshMenu();
                    RaiseChangeSpreadsheetName(id, nameToSave);
                }
            }
        }


        public static void SaveAnalysis(Analysis analysis, string name, byte[] data)
        {
            using (var db = ApplicationDbContext.GetInstance())
            {
                // An Id of 0 marks a new analysis; any other value must match an existing row.
                if (analysis.Id == 0)
                {
                    // The data blob is wrapped in a new AnalysisData so that both rows are
                    // inserted together.
                    analysis.AnalysisData = new AnalysisData { Data = data };
                    analysis.Name = name;
                    // Replacing DataSource with the instance tracked by this context keeps Add
                    // from treating a detached DataSource object as a new row to insert.
                    analysis.DataSource = db.ApplicationDataSources.FirstOrDefault(x => x.Id == analysis.DataSourceId);
                    db.Analysis.Add(analysis);
                }
                else
                {
                    // AnalysisData is included because its Data is overwritten below; without the
                    // include it would not be loaded.
                    var analysisToEdit = db.Analysis.Include(x => x.AnalysisData).FirstOrDefault(x => x.Id == analysis.Id);
                    if (analysisToEdit == null)
                        throw new SmException("Nie można zapisać zmian analizy ponieważ ona nie istnieje.");

                    // The name is written to both the tracked entity and the caller's object, so
                    // the caller sees the saved name. Only the name, data and modification stamp
                    // are copied from the passed analysis.
                    analysisToEdit.Name = analysis.Name = name;
                    analysisToEdit.AnalysisData.Data = data;
                    analysisToEdit.ModificationDate = DateTime.Now;
                    analysisToEdit.ModificationAuthorId = PermissionService.CurentUserId;
                }

                db.SaveChanges();
            }
        }

        public static void SetAnalysisDescription(long id, string description)
        {
            Log.Trace($"Ustawienie opisu analizy.");

            using (var db = ApplicationDbContext.GetInstance())
            {
                // Unknown ids are ignored silently.
                var analysis = db.Analysis.FirstOrDefault(x => x.Id == id);
                if (analysis != null)
                {
                    analysis.Description = description;

                    db.SaveChanges();
                }
            }

        }

        public static void ChangeSpreadsheetEditable(int id, bool edit)
        {
            Log.Trace($"Zmiana dostępności arkusza.");

            using (var db = ApplicationDbContext.GetInstance())
            {
                // Sets the spreadsheet's Edit flag; unknown ids are ignored.
                var spreadsheet = db.Spreadsheet.FirstOrDefault(x => x.Id == id);

                if (spreadsheet != null)
                {
                    spreadsheet.Edit = edit;

                    db.SaveChanges();
                }
            }
        }

        public static List<MenuElement> GetCurentUserUserMenuElements(DocumentType documentType)
        {
            using (var db = ApplicationDbContext.GetInstance())
            {
                // Restricts the user's menu entries to the current user and the requested document
                // type. Each case below joins them to the matching table to get the document's
                // current name.
                var query = db.UserMenu.Where(x => x.Type == documentType && x.UserId == PermissionService.CurentUserId);

                switch (documentType)
                {
                    case DocumentType.Analysis:
                        // The inner join drops pinned entries whose document no longer exists.
                        // Results are sorted by name.
                        return query.Join(db.Analysis, e => e.ElementId, r => r.Id, (e, r) => new MenuElement { ElementId = e.ElementId, Name = r.Name })
                            .OrderBy(x => x.Name).ToList();

                    case DocumentType.Report:
                        return query.Join(db.Report, e => e.ElementId, r => r.Id, (e, r) => new MenuElement { ElementId = e.ElementId, Name = r.Name })
                            .OrderBy(x => x.Name).ToList();

                    case DocumentType.Sheet:
                        return query.Join(db.Spreadsheet, e => e.ElementId, r => r.Id, (e, r) => new MenuElement { ElementId = e.ElementId, Name = r.Name })
                            .OrderBy(x => x.Name).ToList();

                    case DocumentType.Notification:
                        return query.Join(db.Notifications, e => e.ElementId, r => r.Id, (e, r) => new MenuElement { ElementId = e.ElementId, Name = r.Name })
                            .OrderBy(x => x.Name).ToList();
                    default:
                        // Any other DocumentType value throws here.
                        throw new NotImplementedException();
                }
            }
        }

        public static Spreadsheet GetSpreadsheetWithoutData(int id)
        {
            // Id 0 is rejected here because the list method treats 0 as "no filter", which would
            // return the first visible spreadsheet.
            if (id == 0)
                return null;
            return GetSpreadsheetsWithoutData(id).FirstOrDefault();
        }

        /// <summary>
        /// Pobiera listę dostępnych arkuszy bez szczegółowych danych.
        /// </summary>
        public static List<Spreadsheet> GetSpreadsheetsWithoutData(int id = 0, DataSource dataSource = null)
        {
            try
            {
                Log.Trace($"Pobieranie listy arkuszy.");

                using (var db = ApplicationDbContext.GetInstance())
                {
                    // Same filtering rules as GetReportWithoutData: a data source filter wins over
                    // id, and id 0 means all. Visibility uses the spreadsheet view and edit
                    // symbols.
                    var query = db.Spreadsheet.AsQueryable();

                    if (dataSource != null)
                        query = query.Where(x => x.DataSources.Any(y => y.DataSourceId == dataSource.Id));
                    else if (id != 0)
                        query = query.Where(x => x.Id == id);

                    if (PermissionService.IsAdmin())
                    {
                        return query.ToList();
                    }

                    if (PermissionService.HavePermission(SymbolType.AR_PODGLAD, SymbolType.AR_EDYCJA))
                    {
                        return query.WhereCanEdit().ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            return new List<Spreadsheet>();
        }

        public static void Reload<EType>(EType entity)
            where EType : class
        {
            using (var db = ApplicationDbContext.GetInstance())
            {
                // Attaches the detached entity to a fresh context and reloads its values from the
                // database, overwriting the caller's unsaved property values. The entity is
                // detached again once the context is disposed.
                db.Set<EType>().Attach(entity);
                db.Entry(entity).Reload();
            }
        }

        public static void RaiseRefreshMenu()
        {
            Log.Trace($"Odświeżanie menu.");

            // The null-conditional invoke does nothing when there are no subscribers.
            RefreshMenu?.Invoke();
        }

        internal static void RaiseChangeReportName(int id, string name)
        {
            ChangeReportName?.Invoke(id, name);
        }

        internal static void RaiseChangeAnalysisName(int id, string name)
        {
            ChangeAnalysisName?.Invoke(id, name);
        }

        internal static void RaiseChangeSpreadsheetName(int id, string name)
        {
            ChangeSpreadsheetName?.Invoke(id, name);
        }


        internal static bool IsPinned(int id, DocumentType documentType)
        {
            Log.Trace($"Sprawdzanie czy dokument jest przypięty do menu.");

            using (var db = ApplicationDbContext.GetInstance())
            {
                // True only when the current user has a menu entry for this id with the same
                // document type. The same id under another type does not count.
                return db.UserMenu.Any(x => x.ElementId == id
                                            && x.Type == documentType
                                            && x.UserId == PermissionService.CurentUserId);
            }
        }

        public static string CanSaveSheet(string name, int id)
        {
            Log.Trace($"Sprawdzanie czy można zapisać arkusz ID = {id} z nazwą {name}");

            using (var db = ApplicationDbContext.GetInstance())
            {
                // An empty return string means the name can be used, and any other string is the
                // message to show. The row being saved is excluded by id, so sheet 7 saved again
                // as "Q1" finds no conflict, while a new sheet (id 0) is checked against every
                // sheet.
                if (db.Spreadsheet.Any(x => x.Name == name && x.Id != id))
                {
                    return "Nazwa jest zajęta.";
                }
            }

            return "";
        }

        public static string CanSaveReport(string name, int id)
        {
            Log.Trace($"Sprawdzanie czy można zapisać raport ID = {id} z nazwą {name}");
            using (var db = ApplicationDbContext.GetInstance())
            {
                if (db.Report.Any(x => x.Name == name && x.Id != id))
                {
                    return "Nazwa jest zajęta.";
                }
            }

            return "";
        }

        /// <summary> Sprawdza czy można zapisać źródło danych z podaną nazwą. Jeśli tak zwraca ciąg pusty ("") w przeciwnym razie informuje o błędzie. </summary>
        internal static string CanSaveApplicationDataSource(string name, int id)
        {
            // The pattern only requires the first character to be something other than a digit.
            // For example, "2020Sales" is rejected and "Sales2020" passes. Regex.IsMatch throws on
            // a null name.
            if (!Regex.IsMatch(name, @"^[^0-9]"))
                return "Nazwa źrodła nie może zaczynać się od cyfry.";

            Log.Trace($"Sprawdzanie czy można zapisać źródło ID = {id} z nazwą {name}");

            using (var db = ApplicationDbContext.GetInstance())
            {
                // Archived data sources are left out, so a new source may reuse an archived
                // source's name. Unique non-archived names are what GetDependencyDataSources
                // relies on when it keys its dictionary by name.
                if (db.ApplicationDataSources.Where(x => !x.IsArchive).Any(x => x.Name == name && x.Id != id))
                {
                    return "Nazwa jest zajęta.";
                }
            }

            return "";
        }

        public static string CanSaveAnalysisWithName(string name, int id)
        {
            Log.Trace($"Sprawdzanie czy można zapisać analizę ID = {id} z nazwą {name}");

            using (var db = ApplicationDbContext.GetInstance())
            {
                // Same rule as CanSaveSheet, applied to analysis names.
                if (db.Analysis.Any(x => x.Name == name && x.Id != id))
                {
                    return "Nazwa jest zajęta.";
                }
            }

            return "";
        }

        public static List<Dashboard> GetDashboards()
        {
            return PermissionService.GetDashboards();
        }

        public static Notification GetCompleteNotification(int id)
        {
            using (var db = ApplicationDbContext.GetInstance())
            {
                // Loads one notification with its attachments, dispatch history, teams and users;
                // null for an unknown id.
                var notification = db.Notifications
                                    .Include(n => n.Attachments)
                                    .Include(n => n.DispatchHistory)
                                    .Include(n => n.NotificationTeams)
                                    .Include(n => n.NotificationUsers)
                                    .FirstOrDefault(x => x.Id == id);

                if (notification == null)
                    return null;

                // Builds one id, name and type list from all analyses, reports and spreadsheets.
                // The three projections have identical shapes, so they share one anonymous type
                // and AddRange works.
                var possibleAttachments = db.Analysis.Select(a 
                    => new { DocumentId = a.Id, a.Name, Type = AttachmentType.Analysis }).ToList();
                possibleAttachments.AddRange(db.Report.Select(r 
                    => new { DocumentId = r.Id, r.Name, Type = AttachmentType.Report }).ToList());
                possibleAttachments.AddRange(db.Spreadsheet.Select(s 
                    => new { DocumentId = s.Id, s.Name, Type = AttachmentType.Sheet }).ToList());

                // Each attachment is matched on DocumentId and Type together, because analysis 3
                // and report 3 can both exist. An attachment whose document is gone gets a null
                // Name.
                notification.Attachments.ForEach(na 
                    => na.Name = possibleAttachments.FirstOrDefault(pa
                        => pa.DocumentId == na.DocumentId && pa.Type == na.Type)?.Name);


                // A string of exactly seven characters is decoded to booleans where only '1' is
                // true. For example, "1000001" sets only positions 0 and 6. A null string or any
                // other length leaves DaysOfWeek as it is.
                if (notification.DaysOfWeekAsString?.Length == 7)
                    notification.DaysOfWeek = notification.DaysOfWeekAsString.Select(x => x == '1').ToArray(); 

                return notification;
            }
        }
        /// <summary>
        /// An extension method, so the caller supplies the context and owns its lifetime.
        /// </summary>
        public static List<Notification> CompleteNotifications(this ApplicationDbContext db)
        {
            List<Notification> notifications = new List<Notification>();
            // Admins get every notification. Any other user gets the WhereCanEdit result, with
            // NotificationUsers and NotificationTeams also included; no permission symbol is
            // checked for notifications.
            if (PermissionService.IsAdmin())
                notifications = db.Notifications
                .Include(n => n.Attachments)
                .Include(n => n.Users)
                .Include(n => n.DispatchHistory).ToList();
            else
                notifications = db.Notifications
                    .Include(n => n.Attachments)
                    .Include(n => n.Users)
                    .Include(n => n.DispatchHistory)
                    .Include(n => n.NotificationUsers)
                    .Include(n => n.NotificationTeams)
                    .WhereCanEdit().ToList();

            foreach (var notification in notifications)
            {
                if (notification.DaysOfWeekAsString?.Length == 7)
                    notification.DaysOfWeek = notification.DaysOfWeekAsString.Select(x => x == '1').ToArray();
            }


            // Attachment names are loaded once for all notifications, not once per notification.
            var possibleAttachments = db.Analysis.Select(a
                => new { DokumentId = a.Id, a.Name, Type = AttachmentType.Analysis }).ToList();
            possibleAttachments.AddRange(db.Report.Select(r
                => new { DokumentId = r.Id, r.Name, Type = AttachmentType.Report }).ToList());
            possibleAttachments.AddRange(db.Spreadsheet.Select(s
                => new { DokumentId = s.Id, s.Name, Type = AttachmentType.Sheet }).ToList());

            foreach (var notification in notifications)
            {
                notification.Attachments.ForEach(na
                    => na.Name = possibleAttachments.FirstOrDefault(pa
                        => pa.DokumentId == na.DocumentId && pa.Type == na.Type)?.Name);
            }

            return notifications;
        }

        public static List<Notification> CompleteNotifications()
        {
            // Wraps the extension method with a context that is created and disposed here.
            using (var db = ApplicationDbContext.GetInstance())
            {
                return db.CompleteNotifications();
            }
        }

        public static Notification CompleteNotificationToEdit(int id)
        {
            using (var db = ApplicationDbContext.GetInstance())
            {
                // Includes Users rather than NotificationUsers and NotificationTeams, and it does
                // not decode DaysOfWeek, unlike GetCompleteNotification.
                var notification = db.Notifications
                                    .Include(n => n.Attachments)
                                    .Include(n => n.Users)
                                    .Include(n => n.DispatchHistory)
                                    .FirstOrDefault(x => x.Id == id);

                if (notification == null)
                    return null;

                var possibleAttachments = db.Analysis.Select(a
                    => new { DocumentId = a.Id, a.Name, Type = AttachmentType.Analysis }).ToList();
                possibleAttachments.AddRange(db.Report.Select(r
                    => new { DocumentId = r.Id, r.Name, Type = AttachmentType.Report }).ToList());
                possibleAttachments.AddRange(db.Spreadsheet.Select(s
                    => new { DocumentId = s.Id, s.Name, Type = AttachmentType.Sheet }).ToList());

                notification.Attachments.ForEach(na
                    => na.Name = possibleAttachments.FirstOrDefault(pa
                        => pa.DocumentId == na.DocumentId && pa.Type == na.Type)?.Name);

                return notification;
            }
        }

        internal static List<DataSource> GetDataSources()
        {
            using (var db = ApplicationDbContext.GetInstance())
            {
                // Archived data sources are never returned by this method.
                var query = db.ApplicationDataSources.Where(x => !x.IsArchive);

                if (PermissionService.IsAdmin())
                {
                    return query.ToList();
                }

                // Holding the edit symbol for reports, analyses or spreadsheets gives access to
                // WhereCanEdit-filtered sources. There is no try block here, so database errors
                // reach the caller.
                if (PermissionService.HavePermission(SymbolType.RA_EDYCJA,
                    SymbolType.AN_EDYCJA, SymbolType.AR_EDYCJA))
                {
                    return query.WhereCanEdit().ToList();
                }

                return new List<DataSource>();
            }            
        }

        /// <summary> Pobiera źródło wg. Id. </summary>
        public static DataSource GetDataSource(int id)
        {
            using (var db = ApplicationDbContext.GetInstance())
            {
                // Looks up by id alone, so archived data sources are returned too; null when the
                // id is unknown.
                return db.ApplicationDataSources.FirstOrDefault(x => x.Id == id);
            }
        }        
    }
}
