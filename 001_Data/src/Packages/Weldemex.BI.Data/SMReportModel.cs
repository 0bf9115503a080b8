/*
 * Wraps one instance of each DevExpress wizard data-source model (SQL, Entity Framework, object,
 * Excel, JSON, XPO object and federation) behind a single object that implements all of their
 * interfaces, so one model can pass through the data-source wizard whatever kind of source is
 * chosen. DataSourceType selects which inner model the shared members read and write: connection
 * name, connection, schema and equality. Members that belong to only one interface forward to that
 * inner model regardless of DataSourceType. The model can be built empty, built from a DataSource
 * through FillModel, or copied through Clone, which copies each inner model with its copy
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DevExpress.DataAccess;
using DevExpress.DataAccess.Json;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.Wizard.Model;
using DevExpress.DataAccess.Wizard.Services;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;
using DevExpress.Data.Entity;
using DevExpress.DataAccess.DataFederation;
using DevExpress.DataAccess.EntityFramework;
using DevExpress.DataAccess.Excel;
using DevExpress.DataAccess.ObjectBinding;
using DevExpress.Entity.ProjectModel;
using System.ComponentModel;
namespace Weldemex.BI.Data {
    public class SmReportModel : IDataSourceModel, ISqlDataSourceModel, ISqlDataConnectionModel, IDataComponentModelWithConnection, IEFDataSourceModel, IObjectDataSourceModel, IExcelDataSourceModel, IJsonDataSourceModel, IXPObjectSourceModel, IFederationDataSourceModel {
        public SmReportModel() {

        }

       /// <summary>
       /// A null argument returns early and leaves the defaults: a null DataSource, DataSourceType
       /// Xpo and the empty inner models from the field initializers.
       /// </summary>
       public SmReportModel(DataSource dataSourceObj) {
           if (dataSourceObj == null) return;

            DataSource = dataSourceObj;
            this.FillModel(dataSourceObj);
        }

        public DataSource DataSource { get; set; }
        public string DataSourceName { get; set; }

        /// <summary>
        /// Default for models built without a DataSource; with Xpo selected, the shared members
        /// route to sqlDataSourceModel.
        /// </summary>
        public DataSourceType DataSourceType { get; set; } = DataSourceType.Xpo;

        /// <summary>
        /// The seven inner models are readonly and each is created here; only the copy constructor
        /// replaces them, with copies of another model's instances.
        /// </summary>
        public readonly SqlDataSourceModel sqlDataSourceModel = new();

        public readonly EFDataSourceModel efDataSourceModel = new();

        public readonly ObjectDataSourceModel objectDataSourceModel = new();

        public readonly ExcelDataSourceModel excelDataSourceModel = new();

        public readonly JsonDataSourceModel jsonDataSourceModel = new();

        public readonly XPObjectSourceModel xpObjectSourceModel = new();

        public readonly FederationDataSourceModel federationDataSourceModel = new();

        /// <summary>
        /// Field initializers still run before this body, so each freshly created inner model is
        /// immediately replaced by a new instance built from the other model's one; the clone does
        /// not hold the source's inner model objects.
        /// </summary>
        protected SmReportModel(SmReportModel other) {
            this.sqlDataSourceModel = new SqlDataSourceModel(other.sqlDataSourceModel);
            this.efDataSourceModel = new EFDataSourceModel(other.efDataSourceModel);
            this.objectDataSourceModel = new ObjectDataSourceModel(other.objectDataSourceModel);
            this.excelDataSourceModel = new ExcelDataSourceModel(other.excelDataSourceModel);
            this.jsonDataSourceModel = new JsonDataSourceModel(other.jsonDataSourceModel);
            this.xpObjectSourceModel = new XPObjectSourceModel(other.xpObjectSourceModel);
            this.federationDataSourceModel = new FederationDataSourceModel(other.federationDataSourceModel);
            this.DataSourceType = other.DataSourceType;
            this.DataSourceName = other.DataSourceName;
            // DataSource is assigned directly rather than through a copy constructor, and
            // CloneCounter is not carried over, so every new clone starts at 0.
            DataSource = other.DataSource;
            // RestoreQueriesSchemas runs only when a DataSource is present; a copy of a model
            // built without a source skips it.
            if (DataSource != null) this.RestoreQueriesSchemas();
        }
        
        public int CloneCounter { get; set; }



        /// <summary>
        /// Increments the counter on the instance being cloned, then returns a new model from the
        /// protected copy constructor. Example: calling Clone twice on A leaves A.CloneCounter at
        /// 2, while each returned copy has 0.
        /// </summary>
        public virtual object Clone() {
            this.CloneCounter++;
            return new SmReportModel(this);
        }

        /// <summary>
        /// Equal when the other object is an SmReportModel, DataSourceName matches ignoring case,
        /// DataSourceType matches, and the inner model that type selects is equal; the other six
        /// inner models are not compared. Any type not named in the chain falls through to the
        /// federation model. Example: "Sales" and "SALES", both of type Json with equal JSON
        /// models, are equal even if their Excel models differ.
        /// </summary>
        public override bool Equals(object obj) {
            SmReportModel dataSourceModel = obj as SmReportModel;
            return dataSourceModel != null && string.Equals(this.DataSourceName, dataSourceModel.DataSourceName, StringComparison.OrdinalIgnoreCase) &&
                this.DataSourceType == dataSourceModel.DataSourceType && (DataSourceType == DataSourceType.Xpo ? this.sqlDataSourceModel.Equals(dataSourceModel.sqlDataSourceModel) :
                DataSourceType == DataSourceType.Entity ? this.efDataSourceModel.Equals(dataSourceModel.efDataSourceModel) :
                DataSourceType == DataSourceType.Object ? this.objectDataSourceModel.Equals(dataSourceModel.objectDataSourceModel) :
                DataSourceType == DataSourceType.Excel ? this.excelDataSourceModel.Equals(dataSourceModel.excelDataSourceModel) :
                DataSourceType == DataSourceType.Json ? this.jsonDataSourceModel.Equals(dataSourceModel.jsonDataSourceModel) :
                DataSourceType == DataSourceType.XPObject ? this.xpObjectSourceModel.Equals(dataSourceModel.xpObjectSourceModel) : this.federationDataSourceModel.Equals(dataSourceModel.federationDataSourceModel));
        }

        /// <summary>
        /// A constant hash stays consistent with Equals, which compares mutable properties, but
        /// every model lands in the same bucket of a dictionary or hash set.
        /// </summary>
        public override int GetHashCode() {
            return 0;
        }

        /// <summary>
        /// The explicit ISqlDataSourceModel members always forward to sqlDataSourceModel, whatever
        /// DataSourceType is set.
        /// </summary>
        SqlQuery ISqlDataSourceModel.Query {
            get { return this.sqlDataSourceModel.Query; }
            set { this.sqlDataSourceModel.Query = value; }
        }

        string ISqlDataSourceModel.SqlQueryText {
            get { return this.sqlDataSourceModel.SqlQueryText; }
            set { this.sqlDataSourceModel.SqlQueryText = value; }
        }

        /// <summary>
        /// Through the interface, Queries and Relations return the SQL model's lists, while this
        /// class's public Queries and Relations return the federation model's lists, so the result
        /// depends on the static type used to reach them.
        /// </summary>
        List<CheckItem<SqlQuery>> ISqlDataSourceModel.Queries {
            get { return this.sqlDataSourceModel.Queries; }
        }

        List<MasterDetailInfo> ISqlDataSourceModel.Relations {
            get { return this.sqlDataSourceModel.Relations; }
        }

        /// <summary>
        /// Only Xpo and XPObject carry a SqlDataConnection; for every other type the getter returns
        /// null and the setter drops the value.
        /// </summary>
        SqlDataConnection ISqlDataConnectionModel.DataConnection {
            get {
                if (this.DataSourceType == DataSourceType.Xpo) {
                    return this.sqlDataSourceModel.DataConnection;
                }
                return this.DataSourceType == DataSourceType.XPObject ? xpObjectSourceModel.DataConnection : null;
            }
            set {
                if (this.DataSourceType == DataSourceType.Xpo) {
                    this.sqlDataSourceModel.DataConnection = value;
                }
                else if (this.DataSourceType == DataSourceType.XPObject) {
                    this.xpObjectSourceModel.DataConnection = value;
                }
            }
        }

        /// <summary>
        /// Backs IDataComponentModelWithConnection.ConnectionName; only Xpo, Entity, XPObject and
        /// Json store a name. For Object, Excel or federation the getter returns string.Empty and
        /// the setter discards the value.
        /// </summary>
        protected virtual string ConnectionName {
            get {
                if (this.DataSourceType == DataSourceType.Xpo) {
                    return this.sqlDataSourceModel.ConnectionName;
                }
                if (this.DataSourceType == DataSourceType.Entity) {
                    return this.efDataSourceModel.ConnectionName;
                }
                if (this.DataSourceType == DataSourceType.XPObject) {
                    return this.xpObjectSourceModel.ConnectionName;
                }
                return this.DataSourceType == DataSourceType.Json ? this.jsonDataSourceModel.ConnectionName : string.Empty;
            }
            set {
                if (this.DataSourceType == DataSourceType.Xpo) {
                    this.sqlDataSourceModel.ConnectionName = value;
                }
                else if (this.DataSourceType == DataSourceType.Entity) {
                    this.efDataSourceModel.ConnectionName = value;
                }
                else if (this.DataSourceType == DataSourceType.XPObject) {
                    this.xpObjectSourceModel.ConnectionName = value;
                }
                else if (this.DataSourceType == DataSourceType.Json) {
                    this.jsonDataSourceModel.ConnectionName = value;
                }
            }
        }

        /// <summary>
        /// Returns the connection of the inner model that the current type selects, or null for
        /// Object, Excel and federation, which have none here.
        /// </summary>
        protected virtual IDataConnection DataConnection {
            get {
                if (this.DataSourceType == DataSourceType.Xpo) {
                    return sqlDataSourceModel.DataConnection;
                }
                if (this.DataSourceType == DataSourceType.XPObject) {
                    return xpObjectSourceModel.DataConnection;
                }
                if (this.DataSourceType == DataSourceType.Entity) {
                    return this.efDataSourceModel.DataConnection;
                }
                if (this.DataSourceType == DataSourceType.Json) {
                    return this.jsonDataSourceModel.DataConnection;
                }
                return null;
            }
            // The value must be the connection class the current type expects: SqlDataConnection
            // for Xpo and XPObject, EFDataConnection for Entity, JsonDataConnection for Json. Any
            // other class makes the cast throw InvalidCastException, null passes every cast, and
            // the remaining types ignore the value.
            set {
                if (this.DataSourceType == DataSourceType.Xpo) {
                    this.sqlDataSourceModel.DataConnection = (SqlDataConnection)value;
                }
                else if (this.DataSourceType == DataSourceType.XPObject) {
                    this.xpObjectSourceModel.DataConnection = (SqlDataConnection)value;
                }
                else if (this.DataSourceType == DataSourceType.Entity) {
                    this.efDataSourceModel.DataConnection = (EFDataConnection)value;
                }
                else if (this.DataSourceType == DataSourceType.Json) {
                    this.jsonDataSourceModel.DataConnection = (JsonDataConnection)value;
                }
            }
        }

        /// <summary>
        /// Unlike the other shared members, this always reads and writes the SQL model's setting,
        /// independent of DataSourceType.
        /// </summary>
        protected virtual SaveConnectionMethod ShouldSaveConnection {
            get {
                return this.sqlDataSourceModel.ShouldSaveConnection;
            }
            set {
                this.sqlDataSourceModel.ShouldSaveConnection = value;
            }
        }

        /// <summary>
        /// These explicit members expose the type-routed protected properties above through
        /// IDataComponentModelWithConnection, so a subclass that overrides those virtual properties
        /// changes what this interface sees.
        /// </summary>
        string IDataComponentModelWithConnection.ConnectionName {
            get { return this.ConnectionName; }
            set { this.ConnectionName = value; }
        }

        IDataConnection IDataComponentModelWithConnection.DataConnection {
            get { return this.DataConnection; }
            set { this.DataConnection = value; }
        }

        SaveConnectionMethod IDataComponentModelWithConnection.ShouldSaveConnection {
            get { return this.ShouldSaveConnection; }
            set { this.ShouldSaveConnection = value; }
        }

        /// <summary>
        /// Only three types have their own branch, Xpo, Entity and Object; every other type,
        /// including Json, XPObject and federation, reads and writes the Excel model's schema.
        /// Example: with DataSourceType set to Json, setting DataSchema stores the value in
        /// excelDataSourceModel.
        /// </summary>
        public object DataSchema {
            get {
                if (this.DataSourceType == DataSourceType.Xpo) {
                    return this.sqlDataSourceModel.DataSchema;
                }
                if (this.DataSourceType == DataSourceType.Entity) {
                    return this.efDataSourceModel.DataSchema;
                }
                return this.DataSourceType == DataSourceType.Object ? this.objectDataSourceModel.DataSchema : this.excelDataSourceModel.DataSchema;
            }
            set {
                if (this.DataSourceType == DataSourceType.Xpo) {
                    this.sqlDataSourceModel.DataSchema = value;
                }
                else if (this.DataSourceType == DataSourceType.Entity) {
                    this.efDataSourceModel.DataSchema = value;
                }
                else if (this.DataSourceType == DataSourceType.Object) {
                    this.objectDataSourceModel.DataSchema = value;
                }
                else {
                    this.excelDataSourceModel.DataSchema = value;
                }
            }
        }

        /// <summary>
        /// Forwards straight to efDataSourceModel without checking DataSourceType, unlike the
        /// type-routed DataConnection above.
        /// </summary>
        EFDataConnection IEFDataSourceModel.DataConnection {
            get { return this.efDataSourceModel.DataConnection; }
            set { this.efDataSourceModel.DataConnection = value; }
        }

        IEntityFrameworkModelHelper IEFDataSourceModel.ModelHelper { 
            get { return this.efDataSourceModel.ModelHelper; }
            set { this.efDataSourceModel.ModelHelper = value; }
        }

        EFConnectionParameters IEFDataSourceModel.ConnectionParameters {
            get { return this.efDataSourceModel.ConnectionParameters; }
            set { this.efDataSourceModel.ConnectionParameters = value; }
        }

        DataConnectionLocation IEFDataSourceModel.ConnectionStringLocation {
            get { return this.efDataSourceModel.ConnectionStringLocation; }
            set { this.efDataSourceModel.ConnectionStringLocation = value; }
        }

        /// <summary>
        /// Each public member from here on forwards to one fixed inner model (EF, object, Excel,
        /// JSON, XPO object or federation) and never checks DataSourceType.
        /// </summary>
        public EFStoredProcedureInfo[] StoredProceduresInfo {
            get { return this.efDataSourceModel.StoredProceduresInfo; }
            set { this.efDataSourceModel.StoredProceduresInfo = value; }
        }

        public DBSetFilter[] Filters {
            get { return this.efDataSourceModel.Filters; }
            set { this.efDataSourceModel.Filters = value; }
        }

        public string DataMember {
            get { return this.efDataSourceModel.DataMember; }
            set { this.efDataSourceModel.DataMember = value; }
        }

        public IDXAssemblyInfo Assembly {
            get { return this.objectDataSourceModel.Assembly; }
            set { this.objectDataSourceModel.Assembly = value; }
        }

        public IDXTypeInfo ObjectType {
            get { return this.objectDataSourceModel.ObjectType; }
            set { this.objectDataSourceModel.ObjectType = value; }
        }

        public ObjectMember ObjectMember {
            get { return this.objectDataSourceModel.ObjectMember; }
            set { this.objectDataSourceModel.ObjectMember = value; }
        }

        public Parameter[] MemberParameters {
            get { return this.objectDataSourceModel.MemberParameters; }
            set { this.objectDataSourceModel.MemberParameters = value; }
        }

        public ConstructorInfo ObjectConstructor {
            get { return this.objectDataSourceModel.ObjectConstructor; }
            set { this.objectDataSourceModel.ObjectConstructor = value; }
        }

        public Parameter[] CtorParameters {
            get { return this.objectDataSourceModel.CtorParameters; }
            set { this.objectDataSourceModel.CtorParameters = value; }
        }

        public ShowAllState ShowAllState {
            get { return this.objectDataSourceModel.ShowAllState; }
            set { this.objectDataSourceModel.ShowAllState = value; }
        }

        public bool ShouldSavePassword {
            get { return this.excelDataSourceModel.ShouldSavePassword; }
            set { this.excelDataSourceModel.ShouldSavePassword = value; }
        }

        public ExcelSourceOptionsBase SourceOptions {
            get { return this.excelDataSourceModel.SourceOptions; }
            set { this.excelDataSourceModel.SourceOptions = value; }
        }

        public string FileName {
            get { return this.excelDataSourceModel.FileName; }
            set { this.excelDataSourceModel.FileName = value; }
        }

        public DevExpress.DataAccess.Excel.FieldInfo[] Schema {
            get { return this.excelDataSourceModel.Schema; }
            set { this.excelDataSourceModel.Schema = value; }
        }

        public JsonSchemaNode JsonSchema {
            get { return this.jsonDataSourceModel.JsonSchema; }
            set {
                JsonSchemaNode jsonSchema = value; 
                this.jsonDataSourceModel.JsonSchema = jsonSchema;
            }
        }

        JsonDataConnection IJsonDataSourceModel.DataConnection {
            get { return this.jsonDataSourceModel.DataConnection; }
            set { this.jsonDataSourceModel.DataConnection = value; }
        }

        /// <summary>
        /// Hidden from IntelliSense; the getter yields null when the JSON model has no connection,
        /// because the ?. chain stops at the first null.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public JsonSourceBase JsonSource {
            get { return jsonDataSourceModel?.DataConnection?.GetJsonSource(); }
            // Assigns through the type-routed DataConnection property, so the new
            // JsonDataConnection is stored only when DataSourceType is Json; under any other type
            // the wrapped source is discarded.
            set { DataConnection = new JsonDataConnection(value); }
        }

        public string RootElement {
            get { return jsonDataSourceModel?.RootElement; }
            set { if (jsonDataSourceModel != null) jsonDataSourceModel.RootElement = value; }
        }

        public Type EntityType {
            get { return this.xpObjectSourceModel.EntityType; }
            set { this.xpObjectSourceModel.EntityType = value; }
        }

        public string FilterString {
            get { return this.xpObjectSourceModel.FilterString; }
            set { this.xpObjectSourceModel.FilterString = value; }
        }

        /// <summary>
        /// Returns the federation model's list; code holding this object as ISqlDataSourceModel
        /// gets the SQL model's Queries instead.
        /// </summary>
        public List<CheckItem<QueryNode>> Queries {
            get { return this.federationDataSourceModel.Queries; }
        }

        public QueryNode Query {
            get { return this.federationDataSourceModel.Query; }
            set { this.federationDataSourceModel.Query = value; }
        }

        public List<FederationMasterDetailInfo> Relations {
            get { return this.federationDataSourceModel.Relations; }
        }
    }
}
