/*
 * Opens a properties window for one DataSource. It builds a DataSourcePropertiesViewModel from it,
 * binds the window to that model, and gives the model a CloseAction so the model can close this
 * window.
 */
using DevExpress.Xpf.Core;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.ViewModel;
using System.Windows;
using System.Windows.Controls;


namespace Weldemex.BI.Data.View
{
    /// <summary>
    /// Interaction logic for DataSourcePropertiesView.xaml
    /// </summary>
    public partial class DataSourcePropertiesView : DXWindow
    {
        DataSourcePropertiesViewModel viewModel;
        public DataSourcePropertiesView(DataSource ds)
        {
            InitializeComponent();
            viewModel = new DataSourcePropertiesViewModel(ds);
            DataContext = viewModel;
            viewModel.CloseAction = delegate () { Close(); };
        }


    }
}
