/*
 * Window that shows the name it is given in a text box and closes on its close button without
 * setting a result.
 */
using DevExpress.Xpf.Core;
using System.Windows;
using System.Windows.Controls;

namespace Weldemex.BI.Spreadsheet.View
{
    /// <summary>
    /// Interaction logic for DataSourceProperties.xaml
    /// </summary>
    public partial class DataSourceProperties : DXWindow
    {

        public DataSourceProperties(string name)
        {
            InitializeComponent();
            this.txtNameToSave.Text = name;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
