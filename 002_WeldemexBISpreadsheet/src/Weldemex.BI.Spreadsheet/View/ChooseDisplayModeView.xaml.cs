/*
 * Dialog that lets the user pick where and how a selected data source is placed in the
 * spreadsheet: the starting cell, whether a new sheet is used, and the object type. The view model
 * gets MyClose as its close callback. The confirm button copies the choices into the public
 * properties, which the caller reads once the dialog returns.
 */
using DevExpress.Data;
using DevExpress.Spreadsheet;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Framework;
using Weldemex.BI.Spreadsheet.ViewModel;
using Weldemex.BI.UserControls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Weldemex.BI.Spreadsheet.View
{
    /// <summary>
    /// Interaction logic for ChooseDisplayModeView.xaml
    /// </summary>
    public partial class ChooseDisplayModeView : DXWindow
    {
        public string StartingCell { get; set; }

        public bool NewSheet { get; set; }

        public XLObjectType XLObjectType { get; set; }
        

        ChooseDisplayModeViewModel viewModel = null;
        public ChooseDisplayModeView(DataSource selectedDataSource, string activeCell)
        {
            Log.Trace("Okno wyboru sposobu wyświetlenia danych w arkuszach.");
            this.viewModel = new ChooseDisplayModeViewModel(new Action<bool>(MyClose));
            this.DataContext = this.viewModel;
            InitializeComponent();

            // Pre-fills the starting-cell editor with the cell that was active when the dialog
            // opened.
            tbKom.EditValue = activeCell;
            var newDs = DataService.GetDataSource(selectedDataSource.Id);
            newDs.DataSourceObj.Fill(null);
            var dt = newDs.DataSourceObj.GetDataTable(null, null);
            GridControl grid = new GridControl();
            grid.AutoGenerateColumns = AutoGenerateColumnsMode.AddNew;
            grid.View = new TableView();
            grid.ItemsSource = dt;
        }

        public void MyClose(bool result)
        {
            this.DialogResult = result;
            this.Close();
        }

        

        private void SimpleButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Until an item in lbUm is selected, a click does nothing and the dialog stays
                // open.
                if(lbUm.SelectedItem is ListBoxEditItem)
                {
                    string startingCell = tbKom.EditValue?.ToString();
                    // A blank or whitespace entry falls back to "A1".
                    if (string.IsNullOrWhiteSpace(startingCell)) startingCell = "A1";
                    string newSheet = ((lbUm.SelectedItem as ListBoxEditItem).Tag).ToString().ToUpper();
                    this.StartingCell = startingCell;
                    // SelectObject must run before XLObjectType is read back from the view model.
                    // With nothing selected in lbwd it receives null.
                    this.viewModel.SelectObject((lbwd.SelectedItem as ListBoxEditItem)?.Tag?.ToString());
                    this.XLObjectType = this.viewModel.XLObjectType;
                    // The upper-cased Tag is checked for "NOWY", so letter case in the Tag does
                    // not matter.
                    this.NewSheet = newSheet.Contains("NOWY");
                    this.DialogResult = true;
                    this.Close();
                }
                

            }
            catch (Exception ex)
            {
                // Any failure, including a null Tag on the lbUm item, shows the error and closes
                // the dialog with a false result.
                ErrorInfoView.Show(ex);
                this.DialogResult = false;
                this.Close();
            }
        }

        
    }
}
