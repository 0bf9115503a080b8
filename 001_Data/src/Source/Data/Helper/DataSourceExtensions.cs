/*
 * Filters and checks edit rights against the current users and teams in DataPermissionService,
 * then stores DevExpress data components as XML records through ApplicationDbContext, keeping an
 * archive row whenever an existing record is overwritten. Excel file paths are swapped between the
 * local spreadsheet folder and a placeholder token; on load, a local spreadsheet copy is
 * downloaded again when it is missing or older than the stored spreadsheet. Wizard models can be
 * filled from stored sources. GetDataTable sends each component type to a GetDataTableCore
 * overload, which fills it, resolving federation members and spreadsheet files first, and then to
 * a ToDataTable overload that copies the rows and disposes the component.
 */
using DevExpress.DataAccess;
using DevExpress.DataAccess.DataFederation;
using DevExpress.DataAccess.Excel;
using DevExpress.DataAccess.Json;
using DevExpress.DataAccess.Native.Excel;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.Wizard;
using DevExpress.DataAccess.Wizard.Model;
using DevExpress.Xpf.PivotGrid.Internal;
using DevExpress.Xpf.PivotGrid.OLAP.Native;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Service;
using Weldemex.BI.Framework;
using Weldemex.BI.UserControls.View;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using IParameter = DevExpress.Data.IParameter;
using QueryParameter = DevExpress.DataAccess.Sql.QueryParameter;

namespace Weldemex.BI.Data.Helper
{
    public static class DataSourceExtensions
    {
        /// <summary>
        /// Token that stands in for LocalInfo.SpreadsheetDataSource at the start of saved Excel
        /// file names; ResolveSpreadsheetEnviroment swaps the folder back in before the file is
        /// read.
        /// </summary>
        private const string SpreadsheetEnviroment = "%Spreadsheet%";

        /// <summary>
        /// Query-side edit filter: the row passes if its author is a current user, or if its Edit
        /// flag is set and any linked user or team is current. Unlike CanEdit, the linked entries
        /// are matched without looking at their own Edit flag.
        /// </summary>
        public static IQueryable<Analysis> WhereCanEdit(this IQueryable<Analysis> ts)
        {
            return ts.Where(entity => DataPermissionService.Users.Contains(entity.AuthorId) || (entity.Edit && (entity.Users.Any(x => DataPermissionService.Users.Contains(x.UserId)) || entity.Teams.Any(x => DataPermissionService.Teams.Contains(x.TeamId)))));
        }
        public static IQueryable<Report> WhereCanEdit(this IQueryable<Report> ts)
        {
            return ts.Where(entity => DataPermissionService.Users.Contains(entity.AuthorId) || (entity.Edit && (entity.Users.Any(x => DataPermissionService.Users.Contains(x.UserId)) || entity.Teams.Any(x => DataPermissionService.Teams.Contains(x.TeamId)))));
        }
        public static IQueryable<Spreadsheet> WhereCanEdit(this IQueryable<Spreadsheet> ts)
        {
            return ts.Where(entity => DataPermissionService.Users.Contains(entity.AuthorId) || (entity.Edit && (entity.Users.Any(x => DataPermissionService.Users.Contains(x.UserId)) || entity.Teams.Any(x => DataPermissionService.Teams.Contains(x.TeamId)))));
        }
        /// <summary>
        /// Same rule as the other overloads, but the links are held in NotificationUsers and
        /// NotificationTeams.
        /// </summary>
        public static IQueryable<Notification> WhereCanEdit(this IQueryable<Notification> ts)
        {
            return ts.Where(entity => DataPermissionService.Users.Contains(entity.AuthorId) || (entity.Edit && (entity.NotificationUsers.Any(x => DataPermissionService.Users.Contains(x.UserId)) || entity.NotificationTeams.Any(x => DataPermissionService.Teams.Contains(x.TeamId)))));
        }
        public static IQueryable<DataSource> WhereCanEdit(this IQueryable<DataSource> ts)
        {
            return ts.Where(entity => DataPermissionService.Users.Contains(entity.AuthorId) || (entity.Edit && (entity.Users.Any(x => DataPermissionService.Users.Contains(x.UserId)) || entity.Teams.Any(x => DataPermissionService.Teams.Contains(x.TeamId)))));
        }
        /// <summary>
        /// Creates the spreadsheet folder, not the directory of fileName, so fileName is expected
        /// to lie inside LocalInfo.SpreadsheetDataSource; an existing file is overwritten.
        /// </summary>
        internal static void SaveSpreadsheetToAppData(string fileName, byte[] data)
        {
            if (!Directory.Exists(LocalInfo.SpreadsheetDataSource))
                Directory.CreateDirectory(LocalInfo.SpreadsheetDataSource);
            File.WriteAllBytes(fileName, data);
        }

        /// <summary>
        /// In-memory edit check. Only linked users or teams whose own Edit is true count. A null
        /// Users or Teams collection gives null through ?., and == true turns that into false.
        /// Example: the author is not current, Edit is true, Users is null, and Teams holds one
        /// entry with Edit true and TeamId 5; if DataPermissionService.Teams contains 5, the result
        /// is true.
        /// </summary>
        public static bool CanEdit(this Analysis entity)
        {
            return DataPermissionService.Users.Contains(entity.AuthorId) || (entity.Edit && (entity.Users?.Where(x => x.Edit).Select(x => x.UserId).AnyUser() == true || entity.Teams?.Where(x => x.Edit).Select(x => x.TeamId).AnyTeam() == true));
        }
        public static bool CanEdit(this Report entity)
        {
            return DataPermissionService.Users.Contains(entity.AuthorId) || (entity.Edit && (entity.Users?.Where(x => x.Edit).Select(x => x.UserId).AnyUser() == true || entity.Teams?.Where(x => x.Edit).Select(x => x.TeamId).AnyTeam() == true));
        }
        public static bool CanEdit(this Spreadsheet entity)
        {
            return DataPermissionService.Users.Contains(entity.AuthorId) || (entity.Edit && (entity.Users?.Where(x => x.Edit).Select(x => x.UserId).AnyUser() == true || entity.Teams?.Where(x => x.Edit).Select(x => x.TeamId).AnyTeam() == true));
        }
        public static bool CanEdit(this Notification entity)
        {
            return DataPermissionService.Users.Contains(entity.AuthorId) || (entity.Edit && (entity.NotificationUsers?.Where(x => x.Edit).Select(x => x.UserId).AnyUser() == true || entity.NotificationTeams?.Where(x => x.Edit).Select(x => x.TeamId).AnyTeam() == true));
        }

        /// <summary>
        /// True when at least one id in the sequence is among the current users; an empty sequence
        /// gives false.
        /// </summary>
        public static bool AnyUser(this IEnumerable<string> query) => query.Any(x => DataPermissionService.Users.Contains(x));
        public static bool AnyTeam(this IEnumerable<int> query) => query.Any(x => DataPermissionService.Teams.Contains(x));
        /// <summary>
        /// Builds a data component from the wizard model and serializes it to XML. It inserts a new
        /// record, or overwrites the Data of an existing one after archiving it. Returns null when
        /// the user cancels the name dialog.
        /// </summary>
        public static DataSource SaveDataSource(this IDataSourceModel dataSourceModel)
        {
            // An existing record is known only when the model is an SmReportModel that already
            // carries a DataSource; otherwise the record is treated as new.
            var dataSource = (dataSourceModel as SmReportModel)?.DataSource;

            var wizardCreator = new DataComponentCreator();
            var comp = wizardCreator.CreateDataComponent(dataSourceModel) as DataComponentBase;

            // A SQL source that holds only a connection name gets the parameters of the stored
            // named connection, parsed from its UTF-8 XML. If no stored connection is found, the
            // component is left as it is.
            var sql = comp as SqlDataSource;
            if (sql != null)
                if (!sql.Connection.HasConnectionString)
                {
                    var connection = DataService.GetDataSourceConnection(sql.ConnectionName);
                    if (connection != null)
                    {
                        var sqlDataConnection = new SqlDataConnection { Name = connection.Name, StoreConnectionNameOnly = true };
                        SmSqlDataConnectionHelper.LoadFromXml(sqlDataConnection, XElement.Parse(Encoding.UTF8.GetString(connection.ConnectionData)));
                        sql.ConnectionParameters = sqlDataConnection.CreateDataConnectionParameters();
                    }
                }

            // Replaces the local folder prefix with the placeholder token before the XML is
            // written, so the stored file name does not contain the local folder.
            if (comp is ExcelDataSource excelDataSource)
                ReplaceFileNameToPathWithSpreadsheetEnviroment(excelDataSource);
            if (comp is FederationDataSource fed)
                ReplaceDataSourceNamesToIds(fed);

            // New record: the dialog checks candidate names through
            // DataService.CanSaveApplicationDataSource, passing 0 as the second argument.
            if (dataSource == null)
            {
                var saveView = new SaveView(name => DataService.CanSaveApplicationDataSource(name, 0), "", "Zapisz źródło jako");
                if (saveView.ShowDialog() != true)
                    return null;
                // Type holds a display label. GetDataSourceType throws NotImplementedException for
                // other component types, which stops the save before anything is written.
                dataSource = new DataSource
                {
                    Name = saveView.NameToSave,
                    Type = GetDataSourceType(comp)
                };
            }

            using (var mstream = new MemoryStream())
            {
                // The component takes the record's name so that the saved XML carries it; a null
                // name throws ArgumentNullException and nothing is saved.
                comp.Name = dataSource.Name ?? throw new ArgumentNullException();
                var xel = comp.SaveToXml();
                xel.Save(mstream);
                dataSource.Data = mstream.ToArray();
            }

            using (var context = ApplicationDbContext.GetInstance())
            {
                // Update path: only the non-archived row with this Id is loaded. The archive entry
                // is built from that entity before its Data is replaced, and Name and Type are not
                // changed. If no row matches, entity is null and the update ends in an exception.
                if (dataSource.Id > 0)
                {
                    var entity = context.ApplicationDataSources.FirstOrDefault(x => !x.IsArchive && x.Id == dataSource.Id);
                    context.DataSourceArchives.Add(new DataSourceArchive(entity));
                    entity.Data = dataSource.Data;
                }
                else
                    context.ApplicationDataSources.Add(dataSource);
                context.SaveChanges();
            }

            // Hands the saved record back to the model, so a later call on the same model skips
            // the name dialog.
            if (dataSourceModel is SmReportModel openSqlDataSourceModel)
                openSqlDataSourceModel.DataSource = dataSource;

            return dataSource;
        }

        private static void ReplaceDataSourceNamesToIds(FederationDataSource fed)
        {
        }

        /// <summary>
        /// Acts only when the path starts with the local folder. Replace swaps every occurrence of
        /// the folder, not just the prefix. Example: with a folder of C:\A\Sheets, the path
        /// C:\A\Sheets\12.xlsx becomes %Spreadsheet%\12.xlsx.
        /// </summary>
        public static void ReplaceFileNameToPathWithSpreadsheetEnviroment(ExcelDataSource ds)
        {
            if (ds.FileName.StartsWith(LocalInfo.SpreadsheetDataSource))
                ds.FileName = ds.FileName.Replace(LocalInfo.SpreadsheetDataSource, SpreadsheetEnviroment);
        }
        /// <summary>
        /// Prepares a loaded report's Excel sources: top-level ones, and Excel members one level
        /// down inside federation sources, get their placeholder resolved and their local file
        /// refreshed.
        /// </summary>
        public static void ResolveDataSourceIdsEnviroment(this DevExpress.XtraReports.UI.XtraReport document)
        {
            foreach (var component in document.ComponentStorage)
            {
                if (component is ExcelDataSource eds)
                {
                    ResolveSpreadsheetEnviromentAndRefreshFile(eds);
                }
                if (component is FederationDataSource fded)
                {
                    foreach (var source in fded.Sources)
                        if (source.DataSource is ExcelDataSource sourceExcel)
                            ResolveSpreadsheetEnviromentAndRefreshFile(sourceExcel);
                }
            }
        }
        /// <summary>
        /// Reverse of ResolveDataSourceIdsEnviroment, but only for top-level Excel components;
        /// Excel members of federation sources are not touched.
        /// </summary>
        public static void ReplaceFileNameToPathWithSpreadsheetEnviroment(this DevExpress.XtraReports.UI.XtraReport report)
        {
            foreach (var component in report.ComponentStorage)
            {
                if (component is ExcelDataSource eds)
                {
                    ReplaceFileNameToPathWithSpreadsheetEnviroment(eds);
                }
            }
        }
        /// <summary>
        /// Uses FileName as it is now, so the placeholder must already be resolved to a real path.
        /// </summary>
        public static void RefreshSpreadsheetSource(ExcelDataSource ds, int id)
        {
            RefreshSpreadsheetSource(ds.FileName, id);
        }
        /// <summary>
        /// Downloads spreadsheet id unless the local file exists and was last written no earlier
        /// than the spreadsheet's ModificationDate. Example: a file written at 10:05 against a
        /// modification at 10:00 is kept; against 10:10 it is overwritten. A missing spreadsheet
        /// throws SmException.
        /// </summary>
        public static void RefreshSpreadsheetSource(this string fileName, int id)
        {
            if (File.Exists(fileName))
            {
                var fi = new FileInfo(fileName);
                var spread = DataService.GetSpreadsheetWithoutData(id);
                if (fi.LastWriteTime >= spread.ModificationDate)
                    return;
            }
            var sprfile = DataService.GetSpreadsheetFile(id);
            if (sprfile == null)
                throw new SmException("Nie można odnaleść arkusza " + id);
            SaveSpreadsheetToAppData(fileName, sprfile.Data);
        }
        /// <summary>
        /// Does nothing unless FileName starts with the placeholder. Because FileName is rewritten
        /// to the real path first, a second call on the same source returns early and does not
        /// refresh the file again.
        /// </summary>
        public static void ResolveSpreadsheetEnviromentAndRefreshFile(this ExcelDataSource ds)
        {
            if (!FileNameContainsSpreadsheetEnviroment(ds)) return;
            ds.FileName = ResolveSpreadsheetEnviroment(ds.FileName);
            var name = Path.GetFileNameWithoutExtension(ds.FileName);
            // The file name without extension must be the spreadsheet id. For example,
            // %Spreadsheet%\42.xlsx gives 42, while a name that is not a number throws
            // SmException.
            if (!int.TryParse(name, out int id))
                throw new SmException("Nie można odnaleść arkusza");
            RefreshSpreadsheetSource(ds, id);
        }
        /// <summary>
        /// Every occurrence of the token is replaced, not only a leading one.
        /// </summary>
        public static string ResolveSpreadsheetEnviroment(this string fileName)
        {
            return fileName.Replace(SpreadsheetEnviroment, LocalInfo.SpreadsheetDataSource);
        }
        static bool FileNameContainsSpreadsheetEnviroment(ExcelDataSource ds)
        {
            return FileNameContainsSpreadsheetEnviroment(ds.FileName);
        }
        public static bool FileNameContainsSpreadsheetEnviroment(this string fileName)
        {
            return fileName.StartsWith(SpreadsheetEnviroment);
        }
        /// <summary>
        /// Copies a stored source into a wizard model; a null source leaves the model unchanged.
        /// The model is cast to the interface that matches the component type, so a model that does
        /// not implement it throws InvalidCastException. For other component types, only
        /// DataSourceName is set.
        /// </summary>
        public static void FillModel(this IDataSourceModel model, DataSource source)
        {
            if (source == null)
                return;
            // Spaces become underscores; for example, "Sales 2" becomes "Sales_2".
            model.DataSourceName = source.Name.Replace(" ", "_");
            if (source.DataSourceObj is SqlDataSource sqlDataSource)
            {
                // SQL sources are tagged Xpo, which is the value RestoreQueriesSchemas checks
                // before it restores SQL schemas.
                model.DataSourceType = DataSourceType.Xpo;
                var sqlModel = (ISqlDataSourceModel)model;
                sqlModel.DataConnection = sqlDataSource.Connection;
                sqlModel.ConnectionName = sqlDataSource.ConnectionName;
                sqlModel.Relations.AddRange(sqlDataSource.Relations);
                // Queries are appended as checked items, and the first query becomes the current
                // one. Calling FillModel twice on one model appends the relations and queries
                // twice.
                sqlModel.Queries.AddRange(sqlDataSource.Queries.Select(x => new CheckItem<SqlQuery>(x, true, true, x.Name)));
                sqlModel.Query = sqlDataSource.Queries.FirstOrDefault();
                sqlModel.ShouldSaveConnection = SaveConnectionMethod.KeepConnection;
                sqlModel.SqlQueryText = "";
                sqlModel.DataSchema = sqlDataSource.Result;
            }
            else
            if (source.DataSourceObj is ExcelDataSource excelDataSource)
            {
                model.DataSourceType = DataSourceType.Excel;
                var excelModel = (IExcelDataSourceModel)model;
                excelModel.FileName = excelDataSource.FileName;
                excelModel.Schema = excelDataSource.Schema.ToArray();
                excelModel.SourceOptions = excelDataSource.SourceOptions;
                // DataSchema comes from the Excel source's list view of its current rows.
                excelModel.DataSchema = ((IListSource)excelDataSource).GetList();
            }
            else
            if (source.DataSourceObj is JsonDataSource jsonDataSource)
            {
                model.DataSourceType = DataSourceType.Json;
                var jsonModel = (IJsonDataSourceModel)model;
                jsonModel.JsonSchema = jsonDataSource.Schema;
                // A new JsonDataConnection is built around the source's JsonSource, and the same
                // JsonSource is also stored on the model directly.
                jsonModel.DataConnection = new JsonDataConnection(jsonDataSource.JsonSource);
                jsonModel.RootElement = jsonDataSource.RootElement;
                jsonModel.JsonSource = jsonDataSource.JsonSource;
                jsonModel.ConnectionName = jsonDataSource.ConnectionName;
            }
            else
            if (source.DataSourceObj is FederationDataSource fedDataSource)
            {
                model.DataSourceType = DataSourceType.Federation;
                var fedModel = (IFederationDataSourceModel)model;
                fedModel.Relations.AddRange(fedDataSource.Relations);
                // Federation queries are wrapped with a null display name; relations are appended
                // in the same way as for SQL.
                fedModel.Queries.AddRange(fedDataSource.Queries.Select(q => new CheckItem<QueryNode>(q, true, true, null)));
            }
        }

        /// <summary>
        /// Loads the database schema for the tables used by an Xpo SQL model's queries, then picks
        /// the first query if none is selected. Any exception is swallowed, and when the schema
        /// load throws, the Query default is skipped as well.
        /// </summary>
        public static void RestoreQueriesSchemas(this IDataSourceModel model)
        {
            try
            {
                if (model.DataSourceType == DataSourceType.Xpo && model is ISqlDataSourceModel sqlDataSourceModelView)
                {
                    RestoreSqlQueries(sqlDataSourceModelView.Queries.Select(c => c.Value), sqlDataSourceModelView.DataConnection);
                    sqlDataSourceModelView.Query ??= sqlDataSourceModelView.Queries.FirstOrDefault()?.Value;
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Changes the source in place and returns the same instance. For each query parameter, the
        /// first supplied parameter with the same Name replaces it, but only when that parameter is
        /// a QueryParameter; other IParameter kinds are ignored. A null parameters list leaves
        /// everything unchanged.
        /// </summary>
        private static SqlDataSource ReplaceParameters(this SqlDataSource sqlDataSource, IEnumerable<IParameter> parameters)
        {
            if (parameters != null)
            {
                foreach (var item in sqlDataSource.Queries)
                {
                    for (int i = 0; i < item.Parameters.Count; i++)
                    {
                        if (parameters.FirstOrDefault(x => x.Name == item.Parameters[i].Name) is QueryParameter param)
                            item.Parameters[i] = param;
                    }
                }
            }
            return sqlDataSource;
        }
        private static DataTable GetDataTableCore(this SqlDataSource sqlDataSource, string table, IEnumerable<IParameter> parameters)
        {
            ReplaceParameters(sqlDataSource, parameters);
            // With several queries, only the named table is filled; with one query, the whole
            // source is filled, and ToDataTable then reads the first result when table is empty.
            if (sqlDataSource.Queries.Count > 1)
                sqlDataSource.Fill(table);
            else
                sqlDataSource.Fill();
            return ToDataTable(sqlDataSource, table);
        }
        private static DataTable GetDataTableCore(this FederationDataSource fed, string table, IEnumerable<IParameter> parameters)
        {
            // Federation members must be bound to their stored components, with parameters pushed
            // into the SQL members, before Fill can run.
            ResolveDataSources(fed, parameters);
            if (fed.Queries.Count > 1)
                fed.Fill(table);
            else
                fed.Fill();
            return ToDataTable(fed, table);
        }
        /// <summary>
        /// The table name does not apply to JSON, and the parameters go straight to Fill.
        /// </summary>
        private static DataTable GetDataTableCore(this JsonDataSource json, IEnumerable<IParameter> parameters)
        {
            json.Fill(parameters);
            return ToDataTable(json);
        }
        private static DataTable GetDataTableCore(this ExcelDataSource excel)
        {
            // The spreadsheet file must be present and current before Fill reads it.
            ResolveSpreadsheetEnviromentAndRefreshFile(excel);
            excel.Fill();
            return ToDataTable(excel);
        }
        /// <summary>
        /// Returns a DataTable for SQL, federation, JSON or Excel components; any other type, or
        /// null, gives an empty table. On success, SQL, federation and Excel components are
        /// disposed, and JSON ones are disposed when they returned rows, so the caller should not
        /// reuse the object.
        /// </summary>
        public static DataTable GetDataTable(this DataComponentBase DataSourceObj, string table, IEnumerable<IParameter> parameters)
        {
            try
            {
                if (DataSourceObj is SqlDataSource sqlDataSource)
                    return sqlDataSource.GetDataTableCore(table, parameters);
                if (DataSourceObj is FederationDataSource fed)
                    return fed.GetDataTableCore(table, parameters);
                if (DataSourceObj is JsonDataSource jsonDataSource)
                    return jsonDataSource.GetDataTableCore(parameters);

                if (DataSourceObj is ExcelDataSource excelDataSource)
                    return excelDataSource.GetDataTableCore();
            }
            catch (DirectoryNotFoundException e)
            {
                throw new SmException(e.Message, e);
            }
            catch (FileNotFoundException e)
            {
                throw new SmException(e.Message, e);
            }
            catch (AggregateException e)
            {
                // A query failure inside the AggregateException adds its own message and its inner
                // exception's message to the load-error text.
                if (e.InnerException is QueryExecutionException qe)
                    throw new SmException("Wystąpił błąd podczas ładownia danych.\n" + qe.Message + "\n" + qe.InnerException?.Message, e);
                else
                    throw new SmException("Wystąpił błąd podczas ładownia danych.", e);
            }
            catch (Exception e)
            {
                // Catches everything else, including SmException raised by the spreadsheet
                // refresh, which is wrapped again under the generic load-error message.
                throw new SmException("Wystąpił błąd podczas ładownia danych.", e);
            }
            return new DataTable();
        }


        /// <summary>
        /// Member sources must be bound before the federation can rebuild its result schema; with
        /// no parameters, no SQL parameters are replaced.
        /// </summary>
        public static void FullRebuildResultSchema(this FederationDataSource fed)
        {
            ResolveDataSources(fed);
            fed.RebuildResultSchema();
        }
        /// <summary>
        /// Looks up stored components by the federation's source names, binds them, and then pushes
        /// the parameters into each member that is a SQL source.
        /// </summary>
        private static void ResolveDataSources(FederationDataSource fed, IEnumerable<IParameter> parameters = null)
        {
            var dependencyDataSources = new Dictionary<string, DataComponentBase>();
            // Dictionary.Add throws if DataService returns the same key twice.
            foreach (var kvp in DataService.GetDependencyDataSources(fed.Sources.Select(x => x.Name).ToList()))
                dependencyDataSources.Add(kvp.Key, kvp.Value.DataSourceObj);
            fed.ReadDataSources(dependencyDataSources);
            foreach (var source in fed.Sources)
            {
                if (source.DataSource is SqlDataSource sqlDataSource)
                {
                    sqlDataSource.ReplaceParameters(parameters);
                }
            }
        }

        /// <summary>
        /// Keys the components by Name; two components with the same name make ToDictionary throw.
        /// </summary>
        internal static void ReadDataSources(this FederationDataSource fed, IEnumerable<DataComponentBase> sources)
        {
            fed.ReadDataSources(sources.ToDictionary(s => s.Name, s => s));
        }
        internal static void ReadDataSources(this FederationDataSource fed, Dictionary<string, DataComponentBase> components)
        {
            foreach (var source in fed.Sources)
            {
                // An exact name match binds the component directly; Excel members also get their
                // placeholder resolved and their file refreshed.
                if (components.TryGetValue(source.Name, out var comp))
                {
                    source.DataSource = comp;
                    if (source.DataSource is ExcelDataSource eds)
                        ResolveSpreadsheetEnviromentAndRefreshFile(eds);
                }
                else
                {
                    // Otherwise the source name must equal a component key plus "_" plus one of
                    // that SQL component's query names. Example: the source Sales_Orders matches
                    // the component Sales that has the query Orders, and the whole SqlDataSource
                    // is bound, not just that query.
                    var comp2 = components
                        .FirstOrDefault(x =>
                            source.Name.StartsWith(x.Key) &&
                            x.Value is SqlDataSource ds && ds.Queries.Any(q => x.Key + "_" + q.Name == source.Name)
                        ).Value;

                    if (comp2 is SqlDataSource SqlDataSource)
                        source.DataSource = SqlDataSource;
                    else
                        throw new SmException("Nie można załadować zależnego źródła danych " + source.Name + ".");
                }
            }
        }

        /// <summary>
        /// Null data gives null; otherwise the bytes are parsed as one XML document.
        /// </summary>
        internal static DataComponentBase GetDataComponent(byte[] data)
        {
            if (data == null)
                return null;
            using (var mstream = new MemoryStream(data))
            {
                var xel = XElement.Load(mstream);
                return GetDataComponent(xel);
            }
        }
        internal static DataComponentBase GetDataComponent(XElement xElement)
        {
            DataComponentBase result = null;
            // The root element name picks the component type; an unknown name returns null without
            // loading anything.
            switch (xElement.Name.ToString())
            {
                case "SqlDataSource":
                    result = new SqlDataSource();
                    break;
                case "ExcelDataSource":
                    result = new ExcelDataSource();
                    break;
                case "JsonDataSource":
                    result = new JsonDataSource();
                    break;
                case "FederationDataSource":
                    result = new FederationDataSource();
                    break;
            }

            if (result != null)
            {
                result.LoadFromXml(xElement);
            }
            return result;
        }

        private static void RestoreSqlQueries(IEnumerable<SqlQuery> queries, SqlDataConnection dataConnection)
        {
            // Collects the tables and procedures the queries refer to; the connection is opened
            // and its schema is requested for those tables only.
            DevExpress.DataAccess.Native.Sql.DBSchemaProviderHelper.GetRequiredDBObjects(queries as SqlQuery[] ?? queries.ToArray(), out var tableList, out var procedureList);
            dataConnection.Open();
            dataConnection.GetDBSchema(tableList);
        }
        /// <summary>
        /// Gives the display label stored in DataSource.Type; SQL sources are labelled by their
        /// provider.
        /// </summary>
        private static string GetDataSourceType(DataComponentBase dc)
        {
            switch (dc)
            {
                case SqlDataSource sds:
                    return GetSqlConnectionType(sds.Connection);
                case ExcelDataSource _:
                    return "Excel";
                case JsonDataSource _:
                    return "Json";
                case FederationDataSource _:
                    return "Łączenie źródeł";
                default:
                    throw new NotImplementedException();
            }
        }
        /// <summary>
        /// Known provider keys map to readable names; any other key is returned unchanged, and a
        /// null connection gives null.
        /// </summary>
        private static string GetSqlConnectionType(SqlDataConnection sqlDataConnection)
        {
            switch (sqlDataConnection?.ProviderKey)
            {
                case "MSSqlServer":
                    return "Microsoft SQL Server";
                case "Oracle":
                    return "Oracle";
                case "Firebird":
                    return "Firebird";
                case "MySql":
                    return "MySQL";
                case "Postgres":
                    return "PostgreSQL";
                case "SQLite":
                    return "SQLite";
                case "InMemorySetFull":
                    return "XML";
                default:
                    return sqlDataConnection?.ProviderKey;
            }
        }

        /// <summary>
        /// Builds the columns from the Excel view's property descriptors and their types. The
        /// values array is reused for every row because Rows.Add copies the values into a new row.
        /// Afterwards the view is cleared, with errors ignored, and the source is disposed.
        /// </summary>
        private static DataTable ToDataTable(ExcelDataSource dataSource)
        {
            var list = ((IListSource)dataSource).GetList();
            var dataView = (DevExpress.DataAccess.Native.Excel.DataView)list;

            var properties = dataView.Columns.ToList();
            var dataTable = new DataTable();
            for (var i = 0; i < properties.Count; i++)
            {
                var property = properties[i];
                dataTable.Columns.Add(property.Name, property.PropertyType);
            }

            var values = new object[properties.Count];
            foreach (ViewRow item in list)
            {
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = properties[i].GetValue(item);
                }
                dataTable.Rows.Add(values);
            }
            try
            {
                dataView.Clear();
            }
            catch (Exception)
            {
            }
            dataSource.Dispose();

            return dataTable;
        }
        /// <summary>
        /// Takes its columns from the public properties of the first row's runtime type, and reads
        /// every row with those same PropertyInfo objects. Nullable&lt;T&gt; properties become T
        /// columns, object-typed properties are dropped, and null values become DBNull. An empty
        /// list returns an empty table without disposing the source.
        /// </summary>
        private static DataTable ToDataTable(JsonDataSource dataSource)
        {
            IList list = dataSource;
            if (list.Count > 0)
            {
                var dataTable = new DataTable();
                // The loop below walks a copy of this list so that object-typed entries can be
                // removed from it during iteration.
                var properties = list[0].GetType().GetProperties().ToList();

                foreach (var item in properties.ToList())
                {
                    if (Nullable.GetUnderlyingType(item.PropertyType) != null)
                    {
                        dataTable.Columns.Add(new DataColumn { ColumnName = item.Name, DataType = item.PropertyType.GetProperty("Value").PropertyType });
                    }
                    else
                    if (item.PropertyType != typeof(object))
                    {
                        dataTable.Columns.Add(new DataColumn { ColumnName = item.Name, DataType = item.PropertyType });
                    }
                    else
                    {
                        properties.Remove(item);
                    }
                }

                foreach (var item in list)
                {
                    var row = dataTable.NewRow();
                    foreach (var property in properties)
                    {
                        var val = property.GetValue(item);
                        if (val == null)
                            val = DBNull.Value;

                        row[property.Name] = val;
                    }
                    dataTable.Rows.Add(row);
                }

                list.Clear();
                dataSource.Dispose();

                return dataTable;
            }
            else
            {
                return new DataTable();
            }
        }
        private static DataTable ToDataTable(SqlDataSource dataSource, string tableName)
        {
            var list = ((IListSource)dataSource).GetList();
            var dataTable = ToDataTable(list, tableName);

            // Rows are cleared before Dispose so the loaded data is released with the source.
            dataSource.ClearRows();
            dataSource.Dispose();

            return dataTable;
        }
        private static DataTable ToDataTable(FederationDataSource dataSource, string tableName)
        {
            var list = ((IListSource)dataSource).GetList();
            var dataTable = ToDataTable(list, tableName);

            // Member SQL sources keep their own rows, so those are cleared as well before the
            // federation is disposed.
            foreach (var item in dataSource.Sources)
            {
                if (item.DataSource is SqlDataSource dss)
                    dss.ClearRows();
            }
            dataSource.Dispose();

            return dataTable;
        }
        /// <summary>
        /// Copies one result table, picked by name or as the first one when the name is empty, into
        /// a DataTable. Nullable column types are unwrapped. A column whose first-row value, as a
        /// string, matches yyyy-MM-dd HH:mm:ss becomes a DateTime column, whatever the provider,
        /// and its values are parsed. A later row in such a column that does not match throws
        /// FormatException, which GetDataTable wraps in SmException.
        /// </summary>
        private static DataTable ToDataTable(IList list, string tableName)
        {
            DevExpress.DataAccess.Sql.DataApi.ITable table;
            if (string.IsNullOrEmpty(tableName))
                table = (list as DevExpress.DataAccess.Sql.DataApi.IResultSet)[0];
            else
                table = (list as DevExpress.DataAccess.Sql.DataApi.IResultSet)[tableName];

            var dataTable = new DataTable();

            int k = 0;
            // Holds the column positions, counted by k, whose text values must be parsed into
            // DateTime.
            var sqliteDateTimeFields = new List<int>();
            foreach (var item in table.Columns)
            {
                if (item.Type.IsGenericType && item.Type.GetGenericTypeDefinition() == typeof(Nullable<>))
                    dataTable.Columns.Add(item.Name, Nullable.GetUnderlyingType(item.Type));
                else
                if (IsSQLiteDateTime(item, table))
                {
                    dataTable.Columns.Add(item.Name, typeof(DateTime));
                    sqliteDateTimeFields.Add(k);
                }
                else
                    dataTable.Columns.Add(item.Name, item.Type);
                k++;
            }

            var values = new object[table.Columns.Count()];
            foreach (var item in table)
            {
                for (var i = 0; i < values.Length; i++)
                {
                    if (sqliteDateTimeFields.Any(x => x == i))
                    {
                        if (item[i] == null || item[i] is DBNull)
                            values[i] = DBNull.Value;
                        else
                            values[i] = DateTime.ParseExact(((IConvertible)item[i]).ToString(), "yyyy-MM-dd HH:mm:ss", null);
                    }
                    else
                        values[i] = item[i];
                }
                dataTable.Rows.Add(values);
            }
            return dataTable;
        }
        /// <summary>
        /// Looks only at the first row. An empty table, a null value, or a value that cannot be
        /// cast to IConvertible ends in false, so the column keeps its declared type.
        /// </summary>
        private static bool IsSQLiteDateTime(DevExpress.DataAccess.Sql.DataApi.IColumn column, DevExpress.DataAccess.Sql.DataApi.ITable sqlTable)
        {
            try
            {
                if (!sqlTable.Any())
                    return false;
                var s = ((IConvertible)sqlTable[0][column.Name]).ToString();
                if (DateTime.TryParseExact(s, "yyyy-MM-dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out var res))
                    return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

    }
}
