/*
 * Advanced filter dialog for a pivot field. The condition is edited as text and checked on OK by
 * applying it as the RowFilter of a private copy of the source table. The caller reads the text
 * back as a CriteriaOperator through GetFilterCriteria.
 */
using System;
using System.Data;
using System.Windows;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.PivotGrid;
using Weldemex.BI.UserControls;

namespace Weldemex.BI.Adhoc.View
{
    /// <summary>Filtr zaawansowany: warunek na wierszach źródła danych; sourceTable to źródło z widokiem zawężonym do warunku.</summary>
    public partial class AdvanceFilterView : DXWindow
    {
        public DataTable sourceTable;

        public AdvanceFilterView(object dataSource, CriteriaOperator criteria, PivotGridField field, bool editMode)
        {
            InitializeComponent();
            // The copy leaves the caller's table untouched. A source that is not a DataTable gives
            // an empty table, in which any column name fails the check.
            this.sourceTable = (dataSource as DataTable)?.Copy() ?? new DataTable();
            Title = "Filtr zaawansowany - " + field.Caption;
            // Without criteria the text starts as a comparison of the chosen field with an empty
            // string, for example [City] = ''.
            tbCriteria.Text = criteria?.ToString() ?? $"[{field.FieldName}] = ''";
        }

        public CriteriaOperator GetFilterCriteria()
        {
            return CriteriaOperator.Parse(tbCriteria.Text);
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Assigning RowFilter parses the text in DataTable expression syntax and throws on
                // an unknown column or bad syntax. The dialog is accepted only if it does not
                // throw.
                sourceTable.DefaultView.RowFilter = tbCriteria.Text;
                DialogResult = true;
            }
            catch (Exception ex) when (ex is EvaluateException || ex is SyntaxErrorException)
            {
                // Only these two exception types are caught; any other one propagates out of the
                // handler.
                InfoView.Show("Niepoprawny warunek: " + ex.Message);
            }
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
