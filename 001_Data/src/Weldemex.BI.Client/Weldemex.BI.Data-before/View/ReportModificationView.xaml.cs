/*
 * Shows a ReportPropertyViewModel supplied by the caller and sets its CloseModificationAction, so
 * the model can close this window.
 */
using DevExpress.Xpf.Core;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Weldemex.BI.Data.View
{
    /// <summary>
    /// Interaction logic for ReportModificationView.xaml
    /// </summary>
    public partial class ReportModificationView : DXWindow
    {

        public ReportModificationView( ReportPropertyViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            viewModel.CloseModificationAction = delegate () { Close(); };
		}
      
    }
}
