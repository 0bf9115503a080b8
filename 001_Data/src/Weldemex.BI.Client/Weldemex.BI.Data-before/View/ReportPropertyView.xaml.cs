/*
 * Shows and edits the properties of one SmEntity document. The window builds a
 * ReportPropertyViewModel from the entity, its author name and the document type, binds to it, and
 * gives it a CloseAction.
 */
using DevExpress.Xpf.Core;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Weldemex.BI.Data.View
{
    /// <summary>
    /// Interaction logic for ReportPropertyView.xaml
    /// </summary>
    public partial class ReportPropertyView : DXWindow
    {
        ReportPropertyViewModel viewModel;
        public ReportPropertyView(SmEntity raport, DocumentType type)
        {
            InitializeComponent();
            viewModel = new ReportPropertyViewModel(raport, raport.AuthorName, type);
            DataContext = viewModel;
            viewModel.CloseAction = delegate () { Close(); };
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // OK saves the description only in edit mode; either way, the window then closes.
            if (viewModel.EditMode)
                viewModel.SaveDescription();
            Close();
        }
    }
}
