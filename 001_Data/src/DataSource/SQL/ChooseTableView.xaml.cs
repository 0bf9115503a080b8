/*
 * Modal picker that lists the given table names and preselects the first one. On OK it stores the
 * chosen name in the public table field and sets DialogResult, which closes the window.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DevExpress.Xpf.Core;

namespace Weldemex.BI.Data.View
{
    /// <summary>
    /// Interaction logic for ChooseTableView.xaml
    /// </summary>
    public partial class ChooseTableView : DXWindow
    {
        public string table;
        public ChooseTableView(List<string> tables)
        {
            InitializeComponent();

            Cubes.ItemsSource = tables;
            Cubes.SelectedIndex = 0;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // The table field stays null on cancel, so callers read it only after a true result.
            table = Cubes.SelectedItem.ToString();
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
