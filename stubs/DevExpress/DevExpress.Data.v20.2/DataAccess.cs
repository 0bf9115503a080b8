// Stand-in for DevExpress DataAccess v20.2 (data sources, data source wizard; not served here): types and members the project uses; they do nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;
using DevExpress.Data.Entity;
using DevExpress.DataAccess.ConnectionParameters;
using DevExpress.DataAccess.DataFederation;
using DevExpress.DataAccess.EntityFramework;
using DevExpress.DataAccess.Excel;
using DevExpress.DataAccess.Json;
using DevExpress.DataAccess.ObjectBinding;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.Wizard.Model;
using DevExpress.Entity.ProjectModel;

namespace DevExpress.Data
{
    public interface IParameter
    {
        string Name { get; set; }
        Type Type { get; set; }
        object Value { get; set; }
    }
}

namespace DevExpress.Data.Entity { public interface IEntityFrameworkModelHelper { } }
namespace DevExpress.Data.Filtering.Helpers { internal static class NamespaceAnchor { } }
namespace DevExpress.DataProcessing { internal static class NamespaceAnchor { } }
namespace DevExpress.Entity.ProjectModel
{
    public interface IDXAssemblyInfo { }
    public interface IDXTypeInfo { }
    public interface ISolutionTypesProvider { }
}

namespace DevExpress.Data.Utils
{
    public interface IDataDirectoryPatchingService { }
    public static class PathWrapper { public static string GetUNCPath(string path) => path; }
}

namespace DevExpress.Data.WizardFramework
{
    public interface IWizardPage<TModel> { }

    public class WizardPageBase<TView, TModel> : IWizardPage<TModel> where TModel : class
    {
        public WizardPageBase(TView view) { View = view; }
        public TView View { get; }
        public TModel Model { get; set; }
        public virtual bool MoveNextEnabled => true;
        public virtual void Begin() { }
        public virtual void Commit() { }
        public virtual bool Validate(out string errorMessage) { errorMessage = null; return true; }
        public virtual Type GetNextPageType() => null;
        protected void RaiseChanged() { }
    }

    public class Wizard<TModel> where TModel : class
    {
        /// <summary>
        /// Always null in this stub; the DevExpress wizard returns the model built from the pages
        /// the user completed.
        /// </summary>
        public TModel GetResultModel() => null;
    }
}

namespace DevExpress.Utils.IoC
{
    public abstract class EntryBase { }

    public class TypeEntry : EntryBase
    {
        public Type ServiceType { get; set; }
        public Type ConcreteType { get; set; }
        public bool Transient { get; set; }
    }

    public class ViewModelSourceIntegrityContainer
    {
        public void RegisterType<T>() { }
        public void RegisterType<TFrom, TTo>() { }
        public void RegisterViewModel<TFrom, TTo>() { }
        public void RegisterFactory<T>(Func<T> factory) { }
        /// <summary>
        /// This stub ignores every registration above, and Resolve always creates a new T with its
        /// parameterless constructor. The DevExpress container returns the registered
        /// implementation or the result of the registered factory.
        /// </summary>
        public T Resolve<T>() where T : new() => new T();
    }
}

namespace DevExpress.DataAccess
{
    public interface IDataComponent
    {
        string Name { get; set; }
        string DataMember { get; }
    }

    public abstract class DataComponentBase : Component, IDataComponent, IDisposable
    {
        public string Name { get; set; }
        public string DataMember { get; set; }
        public string Base64 { get; set; }
        /// <summary>
        /// Writes only an empty element named after the type, and LoadFromXml ignores its argument.
        /// DevExpress data sources save and restore their settings in this XML.
        /// </summary>
        public XElement SaveToXml() => new XElement(GetType().Name);
        public void LoadFromXml(XElement element) { }
        /// <summary>
        /// Does nothing in this stub; DevExpress fills the data component with data, using the
        /// given parameters.
        /// </summary>
        public void Fill(IEnumerable<DevExpress.Data.IParameter> sourceParameters) { }
        public void Dispose() { }
    }

    public class Expression
    {
        public string ExpressionString { get; set; }
        public Type ResultType { get; set; }
    }
}

namespace DevExpress.DataAccess.ConnectionParameters
{
    public class DataConnectionParametersBase { }
    public enum MsSqlAuthorizationType { Windows, SqlServer }
}

namespace DevExpress.DataAccess.Native { internal static class NamespaceAnchor { } }
namespace DevExpress.DataAccess.Native.ConnectionParameters { internal static class NamespaceAnchor { } }
namespace DevExpress.DataAccess.Native.Web { internal static class NamespaceAnchor { } }
namespace DevExpress.DataAccess.Excel.Native { internal static class NamespaceAnchor { } }
namespace DevExpress.DataAccess.Wizard.Query { internal static class NamespaceAnchor { } }
namespace DevExpress.DataAccess.UI.Wizard { internal static class NamespaceAnchor { } }

namespace DevExpress.DataAccess.Native.Sql
{
    public static class DBSchemaProviderHelper
    {
        /// <summary>
        /// Both lists are always empty here; DevExpress lists the tables and stored procedures that
        /// the queries use.
        /// </summary>
        public static void GetRequiredDBObjects(SqlQuery[] queries, out string[] tables, out string[] procedures) { tables = new string[0]; procedures = new string[0]; }
    }
}

namespace DevExpress.DataAccess.Native.Sql.ConnectionStrategies
{
    public class MsSqlServerStrategy
    {
        /// <summary>
        /// Always None here, so no connection edit is marked.
        /// </summary>
        public virtual DevExpress.DataAccess.Wizard.Views.ConnectionParameterEdits GetEditsSet(DevExpress.DataAccess.Wizard.Views.IConnectionParametersControl control) => default;
    }
}

namespace DevExpress.DataAccess.Sql
{
    public interface IDataConnection { string Name { get; set; } }

    public class QueryParameter : DevExpress.Data.IParameter
    {
        public QueryParameter() { }
        public QueryParameter(string name, Type type, object value) { Name = name; Type = type; Value = value; }
        public string Name { get; set; }
        public Type Type { get; set; }
        public object Value { get; set; }
    }

    public class SqlQuery
    {
        public string Name { get; set; }
        public List<QueryParameter> Parameters { get; } = new List<QueryParameter>();
    }

    public class SqlQueryCollection : List<SqlQuery>
    {
        public SqlQuery this[string name] => Find(q => q.Name == name);
    }

    public class MasterDetailInfo { }
    public interface IDBSchemaProviderEx { }
    public class QueryExecutionException : Exception { }

    public class SqlDataConnection : IDataConnection
    {
        public string Name { get; set; }
        public string ProviderKey { get; set; }
        public bool StoreConnectionNameOnly { get; set; }
        public bool HasConnectionString { get; set; }
        /// <summary>
        /// Here the connection parameters and the connection string are null, Open does nothing and
        /// GetDBSchema gives null. DevExpress builds them from the connection, opens it and throws
        /// when that fails, and reads the database schema.
        /// </summary>
        public DataConnectionParametersBase CreateDataConnectionParameters() => null;
        public string CreateConnectionString(bool includeCredentials) => null;
        public void Open() { }
        public object GetDBSchema(string[] tables) => null;
    }

    public class SqlDataSource : DataComponentBase, IListSource
    {
        public SqlQueryCollection Queries { get; } = new SqlQueryCollection();
        public List<MasterDetailInfo> Relations { get; } = new List<MasterDetailInfo>();
        public SqlDataConnection Connection { get; } = new SqlDataConnection();
        public string ConnectionName { get; set; }
        public DataConnectionParametersBase ConnectionParameters { get; set; }
        /// <summary>
        /// Result stays null and Fill loads nothing in this stub, and GetList gives null. In
        /// DevExpress, Fill runs the queries and Result then holds their data.
        /// </summary>
        public object Result { get; }
        public void Fill(params string[] queries) { }
        public void RebuildResultSchema() { }
        public void ClearRows() { }
        bool IListSource.ContainsListCollection => false;
        IList IListSource.GetList() => null;
    }
}

namespace DevExpress.DataAccess.Sql.DataApi
{
    public interface IColumn
    {
        string Name { get; }
        Type Type { get; }
    }

    public interface IRow
    {
        object this[int index] { get; }
        object this[string column] { get; }
    }

    public interface ITable : IEnumerable<IRow>
    {
        IEnumerable<IColumn> Columns { get; }
        IRow this[int index] { get; }
    }

    public interface IResultSet
    {
        ITable this[int index] { get; }
        ITable this[string name] { get; }
    }
}

namespace DevExpress.DataAccess.Excel
{
    public class FieldInfo { }
    public class ExcelSourceOptionsBase { }

    public static class UrlResolver
    {
        public static bool TryGetRelativePath(string path, out string relativePath) { relativePath = null; return false; }
    }

    public class ExcelDataSource : DataComponentBase, IListSource
    {
        public string FileName { get; set; }
        public List<FieldInfo> Schema { get; } = new List<FieldInfo>();
        public ExcelSourceOptionsBase SourceOptions { get; set; }
        /// <summary>
        /// Fill reads no file here, and GetList always gives a new empty view without columns.
        /// DevExpress loads the data of the file named by FileName.
        /// </summary>
        public void Fill() { }
        bool IListSource.ContainsListCollection => false;
        IList IListSource.GetList() => new DevExpress.DataAccess.Native.Excel.DataView();
    }
}

namespace DevExpress.DataAccess.Native.Excel
{
    public class ViewRow { }

    public class DataView : List<ViewRow>
    {
        public List<PropertyDescriptor> Columns { get; } = new List<PropertyDescriptor>();
    }
}

namespace DevExpress.DataAccess.Json
{
    public class JsonSchemaNode { }
    public class JsonSourceBase { }

    public class JsonDataConnection : DevExpress.DataAccess.Sql.IDataConnection
    {
        readonly JsonSourceBase source;
        public JsonDataConnection(JsonSourceBase source) { this.source = source; }
        public string Name { get; set; }
        public JsonSourceBase GetJsonSource() => source;
    }

    public class JsonDataSource : DataComponentBase, IList
    {
        readonly ArrayList rows = new ArrayList();
        public JsonSchemaNode Schema { get; set; }
        public JsonSourceBase JsonSource { get; set; }
        public string RootElement { get; set; }
        public string ConnectionName { get; set; }
        /// <summary>
        /// Fill ignores its parameters and adds no rows here, so rows exist only through the IList
        /// members below; DevExpress Fill loads the JSON data.
        /// </summary>
        public void Fill(IEnumerable<DevExpress.Data.IParameter> parameters) { }
        public object this[int index] { get => rows[index]; set => rows[index] = value; }
        public bool IsFixedSize => false;
        public bool IsReadOnly => false;
        public int Count => rows.Count;
        public bool IsSynchronized => false;
        public object SyncRoot => rows.SyncRoot;
        public int Add(object value) => rows.Add(value);
        public void Clear() => rows.Clear();
        public bool Contains(object value) => rows.Contains(value);
        public int IndexOf(object value) => rows.IndexOf(value);
        public void Insert(int index, object value) => rows.Insert(index, value);
        public void Remove(object value) => rows.Remove(value);
        public void RemoveAt(int index) => rows.RemoveAt(index);
        public void CopyTo(Array array, int index) => rows.CopyTo(array, index);
        public IEnumerator GetEnumerator() => rows.GetEnumerator();
    }
}

namespace DevExpress.DataAccess.DataFederation
{
    public class QueryNode
    {
        public string Alias { get; set; }
        public string ActualName => Alias;
    }

    public class Source
    {
        public string Name { get; set; }
        public object DataSource { get; set; }
    }

    public class FederationMasterDetailInfo { }

    public class FederationDataSource : DataComponentBase, IListSource
    {
        public List<QueryNode> Queries { get; } = new List<QueryNode>();
        public List<Source> Sources { get; } = new List<Source>();
        public List<FederationMasterDetailInfo> Relations { get; } = new List<FederationMasterDetailInfo>();
        /// <summary>
        /// Fill and RebuildResultSchema do nothing, and GetList gives null here; DevExpress
        /// combines the data of the listed sources.
        /// </summary>
        public void Fill(params string[] queries) { }
        public void RebuildResultSchema() { }
        bool IListSource.ContainsListCollection => false;
        IList IListSource.GetList() => null;
    }
}

namespace DevExpress.DataAccess.EntityFramework
{
    public class EFDataConnection : DevExpress.DataAccess.Sql.IDataConnection { public string Name { get; set; } }
    public class EFConnectionParameters { }
    public class EFStoredProcedureInfo { }
    public class DBSetFilter { }
}

namespace DevExpress.DataAccess.ObjectBinding
{
    public class ObjectMember { }
    public class Parameter { }
    public enum ShowAllState { Hidden, Visible }
}

namespace DevExpress.DataAccess.Wizard
{
    [Flags] public enum SqlWizardOptions { None = 0, EnableCustomSql = 1, QueryBuilderLight = 2, EnableGoogleAnalytics = 4 }
    public enum SensitiveInfoSavingBehavior { Always, Never, Prompt }
    public enum ExceptionHandlerKind { Default, Nonstop }
    public interface IExceptionHandler { }
    public interface IWizardRunnerContext { IExceptionHandler CreateExceptionHandler(ExceptionHandlerKind kind); }

    public class ProviderLookupItem
    {
        public ProviderLookupItem(string providerKey, string displayName, object connectionStrategy) { ProviderKey = providerKey; }
        public string ProviderKey { get; }
    }

    public class DataComponentCreator
    {
        /// <summary>
        /// Always null here; DevExpress creates the data component that the model describes.
        /// </summary>
        public IDataComponent CreateDataComponent(IDataSourceModel model) => null;
    }

    public class SqlWizardSettings
    {
        public bool EnableCustomSql { get; set; }
        public bool QueryBuilderLight { get; set; }
        public SensitiveInfoSavingBehavior DatabaseCredentialsSavingBehavior { get; set; }
    }

    public class DataSourceWizardSettings { public SqlWizardSettings SqlWizardSettings { get; } = new SqlWizardSettings(); }
}

namespace DevExpress.DataAccess.Wizard.Model
{
    public enum DataSourceType { Xpo, Entity, Object, Excel, Json, XPObject, Federation }
    public enum SaveConnectionMethod { SaveToAppConfig, KeepConnection, Hide }
    public enum DataConnectionLocation { None }

    public class CheckItem<T>
    {
        public CheckItem(T value, bool isChecked, bool isEnabled, string name) { Value = value; }
        public T Value { get; }
    }

    public interface IDataComponentModel
    {
        string DataSourceName { get; set; }
        DataSourceType DataSourceType { get; set; }
    }

    // The wizard's model: every kind of data source model at once.
    public interface IDataSourceModel : ISqlDataSourceModel, IEFDataSourceModel, IObjectDataSourceModel, IExcelDataSourceModel, IJsonDataSourceModel, IXPObjectSourceModel, IFederationDataSourceModel { }

    public interface IDataComponentModelWithConnection : IDataComponentModel
    {
        string ConnectionName { get; set; }
        IDataConnection DataConnection { get; set; }
        SaveConnectionMethod ShouldSaveConnection { get; set; }
    }

    public interface ISqlDataConnectionModel : IDataComponentModelWithConnection { new SqlDataConnection DataConnection { get; set; } }

    public interface ISqlDataSourceModel : ISqlDataConnectionModel
    {
        SqlQuery Query { get; set; }
        string SqlQueryText { get; set; }
        List<CheckItem<SqlQuery>> Queries { get; }
        List<MasterDetailInfo> Relations { get; }
        object DataSchema { get; set; }
    }

    public interface IEFDataSourceModel : IDataComponentModel
    {
        EFDataConnection DataConnection { get; set; }
        IEntityFrameworkModelHelper ModelHelper { get; set; }
        EFConnectionParameters ConnectionParameters { get; set; }
        DataConnectionLocation ConnectionStringLocation { get; set; }
    }

    public interface IObjectDataSourceModel : IDataComponentModel { }
    public interface IXPObjectSourceModel : IDataComponentModel { }

    public interface IExcelDataSourceModel : IDataComponentModel
    {
        string FileName { get; set; }
        FieldInfo[] Schema { get; set; }
        ExcelSourceOptionsBase SourceOptions { get; set; }
        object DataSchema { get; set; }
    }

    public interface IJsonDataSourceModel : IDataComponentModelWithConnection
    {
        new JsonDataConnection DataConnection { get; set; }
        JsonSchemaNode JsonSchema { get; set; }
        string RootElement { get; set; }
        JsonSourceBase JsonSource { get; set; }
    }

    public interface IFederationDataSourceModel : IDataComponentModel
    {
        List<CheckItem<QueryNode>> Queries { get; }
        QueryNode Query { get; set; }
        List<FederationMasterDetailInfo> Relations { get; }
    }

    public class SqlDataSourceModel
    {
        public SqlDataSourceModel() { }
        /// <summary>
        /// This copy constructor, like those of the other models below, copies nothing from other.
        /// In DevExpress the copy takes over the source model's settings.
        /// </summary>
        public SqlDataSourceModel(SqlDataSourceModel other) { }
        public SqlQuery Query { get; set; }
        public string SqlQueryText { get; set; }
        public List<CheckItem<SqlQuery>> Queries { get; } = new List<CheckItem<SqlQuery>>();
        public List<MasterDetailInfo> Relations { get; } = new List<MasterDetailInfo>();
        public SqlDataConnection DataConnection { get; set; }
        public string ConnectionName { get; set; }
        public SaveConnectionMethod ShouldSaveConnection { get; set; }
        public object DataSchema { get; set; }
    }

    public class EFDataSourceModel
    {
        public EFDataSourceModel() { }
        public EFDataSourceModel(EFDataSourceModel other) { }
        public string ConnectionName { get; set; }
        public EFDataConnection DataConnection { get; set; }
        public object DataSchema { get; set; }
        public IEntityFrameworkModelHelper ModelHelper { get; set; }
        public EFConnectionParameters ConnectionParameters { get; set; }
        public DataConnectionLocation ConnectionStringLocation { get; set; }
        public EFStoredProcedureInfo[] StoredProceduresInfo { get; set; }
        public DBSetFilter[] Filters { get; set; }
        public string DataMember { get; set; }
    }

    public class ObjectDataSourceModel
    {
        public ObjectDataSourceModel() { }
        public ObjectDataSourceModel(ObjectDataSourceModel other) { }
        public object DataSchema { get; set; }
        public IDXAssemblyInfo Assembly { get; set; }
        public IDXTypeInfo ObjectType { get; set; }
        public ObjectMember ObjectMember { get; set; }
        public Parameter[] MemberParameters { get; set; }
        public System.Reflection.ConstructorInfo ObjectConstructor { get; set; }
        public Parameter[] CtorParameters { get; set; }
        public ShowAllState ShowAllState { get; set; }
    }

    public class ExcelDataSourceModel
    {
        public ExcelDataSourceModel() { }
        public ExcelDataSourceModel(ExcelDataSourceModel other) { }
        public object DataSchema { get; set; }
        public bool ShouldSavePassword { get; set; }
        public ExcelSourceOptionsBase SourceOptions { get; set; }
        public string FileName { get; set; }
        public FieldInfo[] Schema { get; set; }
    }

    public class JsonDataSourceModel
    {
        public JsonDataSourceModel() { }
        public JsonDataSourceModel(JsonDataSourceModel other) { }
        public string ConnectionName { get; set; }
        public JsonDataConnection DataConnection { get; set; }
        public JsonSchemaNode JsonSchema { get; set; }
        public string RootElement { get; set; }
    }

    public class XPObjectSourceModel
    {
        public XPObjectSourceModel() { }
        public XPObjectSourceModel(XPObjectSourceModel other) { }
        public string ConnectionName { get; set; }
        public SqlDataConnection DataConnection { get; set; }
        public Type EntityType { get; set; }
        public string FilterString { get; set; }
    }

    public class FederationDataSourceModel
    {
        public FederationDataSourceModel() { }
        public FederationDataSourceModel(FederationDataSourceModel other) { }
        public List<CheckItem<QueryNode>> Queries { get; } = new List<CheckItem<QueryNode>>();
        public QueryNode Query { get; set; }
        public List<FederationMasterDetailInfo> Relations { get; } = new List<FederationMasterDetailInfo>();
    }
}

namespace DevExpress.DataAccess.Wizard.Services
{
    public class DataSourceTypes : List<DataSourceType> { }
    public interface ICustomQueryValidator { }
    public interface IResultSchemaProvider { }

    public interface IConnectionStorageService
    {
        bool CanSaveConnection { get; }
        bool Contains(string connectionName);
        IEnumerable<SqlDataConnection> GetConnections();
        void SaveConnection(string connectionName, IDataConnection connection, bool saveCredentials);
    }

    public interface IParameterService
    {
        string AddParameterString { get; }
        string CreateParameterString { get; }
        bool CanCreateParameters { get; }
        IEnumerable<DevExpress.Data.IParameter> Parameters { get; }
        void AddParameter(DevExpress.Data.IParameter parameter);
        DevExpress.Data.IParameter CreateParameter(Type type);
    }

    public interface IFederatedDataSourceProvider { IEnumerable<DataComponentBase> GetDataSources(); }
}

namespace DevExpress.DataAccess.Wizard.Views
{
    [Flags] public enum ConnectionParameterEdits { None = 0 }
    public interface IConnectionParametersControl { MsSqlAuthorizationType AuthTypeMsSql { get; set; } }
    public interface IChooseConnectionPageView { }
    public interface IChooseFilePageView { string FileName { get; set; } }
    public interface IConnectionPropertiesPageView { }
    public interface IConfigureParametersPageView { }
    public interface IConfigureExcelFileColumnsPageView { }
    public interface IMultiQueryConfigureParametersPageView { }
    public interface IMultiFederatedQueryConfigurePageView { }
}

namespace DevExpress.DataAccess.Wizard.Presenters
{
    using DevExpress.Data.Utils;
    using DevExpress.Data.WizardFramework;
    using DevExpress.DataAccess.Wizard;
    using DevExpress.DataAccess.Wizard.Services;
    using DevExpress.DataAccess.Wizard.Views;

    public class ChooseDataSourceTypePage<TModel> where TModel : class { }
    public class ChooseJsonSourcePage<TModel> where TModel : class { }

    public class ChooseConnectionPage<TModel> : WizardPageBase<IChooseConnectionPageView, TModel> where TModel : class
    {
        /// <summary>
        /// The page constructors here keep only the view and ignore the context, services and
        /// options that DevExpress pages work with.
        /// </summary>
        public ChooseConnectionPage(IChooseConnectionPageView view, IWizardRunnerContext context, IConnectionStorageService connectionStorageService, SqlWizardOptions options, SensitiveInfoSavingBehavior databaseCredentialsSavingBehavior) : base(view) { }
        protected virtual Type ConfigureConnectionPropertiesPage => null;
    }

    public class ConnectionPropertiesPage<TModel> : WizardPageBase<IConnectionPropertiesPageView, TModel> where TModel : class
    {
        public ConnectionPropertiesPage(IConnectionPropertiesPageView view, IWizardRunnerContext context, IConnectionStorageService connectionStorageService, SqlWizardOptions options, SensitiveInfoSavingBehavior databaseCredentialsSavingBehavior, List<ProviderLookupItem> dataProviders) : base(view) { }
        protected virtual IExceptionHandler ExceptionHandler => null;
        protected virtual bool OpenConnection(SqlDataConnection connection) => false;
    }

    public class ChooseFilePage<TModel> : WizardPageBase<IChooseFilePageView, TModel> where TModel : class
    {
        public ChooseFilePage(IChooseFilePageView view, IWizardRunnerContext context, IDataDirectoryPatchingService dataDirectoryPatchingService) : base(view) { }
    }

    public class ConfigureExcelFileColumnsPage<TModel> : WizardPageBase<IConfigureExcelFileColumnsPageView, TModel> where TModel : class
    {
        public ConfigureExcelFileColumnsPage(IConfigureExcelFileColumnsPageView view, IWizardRunnerContext context, IDataDirectoryPatchingService dataDirectoryPatchingService) : base(view) { }
    }

    public class ConfigureSqlParametersPage<TModel> : WizardPageBase<IConfigureParametersPageView, TModel> where TModel : class
    {
        public ConfigureSqlParametersPage(IConfigureParametersPageView view, IWizardRunnerContext context, IParameterService parameterService, IDBSchemaProviderEx dbSchemaProviderEx, ICustomQueryValidator validator, SqlWizardOptions options) : base(view) { }
    }

    public class MultiQueryConfigureParametersPage<TModel> : WizardPageBase<IMultiQueryConfigureParametersPageView, TModel> where TModel : class
    {
        public MultiQueryConfigureParametersPage(IMultiQueryConfigureParametersPageView view, IParameterService parameterService, IServiceProvider serviceProvider, IDBSchemaProviderEx dbSchemaProviderEx, ICustomQueryValidator customQueryValidator, IWizardRunnerContext context, SqlWizardOptions options) : base(view) { }
        public MultiQueryConfigureParametersPage(IMultiQueryConfigureParametersPageView view, IParameterService parameterService, IDBSchemaProviderEx dbSchemaProviderEx, IResultSchemaProvider resultSchemaProvider, ICustomQueryValidator customQueryValidator, IWizardRunnerContext context, SqlWizardOptions options) : base(view) { }
        public MultiQueryConfigureParametersPage(IMultiQueryConfigureParametersPageView view, IParameterService parameterService, IServiceProvider serviceProvider, IDBSchemaProviderEx dbSchemaProviderEx, IResultSchemaProvider resultSchemaProvider, ICustomQueryValidator customQueryValidator, IWizardRunnerContext context, SqlWizardOptions options) : base(view) { }
    }

    public class MultiFederatedQueryConfigurePage<TModel> : WizardPageBase<IMultiFederatedQueryConfigurePageView, TModel> where TModel : class
    {
        public MultiFederatedQueryConfigurePage(IFederatedDataSourceProvider dataSourcesProvider, IMultiFederatedQueryConfigurePageView view, IWizardRunnerContext context) : base(view) { }
    }
}
