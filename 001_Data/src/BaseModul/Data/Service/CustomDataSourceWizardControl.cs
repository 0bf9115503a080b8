/*
 * Tailors the DevExpress data source and report wizards. BIDataSourceWizardControl maps wizard
 * service interfaces to custom types, sets the SQL wizard options and builds the SmReportModel
 * that the wizard edits. That model is either wrapped around an existing source, looked up by Id
 * once the provider's list has been filled, or left empty. DataSourceWizardCustomizationService,
 * named in that registry, uses the model to choose the start page and then swaps in custom page
 * presenters, narrows the database providers and source types, and turns off analytics.
 * ReportWizardCustomizationService reuses those steps for the report wizard, builds data
 * components through DataComponentCreator and removes vertical reports.
 */
namespace Weldemex.BI.Data
{
    using DevExpress.DataAccess.DataFederation;
    using DevExpress.DataAccess.UI.Wizard;
    using DevExpress.DataAccess.Wizard;
    using DevExpress.DataAccess.Wizard.Model;
    using DevExpress.DataAccess.Wizard.Presenters;
    using DevExpress.DataAccess.Wizard.Services;
    using DevExpress.DataAccess.Wizard.Views;
    using DevExpress.Utils.IoC;
    using DevExpress.Xpf.DataAccess.DataSourceWizard;
    using DevExpress.XtraReports.UI;
    using DevExpress.XtraReports.Wizards;
    using Weldemex.BI.Data.Helper;
    using Weldemex.BI.Data.Presenters;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    internal class BIDataSourceWizardControl : DataSourceWizardControl
    {
        public BIDataSourceWizardControl(Weldemex.BI.Data.Model.DataSource dataSourceObj)
        {
            // Each TypeEntry tells the wizard to use the given concrete type wherever that service
            // interface is requested.
            this.ServicesRegistry = new ObservableCollection<EntryBase> { 
                new TypeEntry { ServiceType = typeof(IDataSourceWizardCustomizationService), ConcreteType = typeof(Weldemex.BI.Data.DataSourceWizardCustomizationService) }, 
                new TypeEntry { ServiceType = typeof(IConnectionStorageService), ConcreteType = typeof(Weldemex.BI.Data.DataSourceWizardConnectionStringsProvider) }, 
                new TypeEntry { ServiceType = typeof(IFederatedDataSourceProvider), ConcreteType = typeof(Weldemex.BI.Data.FederatedDataSourceProvider) }, 
                new TypeEntry { ServiceType = typeof(IParameterService), ConcreteType = typeof(Weldemex.BI.Data.DataSourceWizardParameterService) } 
            };
            this.DataSourceWizardSettings = new DataSourceWizardSettings();
            this.DataSourceWizardSettings.SqlWizardSettings.EnableCustomSql = true;
            this.DataSourceWizardSettings.SqlWizardSettings.QueryBuilderLight = true;
            // Users are asked each time whether database credentials should be saved with the data
            // source.
            this.DataSourceWizardSettings.SqlWizardSettings.DatabaseCredentialsSavingBehavior = SensitiveInfoSavingBehavior.Prompt;

            // Must run before the lookup below, which reads
            // FederatedDataSourceProvider.DataSources.
            FederatedDataSourceProvider.SetDataSources();

            if (dataSourceObj != null)
            {
                // Single throws unless exactly one source has this Id, so an unknown or duplicated
                // Id stops construction.
                var dataSource = FederatedDataSourceProvider.DataSources.Single(s => s.Id == dataSourceObj.Id);
                var federal =    dataSource.DataSourceObj as FederationDataSource;
                if (federal != null)
                {
                    // Only federation sources are handed the provider's List, through
                    // ReadDataSources, before the model is built.
                    federal.ReadDataSources(FederatedDataSourceProvider.List);
                }
                this.SmReportModel = new SmReportModel(dataSource);

            }
            else
            {
                this.SmReportModel = new SmReportModel();
            }
        }

        /// <summary>
        /// Adds no registrations of its own; all customisation happens in the registered services.
        /// </summary>
        protected override void RegisterDependencies(ViewModelSourceIntegrityContainer container)
        {
            base.RegisterDependencies(container);
        }

        public SmReportModel SmReportModel { get; private set; }

        /// <summary>
        /// Both this property and CreateDefaultWizardModel return the same instance, so the wizard
        /// works on the model built in the constructor.
        /// </summary>
        protected override IDataSourceModel DataSourceModelBase => this.SmReportModel;

        protected override IDataSourceModel CreateDefaultWizardModel()
        {
            return this.SmReportModel;
        }
    }

    public class DataSourceWizardCustomizationService : DevExpress.Xpf.DataAccess.DataSourceWizard.IDataSourceWizardCustomizationService
    {
        public virtual void CustomizeDataSourceWizard(DataSourceWizardCustomizationModel customization, ViewModelSourceIntegrityContainer container)
        {            
            // The cast yields null for any other model type, and then the start-page step is
            // skipped.
            SmReportModel sqlDataSourceModel = customization.Model as SmReportModel;
            // The start page changes only when editing an existing source and the wizard would
            // otherwise open on the type-selection page. A new source keeps the normal flow.
            if (sqlDataSourceModel != null && sqlDataSourceModel.DataSource != null && customization.StartPage == typeof(ChooseDataSourceTypePage<IDataSourceModel>))
            {
                if (sqlDataSourceModel.DataSource.DataSourceObj is DevExpress.DataAccess.Sql.SqlDataSource)
                {
                    customization.StartPage = typeof(ConnectionPropertiesPage<IDataSourceModel>);
                }
                else if (sqlDataSourceModel.DataSource.DataSourceObj is DevExpress.DataAccess.Excel.ExcelDataSource)
                {
                    customization.StartPage = typeof(ChooseFilePage<IDataSourceModel>);
                }
                else if (sqlDataSourceModel.DataSource.DataSourceObj is DevExpress.DataAccess.Json.JsonDataSource)
                {
                    customization.StartPage = typeof(ChooseJsonSourcePage<IDataSourceModel>);
                }
                else if (sqlDataSourceModel.DataSource.DataSourceObj is DevExpress.DataAccess.DataFederation.FederationDataSource)
                {
                    customization.StartPage = typeof(MultiFederatedQueryConfigurePage<IDataSourceModel>);
                }
                else
                {
                    // Any other data source type aborts the customisation with
                    // NotSupportedException before any registration is made.
                    throw new NotSupportedException();
                }
            }

            // From here on, everything runs whether or not the start page was changed.
            DataSourceTypes(container);
            // Each RegisterType below maps a stock page type to a custom subclass, so the wizard
            // builds the custom presenter wherever it needs that page.
            container.RegisterType<ChooseFilePage<IDataSourceModel>, CustomChooseFilePage>();
            container.RegisterViewModel<IChooseFilePageView, CustomChooseFilePageView>();

            container.RegisterType<MultiFederatedQueryConfigurePage<IDataSourceModel>, Weldemex.BI.Data.Presenters.CustomMultiFederatedQueryConfigurePage<IDataSourceModel>>();
            container.RegisterType<DevExpress.DataAccess.Wizard.Presenters.ConnectionPropertiesPage<DevExpress.DataAccess.Wizard.Model.ISqlDataSourceModel>, CustomConnectionPropertiesPage<DevExpress.DataAccess.Wizard.Model.ISqlDataSourceModel>>();
            container.RegisterType<DevExpress.Xpf.DataAccess.DataSourceWizard.ConnectionPropertiesPage, Weldemex.BI.Data.Presenters.CustomConnectionPropertiesPage>();
            container.RegisterType<DevExpress.DataAccess.Wizard.Presenters.ChooseConnectionPage<DevExpress.DataAccess.Wizard.Model.ISqlDataSourceModel>, Weldemex.BI.Data.Presenters.CustomChooseConnectionPage<DevExpress.DataAccess.Wizard.Model.ISqlDataSourceModel>>();
            container.RegisterType<MultiQueryConfigureParametersPage<IDataSourceModel>, CustomMultiQueryConfigureParametersPage<IDataSourceModel>>();
            container.RegisterType<ConfigureSqlParametersPage<IDataSourceModel>, CustomConfigureSqlParametersPage<IDataSourceModel>>();
            List<ProviderLookupItem> providerLookup = container.Resolve<List<ProviderLookupItem>>();
            List<string> enabledDatabaseProviders = new List<string> { "Oracle", "Firebird", "MySql", "Postgres", "SQLite", "InMemorySetFull" };
            // Keeps only the listed provider keys. MSSqlServer is not among them, so the stock SQL
            // Server entry is dropped and replaced by the one inserted next.
            providerLookup.RemoveAll(x => !enabledDatabaseProviders.Contains(x.ProviderKey));
            // Index 0 puts SQL Server first in the provider list and backs it with
            // CustomMsSqlServerStrategy.
            providerLookup.Insert(0, new ProviderLookupItem("MSSqlServer", "Microsoft SQL Server", new CustomMsSqlServerStrategy()));
            SqlWizardOptions options = container.Resolve<SqlWizardOptions>();
            // SqlWizardOptions is a flags enum held in a local copy. Clearing the bit alone would
            // not reach the container, so the factory below re-registers the changed value.
            if (options.HasFlag(SqlWizardOptions.EnableGoogleAnalytics))
                options &= ~SqlWizardOptions.EnableGoogleAnalytics;
            container.RegisterFactory<SqlWizardOptions>(() => options);
        }

        /// <summary>
        /// Never creates a data source itself. It returns false with both outputs null, after
        /// clearing an Xpo model's queries.
        /// </summary>
        public virtual bool TryCreateDataSource(IDataSourceModel model, out object dataSource, out string dataMember)
        {            
            dataSource = null;
            dataMember = null;
            if (model.DataSourceType == DataSourceType.Xpo)
                ((ISqlDataSourceModel)model).Queries?.Clear();
            return false;
        }

        /// <summary>
        /// Edits the container's shared DataSourceTypes list in place: Entity, Object and XPObject
        /// are removed, and Federation and Json are added.
        /// </summary>
        protected static void DataSourceTypes(ViewModelSourceIntegrityContainer container)
        {
            DataSourceTypes dataSourceTypes = container.Resolve<DataSourceTypes>();
            dataSourceTypes.Remove(DataSourceType.Entity);
            dataSourceTypes.Remove(DataSourceType.Object);
            dataSourceTypes.Remove(DataSourceType.XPObject);
            dataSourceTypes.Add(DataSourceType.Federation);
            dataSourceTypes.Add(DataSourceType.Json);
        }

        public class CustomMsSqlServerStrategy : DevExpress.DataAccess.Native.Sql.ConnectionStrategies.MsSqlServerStrategy
        {
            /// <summary>
            /// A fixed set of parameter editors, returned for every control.
            /// </summary>
            const ConnectionParameterEdits MsSqlServerEdits = (ConnectionParameterEdits)524512;

            public override ConnectionParameterEdits GetEditsSet(IConnectionParametersControl control)
            {
                // Forces SQL Server authentication on the control before reporting which editors
                // to show.
                control.AuthTypeMsSql = DevExpress.DataAccess.ConnectionParameters.MsSqlAuthorizationType.SqlServer;
                return MsSqlServerEdits;
            }
        }
    }

    public class ReportWizardCustomizationService : DataSourceWizardCustomizationService, DevExpress.Xpf.Reports.UserDesigner.ReportWizard.IWizardCustomizationService, DevExpress.Xpf.DataAccess.DataSourceWizard.IDataSourceWizardCustomizationService
    {
        public override bool TryCreateDataSource(IDataSourceModel model, out object dataSource, out string dataMember)
        {
            // A null component means creation failed. The method then returns false, and
            // dataMember becomes an empty string rather than null.
            DataComponentCreator creator = new DataComponentCreator();
            var dataComponent = creator.CreateDataComponent(model);
            dataSource = dataComponent;
            dataMember = dataComponent?.DataMember ?? string.Empty;
            return dataComponent != null;
        }

        public virtual void CustomizeReportWizard(DevExpress.Xpf.Reports.UserDesigner.ReportWizard.ReportWizardCustomizationModel customization, ViewModelSourceIntegrityContainer container)
        {
            DataSourceTypes(container);
            // The report wizard always opens on the custom source-selection page, and that page's
            // presenter and view are registered just below.
            customization.StartPage = typeof(Presenters.CustomChooseSourcePage<XtraReportModel>);
            container.RegisterType<Presenters.CustomChooseSourcePage<XtraReportModel>>();
            container.RegisterType<Presenters.CustomChooseReportTypePage<XtraReportModel>>();
            container.RegisterType<Presenters.CustomChooseReportTemplatePage<XtraReportModel>>();
            container.RegisterViewModel<ViewModel.ICustomChooseSourcePageView, View.CustomChooseSourceView>();
            ReportWizardSettings settings = container.Resolve<ReportWizardSettings>();
            // Vertical reports are removed from the report types the wizard offers.
            settings.ReportTypes.Remove(ReportType.Vertical);
        }

        /// <summary>
        /// Never builds the report here. It returns false with a null report.
        /// </summary>
        public virtual bool TryCreateReport(XtraReportModel model, out XtraReport report)
        {
            report = null;
            return false;
        }
    }
}
