/*
 * Dialog that edits the summary filter of one pivot grid measure. The constructor copies the
 * range, the zero-hide flag, the level flag and the row and column choices from a CustomPivotField
 * into the controls. It offers the visible row-area and column-area fields plus a "Suma końcowa"
 * entry. OK_Click validates the input, then writes the settings back to that CustomPivotField and
 * to the SummaryFilter of each grid field whose header text equals its DisplayName, inside
 * BeginUpdate/EndUpdate. SpecificLevel is changed only by the SpecLevel Checked and Unchecked
 * handlers.
 */
using DevExpress.Utils;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.PivotGrid;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Weldemex.BI.UserControls
{
    /// <summary>
    /// Interaction logic for FilterMeasures.xaml
    /// </summary>
    public partial class FilterMeasures : DXWindow
    {
        /// <summary>
        /// Kept from the constructor so OK_Click can find the matching grid fields and write their
        /// filters.
        /// </summary>
        PivotGridControl cubePivotGrid;
        /// <summary>
        /// The settings object this dialog edits; OK_Click writes the result back into it.
        /// </summary>
        CustomPivotField customField;
        public string Begin { get; set; }
        public bool BeginIsSet { get; set; }
        public string End { get; set; }
        public bool EndIsSet { get; set; }
        public bool Zero { get;  set; }
        public bool SpecificLevel { get; private set; }

        /// <summary>
        /// OK_Click relies on cubePivotGrid and customField, which only the second constructor
        /// sets.
        /// </summary>
        public FilterMeasures()
        {
            InitializeComponent();
        }
        public FilterMeasures(CustomPivotField selectedItem, PivotGridControl cubePivotGrid)
        {            
            InitializeComponent();
            Begin = selectedItem.BeginValue;
            End = selectedItem.EndValue;
            // A stored "0" counts as unset, as does blank text. For example, BeginValue "0" leaves
            // BeginIsSet false although Od still shows 0.
            if (Begin != "0" && !string.IsNullOrWhiteSpace(Begin)) BeginIsSet = true;
            if (End != "0" && !string.IsNullOrWhiteSpace(End)) EndIsSet = true;
            Zero = selectedItem.ZeroHide;
            check.EditValue = Zero;
            Od.Text = Begin;
            Do.Text = End;
            Title = selectedItem.DisplayName;
            SpecLevel.IsChecked = selectedItem.SpecificLevel;
            // Only visible row-area fields are offered. "Suma końcowa" is appended as an extra
            // entry that stands for no field and is matched by FieldName alone.
            List<PivotGridField> Rows = cubePivotGrid.Fields.Where(x => x.Visible && x.Area == FieldArea.RowArea).ToList();
            Rows.Add(new PivotGridField { FieldName = "Suma końcowa" });
            Row.ItemsSource = Rows;
            // The saved RowFileName is matched by FieldName. With no match, index 0 is chosen,
            // which is the first row field, or the "Suma końcowa" entry when the row area is
            // empty.
            if(Rows.FirstOrDefault(x=> x.FieldName == selectedItem.RowFileName) != null) 
                Row.SelectedItem = Rows.FirstOrDefault(x => x.FieldName == selectedItem.RowFileName);
            else
                Row.SelectedIndex = 0;

            List<PivotGridField> Columns = cubePivotGrid.Fields.Where(x => x.Visible && x.Area == FieldArea.ColumnArea).ToList();
            Columns.Add(new PivotGridField { FieldName = "Suma końcowa" });
            Column.ItemsSource = Columns;
            if (Columns.FirstOrDefault(x => x.FieldName == selectedItem.ColumnFileName) != null)
                Column.SelectedItem = Columns.FirstOrDefault(x => x.FieldName == selectedItem.ColumnFileName);
            else
                Column.SelectedIndex = 0;               
            this.cubePivotGrid = cubePivotGrid;
            customField = selectedItem;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
        public void OK_Click(object sender, RoutedEventArgs e)
        {
            // A specific-level filter needs at least one real field. If row and column are both
            // empty or both the total entry, a message is shown and the dialog stays open.
            if(SpecificLevel && (Row.SelectedItem == null || ((PivotGridField)Row.SelectedItem).FieldName == "Suma końcowa") && (Column.SelectedItem == null || ((PivotGridField)Column.SelectedItem).FieldName == "Suma końcowa"))
            {
                InfoView.Show("Filtr do poziomu nie może mieć wartości suma końcowa dla kolumny i wiersza.");
            }
            else
            {
                    
                Zero = (bool)check.EditValue;
                double textbegin = 0, textend = 0;
                string a = Od.Text;
                string b = Do.Text;
                if (a != null)
                {
                    // Dots become commas before parsing with the current culture, so under a
                    // comma-decimal culture "2.5" becomes "2,5" and yields 2.5. On failure
                    // TryParse gives 0 and false, so Begin becomes "0".
                    BeginIsSet = double.TryParse(a.Replace(".", ","), out textbegin);
                    Begin = textbegin.ToString();
                }
                if (b != null)
                {
                    EndIsSet = double.TryParse(b.Replace(".", ","), out textend);
                    End = textend.ToString();
                }
                
                // Blank boxes always end up unset, whatever the parse gave.
                if (string.IsNullOrWhiteSpace(Od.Text)) BeginIsSet = false;
                if (string.IsNullOrWhiteSpace(Do.Text)) EndIsSet = false;

                // Order is checked only when both bounds are set. For example, 10 and 5 shows a
                // message and keeps the dialog open, while 10 with an empty end passes.
                if (textbegin > textend && EndIsSet && BeginIsSet)
                {
                    InfoView.Show("Wartość początkowa powinna być mniejsza od końcowej");
                    return;
                }
            // Each field whose header text equals the measure's display name gets the same filter.
            // If none matches, customField is left unchanged, yet the dialog still closes with
            // true.
            foreach (PivotGridField field in cubePivotGrid.Fields)
            {
                DevExpress.XtraPivotGrid.PivotGridFieldBase x = (DevExpress.XtraPivotGrid.PivotGridFieldBase)field;
                if (x.HeaderDisplayText == customField.DisplayName)
                {
                    // BeginUpdate batches the changes so the grid refreshes once, at EndUpdate.
                    // The finally block runs EndUpdate even when a step throws, and such an
                    // exception is logged rather than rethrown.
                    cubePivotGrid.BeginUpdate();
                    try
                    { 
                        customField.ZeroHide = Zero;
                        
                        // An unset bound is cleared on both the saved settings and the grid
                        // filter, leaving that side of the range open.
                        if (BeginIsSet)
                        {
                            customField.BeginValue = Begin;
                            x.SummaryFilter.StartValue = textbegin;
                        }
                        else
                        {
                            customField.BeginValue = null;
                            x.SummaryFilter.StartValue = null;
                        }

                        if (EndIsSet)
                        {
                            customField.EndValue = End;
                            x.SummaryFilter.EndValue = textend;
                        }
                        else
                        {
                            customField.EndValue = null;
                            x.SummaryFilter.EndValue = null;
                        }
                        // The mode follows SpecificLevel, and the flag is saved so the dialog
                        // reopens with the same choice.
                        if (SpecificLevel) x.SummaryFilter.Mode = DevExpress.XtraPivotGrid.PivotSummaryFilterMode.RowAndColumnPairs;
                        else x.SummaryFilter.Mode = DevExpress.XtraPivotGrid.PivotSummaryFilterMode.AnyRowAndAnyColumn;
                        customField.SpecificLevel = SpecificLevel;
                        var selectedRow = Row.SelectedItem as PivotGridField;
                        // Choosing "Suma końcowa" or nothing stores the entry's name but gives the
                        // filter no row field; the column below follows the same rule.
                        if (selectedRow != null && selectedRow.FieldName != "Suma końcowa")
                        {
                            customField.RowFileName = selectedRow.FieldName;
                            x.SummaryFilter.RowField = selectedRow;
                        }
                        else
                        {
                            customField.RowFileName = "Suma końcowa";
                            x.SummaryFilter.RowField = null;
                        }
                        var selectedColumn = Column.SelectedItem as PivotGridField;
                        if (selectedColumn != null && selectedColumn.FieldName != "Suma końcowa")
                        {
                            customField.ColumnFileName = selectedColumn.FieldName;
                            x.SummaryFilter.ColumnField = selectedColumn;
                        }
                        else
                        {
                            customField.ColumnFileName = "Suma końcowa";
                            x.SummaryFilter.ColumnField = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex);
                    }
                    finally
                    {
                        cubePivotGrid.EndUpdate();
                    }
                    
                }
            }
                // Reached after the loop however many fields matched, so OK closes the dialog once
                // validation passes.
                this.DialogResult = true;
                this.Close();
            }
            
        }

        /// <summary>
        /// IsChecked is nullable, and an indeterminate state counts as false. Both handlers share
        /// this body so SpecificLevel tracks either change.
        /// </summary>
        private void checkAll_Checked(object sender, RoutedEventArgs e)
        {
            if (SpecLevel.IsChecked == null)
                SpecificLevel = false;
            else
                SpecificLevel = (bool)SpecLevel.IsChecked;
        }
        private void checkAll_Unchecked(object sender, RoutedEventArgs e)
        {
            if (SpecLevel.IsChecked == null)
                SpecificLevel = false;
            else
                SpecificLevel = (bool)SpecLevel.IsChecked;
        }

        /// <summary>
        /// Resets only the controls and flags; customField and the grid stay untouched until
        /// OK_Click, so Cancel after Clear keeps the old filter.
        /// </summary>
        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            Od.Text = "";            
            Do.Text = "";
            BeginIsSet = false;
            EndIsSet = false;            
            Row.SelectedItem = null;
            Column.SelectedItem = null;
            Zero = false;
            check.EditValue = false;
            SpecLevel.IsChecked = false;
        }
    }
}
