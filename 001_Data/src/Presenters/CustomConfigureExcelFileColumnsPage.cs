/*
 * Excel column configuration page for the report wizard. After the library's own Begin it signals
 * DataSourceViewModel that the current wizard page has changed.
 */
using DevExpress.DataAccess.Excel;
using DevExpress.DataAccess.Excel.Native;
using DevExpress.DataAccess.Wizard;
using DevExpress.DataAccess.Wizard.Model;
using DevExpress.DataAccess.Wizard.Presenters;
using DevExpress.DataAccess.Wizard.Query;
using DevExpress.Data.Utils;
using DevExpress.XtraReports.Wizards;

namespace Weldemex.BI.Data.Presenters
{
    public class CustomConfigureExcelFileColumnsPage<TModel> : ConfigureExcelFileColumnsPage<TModel>
        where TModel : XtraReportModel
    {
        public CustomConfigureExcelFileColumnsPage(DevExpress.DataAccess.Wizard.Views.IConfigureExcelFileColumnsPageView view, IWizardRunnerContext context, IDataDirectoryPatchingService dataDirectoryPatchingService) :
            base(view, context, dataDirectoryPatchingService)
        {
        }

        public override void Begin()
        {
            base.Begin();

            // The signal comes after base.Begin, so listeners see the page after the base has set
            // up its columns.
            DataSourceViewModel.RaiseCurrentPageChanged();
        }
    }
}
