/*
 * Hosts the report designer window. The parameterless constructor builds the view model, replaces
 * the SQL query editing pages with empty templates, sets the report storage and wizard options,
 * and registers custom services. The other constructors then either open an existing report or
 * start a new document from a data source. Each document carries its Report model in the
 * XtraReport Tag, and DesignerControl_ActiveDocumentChanged reads it back into
 * ViewModel.SelectedReport. Data sources chosen in a dialog or built in the wizard are reloaded,
 * get their schema rebuilt, and open a new document or join the active one, and their id is
 * recorded on the selected report.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Mvvm.ModuleInjection.Native;
using DevExpress.Utils;
using DevExpress.Utils.IoC;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.DataAccess.DataSourceWizard;
using DevExpress.Xpf.Reports.UserDesigner;
using DevExpress.Xpf.Reports.UserDesigner.ReportWizard;
using DevExpress.Xpf.Reports.UserDesigner.Themes;
using DevExpress.Xpf.Reports.UserDesigner.XRDiagram;
using DevExpress.XtraReports.UI;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Framework;
using DevExpress.DataAccess.Wizard;
using DevExpress.DataAccess.Wizard.Services;
using Weldemex.BI.UserControls;
using DevExpress.DataAccess.Excel;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.DataFederation;
using DevExpress.Xpf.Reports.Native;
using DevExpress.DataAccess.Json;
using DevExpress.DataAccess.Native.Json;
using DevExpress.DataAccess.Native.Sql;
using System.Windows.Media;

namespace Weldemex.BI.Report.View
{
    /// <summary>
    /// Interaction logic for ReportDesignerView.xaml
    /// </summary>
    public partial class ReportDesignerView : DXWindow
    {
        public int ReportId { get; set; }
        public ReportDesignerViewModel ViewModel { get; }
        /// <summary>
        /// Chains to the parameterless constructor first, so ViewModel already exists when the
        /// report is added to the list and selected.
        /// </summary>
        public ReportDesignerView(Weldemex.BI.Data.Model.Report report) : this()
        {
            ViewModel.Reports.Add(report);
            ViewModel.SelectedReport = report;
        }

        /// <summary>
        /// Opens the window straight on a new document bound to the given data source.
        /// </summary>
        public ReportDesignerView(Weldemex.BI.Data.Model.DataSource ds) : this()
        {
            NewDocument(ds);

        }

        /// <summary>
        /// Zastępuje szablony stron kreatora źródła danych i edytora Kwerendy SQL pustym panelem.
        /// </summary>
        public void OverrideTemplate()
        {
            // Utwórz kontrolę użytkownika w Kwerenda SQL.
            // bez tego powstaje błąd 
            DataTemplate dataTemplate1 = new DataTemplate();
            // One empty vertical StackPanel serves as the visual tree for every page that is
            // replaced below.
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(System.Windows.Controls.StackPanel));
            factory.SetValue(System.Windows.Controls.StackPanel.OrientationProperty, System.Windows.Controls.Orientation.Vertical);
            dataTemplate1.VisualTree = factory;
            // Sealing makes the template read-only, so the same instance can be registered under
            // three resource keys.
            dataTemplate1.Seal();

            // Edytowanie Kwerendy SQL
            // Zdefiniuj zasób w źródle danych Kwerendy SQL jako Kompozycja .
            designerControl.Resources.Add(new ReportDesignerDialogThemeKeysExtension() { ResourceKey = ReportDesignerDialogThemeKeys.DataSourceWizardPageTemplateSelectProcedure }, dataTemplate1);
            // The same empty template also stands in for the query page of the data source wizard
            // and for the SQL query editor in the property grid, so none of these show query
            // editing controls.
            designerControl.Resources.Add(new ReportDesignerDialogThemeKeysExtension() { ResourceKey = ReportDesignerDialogThemeKeys.DataSourceWizardPageTemplateQuery }, dataTemplate1);
            designerControl.Resources.Add(new PropertyGridEditorThemeKeyExtension("DevExpress_Xpf_Reports_UserDesigner_PropertyGrid_PropertyDefinitions_SqlQuery_PropertyGridEditor"), dataTemplate1);

        }

        public ReportDesignerView()
        {

            // The template resources are added right after the XAML loads, before the designer
            // opens a document.
            InitializeComponent();
            OverrideTemplate();
            Owner = OwnerWindow.Current;
            // The view model must exist before the next step, because the report storage is built
            // around it.
            DataContext = ViewModel = new ReportDesignerViewModel();

            // Ustaw Storge raportów.
            designerControl.ReportStorage = new Model.EditReportStorage(ViewModel);

            // Keeps ViewModel.SelectedReport in step with whichever document tab becomes active.
            designerControl.ActiveDocumentChanged += DesignerControl_ActiveDocumentChanged;


            // Wyłącz skrypty 
            designerControl.ShowScriptsTab = false;
            // Schowaj galerię raportów 
            designerControl.ReportGalleryOptions.Visibility = DockPanelVisibility.Hidden;
            // Włącz kwerendę SQL
            designerControl.DataSourceWizardSettings.SqlWizardSettings.EnableCustomSql = true;
            // QueryBuilderLight is set together with EnableCustomSql on the SQL wizard settings.
            designerControl.DataSourceWizardSettings.SqlWizardSettings.QueryBuilderLight = true;
            // Pytaj o zapisanie loginu i hasła
            designerControl.DataSourceWizardSettings.SqlWizardSettings.DatabaseCredentialsSavingBehavior = SensitiveInfoSavingBehavior.Prompt;
            // Własny wizard Customization!
            designerControl.ServicesRegistry.Add(new TypeEntry()
            {
                ServiceType = typeof(IWizardCustomizationService),
                ConcreteType = typeof(ReportWizardCustomizationService),
                Transient = false
            });

            // Uwaga parametry będą zapamiętywanie jako tablica stringów po stronie klienta
            // Aby tego uniknąć należy dostarczyć własny connection string provider tak jak poniżej
            // Usługa connection string provider dostarcza dane polecenia connection string dla wybranych połączeń
            // Jest używana przez Report wizard
            designerControl.ServicesRegistry.Add(new TypeEntry()
            {
                ServiceType = typeof(IConnectionStorageService),
                ConcreteType = typeof(DataSourceWizardConnectionStringsProvider),
            });

            // Federated data sources in the designer are resolved through the project's own
            // provider.
            designerControl.ServicesRegistry.Add(new TypeEntry()
            {
                ServiceType = typeof(IFederatedDataSourceProvider),
                ConcreteType = typeof(Data.FederatedDataSourceProvider),
            });

            // The ribbon change waits for Loaded. The handler removes itself there, so the change
            // is applied once.
            Loaded += ReportDesignerView_Loaded;

        }

        private void DesignerControl_ActiveDocumentChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewDocument puts the Report model into the report's Tag. A document without one
            // falls through to the else branch.
            Data.Model.Report rr = designerControl.ActiveDocument?.Report?.Tag as Data.Model.Report;
            if (rr != null)
            {
                ViewModel.SelectedReport = rr;

            }
            else
            {
                // A blank Report is selected first, so SelectedReport is never left pointing at
                // the previous document, even when the method returns early below.
                ViewModel.SelectedReport = new Data.Model.Report();
                if (designerControl.ActiveDocument == null || designerControl.ActiveDocument.Report.ComponentStorage.Count == 0)
                    return;
                // Only the first component in the report's storage is checked, and it is matched
                // to a stored data source by its component name.
                var dataSourceComponent = designerControl.ActiveDocument.Report.ComponentStorage[0] as DevExpress.DataAccess.DataComponentBase;
                var specificDS = DataService.GetDataSourceWithName(dataSourceComponent.Name);

                if (specificDS != null)
                {
                    designerControl.ActiveDocument.Report.ResolveDataSourceIdsEnviroment();
                    // The matched data source is recorded on the blank Report, so later additions
                    // append to a list that already holds the existing source.
                    ViewModel.SelectedReport.ReportDataSource.Add(new ReportDataSource() { DataSourceId = specificDS.Id, Name = specificDS.Name });
                }
            }
        }

        /// <summary>
        /// Pobierz pierwszy element potomny danego typu w drzewie wizualnym.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="depObj"></param>
        /// <returns></returns>
        public T GetChildOfType<T>(DependencyObject depObj)
    where T : DependencyObject
        {
            if (depObj == null) return null;

            // Depth-first, in child index order. The first child that matches, or the first match
            // inside a child's subtree, is returned before later siblings are looked at. No match
            // anywhere gives null.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);

                var result = (child as T) ?? GetChildOfType<T>(child);
                if (result != null) return result;
            }
            return null;
        }

        void ReportDesignerView_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= ReportDesignerView_Loaded;
            // Removes the ribbon element with this name from the designer ribbon.
            designerControl.RibbonCustomizationActions.Add(new RemoveAction() { ElementName = "DevExpress_Xpf_Reports_Ribbon_bNew" });
        }
        private void BarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var selDSWindow = new SelectDataSourceWindow()
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                // ShowDialog returns a nullable bool, so only an explicit true, not false or null,
                // adds the selection.
                if (selDSWindow.ShowDialog() == true)
                    AddDataSourceToActiveDocument(selDSWindow.SelectedDataSource);
            }
            catch (Exception err)
            {
                // Errors from the dialog or from adding the source are shown to the user and do
                // not propagate out of the click handler.
                ErrorInfoView.Show(err);
            }
        }
        void NewDataSource_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var wizardView = new WizzardView(null)
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                wizardView.ShowDialog();

                // The wizard's result is not checked. Any non-null DataSource left on its view
                // model is added.
                if (wizardView.DataSourceViewModel.DataSource != null)
                    AddDataSourceToActiveDocument(wizardView.DataSourceViewModel.DataSource);
            }
            catch (Exception err)
            {
                ErrorInfoView.Show(err);
            }
        }
        /// <summary>
        /// Nowy dokument
        /// Pobieranie Id źródła danych z XtraReport tag
        /// <para/>
        /// https://supportcenter.devexpress.com/ticket/details/t509133/stackoverflowexception-when-adding-complex-data-source-with-parameters-to-existing
        /// </summary>
        /// <param name="ds"></param>
        private void NewDocument(Weldemex.BI.Data.Model.DataSource ds)
        {
            // Reload comes first, because DataSourceObj is used right after it. Its component name
            // is set to the display name unchanged.
            BI.Data.DataService.Reload(ds);
            (ds.DataSourceObj).Name = ds.Name;
            // DataMember is taken from the data source object through a null-conditional, so a
            // null object gives a null member.
            XtraReport xr = new XtraReport()
            {
                DataSource = ds.DataSourceObj,
                DataMember = ds.DataSourceObj?.DataMember,

            };

            // The Tag links the designer document to its Report model, with one ReportDataSource
            // entry for this source.
            xr.Tag = new Data.Model.Report()
            {
                ReportDataSource = new List<ReportDataSource>{
                    new ReportDataSource
                    {
                        DataSourceId=ds.Id,
                        Name = ds.Name
                    }
                }
            };

            // The schema is rebuilt according to the source type, SQL, federation or Excel, before
            // the designer opens the report. Other types are passed as they are.
            if (ds.DataSourceObj is SqlDataSource sqlDataSource)
                sqlDataSource.RebuildResultSchema();
            else if (ds.DataSourceObj is FederationDataSource fds)
                fds.FullRebuildResultSchema();
            else if (ds.DataSourceObj is ExcelDataSource excelDataSource)
                excelDataSource.ResolveSpreadsheetEnviromentAndRefreshFile();

            // The new Report is listed in the view model before the designer opens the document.
            ViewModel.Reports.Add(xr.Tag as Data.Model.Report);

            // The callback passed to NewDocument has an empty body.
            designerControl.NewDocument(xr, doc =>
            {
            });
        }

        private void AddDataSourceToActiveDocument(Weldemex.BI.Data.Model.DataSource ds)
        {
            // With no document open, adding a data source starts a new document built from it.
            if (designerControl.ActiveDocument == null)
            {
                NewDocument(ds);
                return;
            }
            // Here spaces in the name become underscores, so "Sales data" gets the component name
            // "Sales_data". The duplicate check below compares against that form.
            BI.Data.DataService.Reload(ds);
            (ds.DataSourceObj).Name = ds.Name.Replace(" ", "_");

            if (ds.DataSourceObj is SqlDataSource sqlDataSource)
            {
                sqlDataSource.RebuildResultSchema();
            }
            else if (ds.DataSourceObj is FederationDataSource fds)
            {
                fds.FullRebuildResultSchema();
            }
            foreach (var cmp in designerControl.ActiveDocument.Report.ComponentStorage)
            {
                // A data component already in the report with the same component name blocks the
                // addition.
                if (cmp is DevExpress.DataAccess.DataComponentBase ddd && ddd.Name == ds.DataSourceObj.Name)
                {
                    // The user is told about the name clash, and the report and SelectedReport
                    // stay unchanged.
                    Weldemex.BI.UserControls.InfoView.Show("Nie można dodać źródła \"" + ds.DataSourceObj.Name + "\" ponieważ istnieje w raporcie źródło i tej samej nazwie.");
                    return;
                }

            }
            // The addition goes through the diagram's Execute with the active document's report
            // model.
            designerControl.ActiveDocument.Diagram.Execute(t => AddDataSource(t, designerControl.ActiveDocument.ReportModel, ds.DataSourceObj));


            // The id is recorded on whichever Report is currently selected, which the active
            // document change handler keeps set.
            ViewModel.SelectedReport.ReportDataSource.Add(new ReportDataSource() { DataSourceId = ds.Id, Name = ds.Name });

        }

        void AddDataSource(ITransaction transaction, XtraReportDiagramItem reportModel, IComponent dataSource)
        {

            // The component is marked as new before its diagram model is fetched.
            reportModel.Factory.MarkAsNew(dataSource);
            // The add action runs in the UserInterface context, with the outer transaction wrapped
            // in a Verification context.
            XRComponentDiagramItemBase item = (XRComponentDiagramItemBase)reportModel.Factory.GetModel(dataSource);
            ((XRDiagramRoot)reportModel).Diagram.Execute(t => AddRemoveDiagramItemActions.AddItem(t, item, reportModel), TransactionContext.UserInterface, new TransactionWithContext(transaction, TransactionContext.Verification));
        }
    }
}
