/*
 * Extends the WPF data source wizard's file page so that a spreadsheet stored in the application
 * database can serve as an Excel data source. SelectDataSource opens the document picker and loads
 * the chosen spreadsheet's bytes from ApplicationDbContext. It writes them to a local .xlsx file
 * and puts that path into FileName, which the base page then uses as an ordinary file.
 * DataSourceName and FileAsDataSource are bindable properties, and switching back to file mode
 * clears both the file and the name.
 */
using DevExpress.DataAccess.Excel;
using DevExpress.DataAccess.Sql;
using DevExpress.Xpf.DataAccess;
using Weldemex.BI.UserControls;
using System;
using System.IO;
using System.Linq;
using static Weldemex.BI.Data.Helper.DataSourceExtensions;

namespace Weldemex.BI.Data.Presenters
{
    public class CustomChooseFilePageView : DevExpress.Xpf.DataAccess.DataSourceWizard.ChooseFilePage
    {
       
        public bool SpreadsheetAsDataSource { get; set; } = false;

        public CustomChooseFilePageView(IOpenFileDialogAccessor openFileDialogAccessor, IPasswordDialogAccessor passwordDialogAccessor) : 
            base(openFileDialogAccessor, passwordDialogAccessor)
        {   
        }

        private string dataSourceName;
        /// <summary>
        /// Raises a change notification so a bound view shows the name of the chosen stored
        /// spreadsheet.
        /// </summary>
        public string DataSourceName
        {
            get { return dataSourceName; }
            set 
            { 
                dataSourceName = value;

                RaisePropertyChanged();
            }
        }

        internal void BeginEditSpreadsheetDataSource()
        {
             
        }

        private bool fileAsDataSource = true;

        public bool FileAsDataSource
        {
            get { return fileAsDataSource; }
            set { 

                // Clears the fields only on a false-to-true switch. Setting true while already
                // true keeps the chosen file and name.
                if(!fileAsDataSource && value)
                {
                    FileName = "";
                    DataSourceName = "";
                }

                fileAsDataSource = value;
                RaisePropertyChanged();
            }
        }

        public void SelectDataSource()
        {
            try
            {
                var dialogResult = new Weldemex.BI.Data.View.OpenDocumentView(Model.DocumentType.Sheet, null);

                if (dialogResult.ShowDialog() == true)
                {
                    using (var context = ApplicationDbContext.GetInstance())
                    {
                        // Looks up the stored file by the selected document's id and takes the
                        // first match. If nothing matches, nothing on the page changes.
                        var file = context.SpreadsheetFile
                        .FirstOrDefault(x => x.Spreadsheet.Id == dialogResult.ViewModel.SelectedDocument.Id);

                        if (file != null)
                        {
                            DataSourceName = dialogResult.ViewModel.SelectedDocument.Name;
                            // Builds the file name from the document id, so id 42 becomes
                            // "42.xlsx" in the SpreadsheetDataSource folder. The same document
                            // always maps to the same path.
                            var fileFullPath = Path.Combine(Helper.LocalInfo.SpreadsheetDataSource, string.Format("{0}.xlsx", dialogResult.ViewModel.SelectedDocument.Id));

                            Helper.DataSourceExtensions.SaveSpreadsheetToAppData(fileFullPath, file.Data);

                            // Uses a path relative to UrlResolver's base when one can be made, and
                            // the absolute path otherwise.
                            this.FileName = UrlResolver.TryGetRelativePath(fileFullPath, out var relPath) ? relPath : fileFullPath;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the picker, the database or the file write is shown to the user.
                // DataSourceName has already been set before the write, so it can stay filled
                // after a write error.
                ErrorInfoView.Show(ex);
            }
        }
    }
}
