/*
 * File selection wizard page. When an Excel model's file name points into the spreadsheet
 * environment, the page switches the view into spreadsheet mode. In that case the numeric file
 * name is read as a spreadsheet id, the path is resolved, the spreadsheet source is refreshed and
 * the spreadsheet's name is shown. Commit converts the chosen path to UNC form before the base
 * commit runs.
 */
using DevExpress.Data.Utils;
using DevExpress.DataAccess.Wizard;
using DevExpress.DataAccess.Wizard.Model;
using DevExpress.DataAccess.Wizard.Presenters;
using DevExpress.DataAccess.Wizard.Views;
using DevExpress.Mvvm;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.View;
using System.IO;

namespace Weldemex.BI.Data.Presenters
{
    public class CustomChooseFilePage : ChooseFilePage<IDataSourceModel>
    {
        public CustomChooseFilePage(IChooseFilePageView view, IWizardRunnerContext context, IDataDirectoryPatchingService dataDirectoryPatchingService) : base(view, context, dataDirectoryPatchingService)
        {
        }

        public override void Begin()
        {
            if (Model is IExcelDataSourceModel model && !string.IsNullOrWhiteSpace(model.FileName) && model.FileName.FileNameContainsSpreadsheetEnviroment())
            {
                var view = (CustomChooseFilePageView)View;
                // For example, a file name ending in 42.xlsx gives id 42, while a name that is not
                // numeric skips the spreadsheet setup.
                if (int.TryParse(Path.GetFileNameWithoutExtension(model.FileName), out int id))
                {
                    view.SpreadsheetAsDataSource = true;
                    view.FileAsDataSource = false;
                    model.FileName = model.FileName.ResolveSpreadsheetEnviroment();
                    model.FileName.RefreshSpreadsheetSource(id);
                    // If no spreadsheet is found, the shown name stays null.
                    view.DataSourceName = DataService.GetSpreadsheetWithoutData(id)?.Name;
                }
            }
            base.Begin();
        }

        public override void Commit()
        {
            // The path is rewritten before base.Commit, so the model receives the UNC form.
            this.View.FileName = PathWrapper.GetUNCPath(this.View.FileName);
            base.Commit();
        }
    }
}
