/*
 * Routes the report wizard from the report type page to the next page for each report type. Empty
 * and Standard reports go to master-detail data member selection, Label goes to label type
 * selection, Template goes to the custom template page and CrossTab goes to cross-tab setup.
 */
using DevExpress.DataAccess.Wizard;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.Entity.ProjectModel;
using DevExpress.XtraReports.Wizards;
using DevExpress.XtraReports.Wizards.Presenters;
using DevExpress.XtraReports.Wizards.Views;
using System;


namespace Weldemex.BI.Data.Presenters
{
    public class CustomChooseReportTypePage<TModel> : ChooseReportTypePage<TModel> where TModel : XtraReportModel
    {
        public CustomChooseReportTypePage(IChooseReportTypePageView view, IConnectionStorageService connectionStorageService, DataSourceTypes dataSourceTypes, IWizardRunnerContext context, ISolutionTypesProvider solutionTypesProvider) : base(view, connectionStorageService, dataSourceTypes, context, solutionTypesProvider)
        {
        }

        public override Type GetNextPageType()
        {
            switch (View.ReportType)
            {
                case ReportType.Empty:
                    return typeof(MasterDetailSelectDataMembersPage<TModel>);
                case ReportType.Standard:
                    return typeof(MasterDetailSelectDataMembersPage<TModel>);
                case ReportType.Label:
                    return typeof(SelectLabelTypePage<TModel>);
                case ReportType.Template:
                    // The custom template page itself always continues to
                    // MasterDetailSelectDataMembersPage, so the Template path reaches that page
                    // one step later.
                    return typeof(CustomChooseReportTemplatePage<TModel>);
                case ReportType.CrossTab:
                    return typeof(ConfigureCrossTabPage<TModel>); 
            }
            // Fallback for any ReportType value not listed above. It also leads to master-detail
            // data member selection.
            return typeof(MasterDetailSelectDataMembersPage<TModel>);
        }
    }
}
