// Stand-in for DevExpress WPF data source and report wizards v20.2 (not served here): types and members the project uses; they do nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using DevExpress.DataAccess.Wizard;
using DevExpress.DataAccess.Wizard.Model;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.DataAccess.Wizard.Views;
using DevExpress.Utils.IoC;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Wizards;

namespace DevExpress.Xpf.DataAccess
{
    public interface IOpenFileDialogAccessor { }
    public interface IPasswordDialogAccessor { }
    public interface IMessageBoxAccessor { }
}

namespace DevExpress.Xpf.DataAccess.EFExtensionsCore.Utils { internal static class NamespaceAnchor { } }

namespace DevExpress.Xpf.DataAccess.DataSourceWizard
{
    using DevExpress.Xpf.DataAccess;

    public class DataSourceWizardCustomizationModel
    {
        public Type StartPage { get; set; }
        public IDataSourceModel Model { get; set; }
    }

    public interface IDataSourceWizardCustomizationService
    {
        void CustomizeDataSourceWizard(DataSourceWizardCustomizationModel customization, ViewModelSourceIntegrityContainer container);
        bool TryCreateDataSource(IDataSourceModel model, out object dataSource, out string dataMember);
    }

    public class WizardNavigationModel
    {
        public object CurrentPage { get; set; }
        /// <summary>
        /// Every Can method returns false and every move does nothing in this stub, unlike
        /// DevExpress, where they follow and drive the wizard's pages.
        /// </summary>
        public bool CanPrevious() => false;
        public bool CanNext() => false;
        public bool CanFinish() => false;
        public void Previous() { }
        public void Next() { }
        public void Finish() { }
    }

    public class DataSourceWizardControl : Control
    {
        public ObservableCollection<EntryBase> ServicesRegistry { get; set; }
        public DataSourceWizardSettings DataSourceWizardSettings { get; set; }
        public WizardNavigationModel WizardNavigationModel { get; } = new WizardNavigationModel();
        public event EventHandler WizardCompleted;
        protected virtual IDataSourceModel DataSourceModelBase => null;
        protected virtual IDataSourceModel CreateDefaultWizardModel() => null;
        protected virtual void RegisterDependencies(ViewModelSourceIntegrityContainer container) { }
    }

    public class WizardPageBase : DevExpress.Mvvm.BindableBase
    {
        public virtual string Description => null;
    }

    public class ChooseFilePage : WizardPageBase, IChooseFilePageView
    {
        public ChooseFilePage(IOpenFileDialogAccessor openFileDialogAccessor, IPasswordDialogAccessor passwordDialogAccessor) { }
        public string FileName { get; set; }
    }

    public class ConnectionPropertiesPage : WizardPageBase
    {
        public ConnectionPropertiesPage(List<ProviderLookupItem> providers, IWizardRunnerContext context, IMessageBoxAccessor messageBoxAccessor, IOpenFileDialogAccessor openFileDialogAccessor) { }
    }

    public class MultiFederatedQueryConfigurePage : WizardPageBase
    {
        public object CreateQueryBuilderRunner(IFederatedDataSourceProvider dataSourcesProvider, object owner) => null;
    }
}

namespace DevExpress.Xpf.Reports.UserDesigner.ReportWizard
{
    public interface IReportWizardPage { }

    public class ReportWizardCustomizationModel { public Type StartPage { get; set; } }

    public interface IWizardCustomizationService
    {
        void CustomizeReportWizard(ReportWizardCustomizationModel customization, ViewModelSourceIntegrityContainer container);
        bool TryCreateReport(XtraReportModel model, out XtraReport report);
    }
}

namespace DevExpress.Xpf.Reports.UserDesigner.Localization
{
    public enum ReportDesignerStringId { ReportDesigner }

    public static class ReportDesignerLocalizer
    {
        /// <summary>
        /// Returns the enum member's name in this stub, unlike DevExpress, which returns the
        /// localized text for that id.
        /// </summary>
        public static string GetString(ReportDesignerStringId id) => id.ToString();
    }
}
