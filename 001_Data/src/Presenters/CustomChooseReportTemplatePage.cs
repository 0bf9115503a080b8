/*
 * Report wizard template page whose only change is navigation. Whatever template is picked, the
 * next page is the master-detail data member selection.
 */
using DevExpress.DataAccess.Wizard;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.Entity.ProjectModel;
using DevExpress.XtraReports.Wizards;
using DevExpress.XtraReports.Wizards.Presenters;
using DevExpress.XtraReports.Wizards.Templates;
using DevExpress.XtraReports.Wizards.Views;
using System;

namespace Weldemex.BI.Data.Presenters
{
    class CustomChooseReportTemplatePage<TModel> : ChooseReportTemplatePage<TModel> where TModel : XtraReportModel
    {
        public CustomChooseReportTemplatePage(IChooseReportTemplatePageView view, ITemplateStorage templateStorage, IConnectionStorageService connectionStorageService, DataSourceTypes dataSourceTypes, IWizardRunnerContext context, ISolutionTypesProvider solutionTypesProvider) : 
            base(view, templateStorage, connectionStorageService, dataSourceTypes, context, solutionTypesProvider)
        {
        }

        /// <summary>
        /// This skips any template-specific page the base would choose and always continues to
        /// MasterDetailSelectDataMembersPage&lt;TModel&gt;.
        /// </summary>
        public override Type GetNextPageType()
        {
            return typeof(MasterDetailSelectDataMembersPage<TModel>);
        }
    }
}
