// Stand-in for DevExpress Reporting, Printing, XPO, Scheduler and Spreadsheet API v20.2 (not served here): types and members the project uses; they do nothing,
// except XtraReport's exports and SaveLayoutToXml, which write the report's stored layout (no rendering).
using System;
using System.Collections.Generic;
using System.IO;
using DevExpress.Data.Entity;
using DevExpress.Data.WizardFramework;
using DevExpress.DataAccess.DataFederation;
using DevExpress.DataAccess.EntityFramework;
using DevExpress.DataAccess.Excel;
using DevExpress.DataAccess.Json;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.Wizard;
using DevExpress.DataAccess.Wizard.Model;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.Entity.ProjectModel;
using DevExpress.XtraReports.Wizards.Templates;
using DevExpress.XtraReports.Wizards.Views;

namespace DevExpress.XtraReports.UI
{
    public class XtraReport : XRControl, IDisposable
    {
        public object DataSource { get; set; }
        public string DataMember { get; set; }
        // Nothing is rendered: a report keeps the layout it was loaded from, and every export writes that layout to the file.
        private byte[] layout = new byte[0];
        public void SaveLayoutToXml(Stream stream) => stream.Write(layout, 0, layout.Length);
        public void LoadLayoutFromXml(Stream stream, bool loadState) { var copy = new MemoryStream(); stream.CopyTo(copy); layout = copy.ToArray(); }
        /// <summary>
        /// The real CreateDocument builds the report's pages from its data source; here no pages
        /// are built.
        /// </summary>
        public void CreateDocument(bool buildPagesInBackground) { }
        /// <summary>
        /// Unlike the real FromXmlStream, which parses the XML into report bands and controls, this
        /// stub parses nothing. It keeps the stream's bytes as they are, whatever they hold, and
        /// loadState has no effect.
        /// </summary>
        public static XtraReport FromXmlStream(Stream stream, bool loadState) { var report = new XtraReport(); report.LoadLayoutFromXml(stream, loadState); return report; }
        public List<object> ComponentStorage { get; } = new List<object>();
        public void ExportToXls(string path) => File.WriteAllBytes(path, layout);
        public void ExportToXlsx(string path) => File.WriteAllBytes(path, layout);
        public void ExportToPdf(string path) => File.WriteAllBytes(path, layout);
        public void ExportToCsv(string path) => File.WriteAllBytes(path, layout);
        public void ExportToHtml(string path) => File.WriteAllBytes(path, layout);
        /// <summary>
        /// The options are ignored: the real export writes an image in the chosen format and
        /// resolution, while this one writes the stored layout bytes.
        /// </summary>
        public void ExportToImage(string path, DevExpress.XtraPrinting.ImageExportOptions options = null) => File.WriteAllBytes(path, layout);
        public void Dispose() { }
    }
}

namespace DevExpress.XtraReports.Wizards
{
    public enum ReportType { Empty, Standard, Label, Template, CrossTab, Vertical }

    public class XtraReportModel : IDataSourceModel
    {
        public string DataSourceName { get; set; }
        public DataSourceType DataSourceType { get; set; }
        public string ConnectionName { get; set; }
        public IDataConnection DataConnection { get; set; }
        public SaveConnectionMethod ShouldSaveConnection { get; set; }
        public SqlQuery Query { get; set; }
        public string SqlQueryText { get; set; }
        public List<CheckItem<SqlQuery>> Queries { get; } = new List<CheckItem<SqlQuery>>();
        public List<MasterDetailInfo> Relations { get; } = new List<MasterDetailInfo>();
        public object DataSchema { get; set; }
        public IEntityFrameworkModelHelper ModelHelper { get; set; }
        public EFConnectionParameters ConnectionParameters { get; set; }
        public DataConnectionLocation ConnectionStringLocation { get; set; }
        public string FileName { get; set; }
        public FieldInfo[] Schema { get; set; }
        public ExcelSourceOptionsBase SourceOptions { get; set; }
        public JsonSchemaNode JsonSchema { get; set; }
        public string RootElement { get; set; }
        public JsonSourceBase JsonSource { get; set; }
        /// <summary>
        /// These explicit members always return null and drop what is assigned to them. Code
        /// reaching the model through these interfaces sees no connection, queries or relations.
        /// </summary>
        SqlDataConnection ISqlDataConnectionModel.DataConnection { get => null; set { } }
        EFDataConnection IEFDataSourceModel.DataConnection { get => null; set { } }
        JsonDataConnection IJsonDataSourceModel.DataConnection { get => null; set { } }
        List<CheckItem<QueryNode>> IFederationDataSourceModel.Queries => null;
        QueryNode IFederationDataSourceModel.Query { get => null; set { } }
        List<FederationMasterDetailInfo> IFederationDataSourceModel.Relations => null;
    }

    public class ReportWizardSettings { public List<ReportType> ReportTypes { get; } = new List<ReportType>(); }
}

namespace DevExpress.XtraReports.Wizards.Templates { public interface ITemplateStorage { } }

namespace DevExpress.XtraReports.Wizards.Views
{
    public interface IChooseReportTypePageView { DevExpress.XtraReports.Wizards.ReportType ReportType { get; } }
    public interface IChooseReportTemplatePageView { }
}

namespace DevExpress.XtraReports.Wizards.Presenters
{
    public class MasterDetailSelectDataMembersPage<TModel> where TModel : class { }
    public class SelectLabelTypePage<TModel> where TModel : class { }
    public class ConfigureCrossTabPage<TModel> where TModel : class { }

    public class ChooseReportTypePage<TModel> : WizardPageBase<IChooseReportTypePageView, TModel> where TModel : class
    {
        public ChooseReportTypePage(IChooseReportTypePageView view, IConnectionStorageService connectionStorageService, DataSourceTypes dataSourceTypes, IWizardRunnerContext context, ISolutionTypesProvider solutionTypesProvider) : base(view) { }
    }

    public class ChooseReportTemplatePage<TModel> : WizardPageBase<IChooseReportTemplatePageView, TModel> where TModel : class
    {
        public ChooseReportTemplatePage(IChooseReportTemplatePageView view, ITemplateStorage templateStorage, IConnectionStorageService connectionStorageService, DataSourceTypes dataSourceTypes, IWizardRunnerContext context, ISolutionTypesProvider solutionTypesProvider) : base(view) { }
    }
}

namespace DevExpress.XtraPrinting
{
    public enum TextExportMode { Value, Text }
    public enum PageNumberKind { Number, NumberOfTotal }

    public class XlsxExportOptions
    {
        public XlsxExportOptions(TextExportMode textExportMode, bool showGridLines, bool exportHyperlinks, bool fitToPrintedPageWidth) { }
    }

    // Format takes a System.Drawing.Imaging.ImageFormat.
    public class ImageExportOptions
    {
        public object Format { get; set; }
        public int Resolution { get; set; }
    }

    public class PrintingDocument { public int AutoFitToPagesWidth { get; set; } }

    public class PrintingSystemBase
    {
        public static string UserName { get; set; }
        public PrintingDocument PrintingDocument { get; } = new PrintingDocument();
    }
}

namespace DevExpress.XtraPrinting.Native { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraEditors.Filtering { public interface IFilterParameter { } }
namespace DevExpress.Xpo { [AttributeUsage(AttributeTargets.Property)] public class KeyAttribute : Attribute { } }
namespace DevExpress.Xpo.DB { internal static class NamespaceAnchor { } }

namespace DevExpress.XtraScheduler
{
    [Flags]
    public enum WeekDays { None = 0, Sunday = 1, Monday = 2, Tuesday = 4, Wednesday = 8, Thursday = 16, Friday = 32, Saturday = 64, WeekendDays = Sunday | Saturday, WorkDays = Monday | Tuesday | Wednesday | Thursday | Friday, EveryDay = WeekendDays | WorkDays }
}

namespace DevExpress.Spreadsheet
{
    public enum DocumentFormat { Undefined, Xlsx, Xls, Csv }
    public interface IWorkbook { WorksheetCollection Worksheets { get; } }
}

namespace DevExpress.XtraSpreadsheet.Model { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraSpreadsheet.Export { public class HtmlDocumentExporterOptions { } }
