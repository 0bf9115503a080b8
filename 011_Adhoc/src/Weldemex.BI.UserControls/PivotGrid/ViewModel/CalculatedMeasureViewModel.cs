/*
 * View model for a dialog that creates or edits a calculated pivot-grid measure, which is stored
 * as an unbound expression. The first constructor starts from a new empty field. The second loads
 * an existing field and turns the field names in its expression into captions for display. A
 * GridControl built in code, with one column per pivot field, exists only to host DevExpress's
 * unbound expression editor, and that editor's result goes into CalculatedMeasure.Expression. On
 * Ok the expression is mapped back from captions to field names, the format type chooses a
 * CellFormat, and dialogResult is set before CloseAction runs.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors.ExpressionEditor;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.PivotGrid;
using Weldemex.BI.Data.Model;
using Weldemex.BI.UserControls;
using Weldemex.BI.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Weldemex.BI.Adhoc.ViewModel
{
    public class CalculatedMeasureViewModel : INotifyPropertyChanged
    {

        private IPivotGridUC cubePivotGrid;
        private GridControl gridView;
        /// <summary>
        /// Caption of the field being edited; it stays null for a new measure. CheckIfCorrect uses
        /// it to choose between the rename check and the new-name check.
        /// </summary>
        private string previousName;
        /// <summary>
        /// Working copy used by AddColumn. PivotFieldUpdated declares a local with the same name
        /// instead of using this field.
        /// </summary>
        private string tmpExpression;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Also raised for CalculatedMeasure as a whole after Expression is set directly on that
        /// object.
        /// </summary>
        internal void RaisePropertyChanged(string property)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #region Właściwości

        /// <summary>
        /// These three strings are the only Type values that AddColumn and SetFormat recognise.
        /// </summary>
        public List<string> formats { get; set; }


        private DevExpress.Xpf.PivotGrid.PivotGridField measureField;
        public PivotGridField MeasureField
        {
            get { return measureField; }
            // Assigning through the property reloads CalculatedMeasure from the field via
            // PivotFieldUpdated. The first constructor writes measureField directly, so that
            // reload does not run there.
            set
            {
                measureField = value;
                this.RaisePropertyChanged("MeasureField");
                this.PivotFieldUpdated();
            }
        }


        private CalculatedMeasure calculatedMeasure;
        public CalculatedMeasure CalculatedMeasure
        {
            get { return this.calculatedMeasure; }
            set
            {
                this.calculatedMeasure = value;
                RaisePropertyChanged("CalculatedMeasure");
            }
        }
        /// <summary>
        /// Becomes true only after AddColumn succeeds and false after Close; in both cases it is
        /// set before CloseAction runs.
        /// </summary>
        public bool dialogResult = false;
        #endregion

        #region Commands

        public ICommand CloseCommand { get; set; }
        public ICommand OkCommand { get; set; }
        public ICommand SimpleEditorCommand { get; set; }
        public ICommand AdvancedEditorCommand { get; set; }

        public Action CloseAction { get; set; }

        #endregion
        public CalculatedMeasureViewModel(IPivotGridUC pivot)
        {
            // SetGridView must come after cubePivotGrid and calculatedMeasure are assigned,
            // because it reads both.
            SetCommands();

            SetFormatList();
            this.calculatedMeasure = new CalculatedMeasure() { Type = "Liczbowe" };
            this.cubePivotGrid = pivot;

            SetGridView();

            this.measureField = new DevExpress.Xpf.PivotGrid.PivotGridField();
        }

        private bool summary = false;
        public CalculatedMeasureViewModel(DevExpress.Xpf.PivotGrid.PivotGridField field, IPivotGridUC pivot)
        {
            SetCommands();

            // A non-empty previousName marks the dialog as editing an existing measure.
            this.calculatedMeasure = new CalculatedMeasure() { Type = "Liczbowe", Name = field.Caption };
            this.previousName = field.Caption;


            this.cubePivotGrid = pivot;
            // Goes through the setter, so FieldName, Caption, the caption-form expression and the
            // format type are copied into calculatedMeasure.
            this.MeasureField = field;

            SetFormatList();
            SetFormat();
            SetGridView();
        }

        private void PivotFieldUpdated()
        {

            this.calculatedMeasure.FieldName = measureField.FieldName;
            this.calculatedMeasure.Name = measureField.Caption;

            // Each [Name] becomes [Caption]. For example, with a field named fieldSales captioned
            // Sales, "[fieldSales]*2" becomes "[Sales]*2". Fields with an empty Name are skipped.
            string tmpExpression = measureField.UnboundExpression;

            foreach (var field in this.cubePivotGrid.PivotGrid.Fields)
            {
                if (field.Name != string.Empty)
                    tmpExpression = tmpExpression.Replace("[" + field.Name.Trim() + "]", "[" + field.Caption.Trim() + "]");
            }

            this.calculatedMeasure.Expression = tmpExpression;

            SetFormat();
        }

        private void SetCommands()
        {
            this.CloseCommand = new RelayCommand(Close);
            this.OkCommand = new RelayCommand(Ok);
            this.SimpleEditorCommand = new RelayCommand(SimpleEditor);
            this.AdvancedEditorCommand = new RelayCommand(AdvancedEditor);
        }

        private void AdvancedEditor(object obj)
        {
            GridColumn column = new GridColumn();

            // The editor opens on the current expression, or blank if there is none. Each call
            // adds one more column to gridView.
            if (!string.IsNullOrEmpty(calculatedMeasure.Expression))
                column.UnboundExpression = CalculatedMeasure.Expression;

            this.gridView.Columns.Add(column);
            // Raises UnboundExpressionEditorCreated, which is handled below by showing the editor
            // in a dialog.
            this.gridView.View.ShowUnboundExpressionEditor(column);
        }

        private void SimpleEditor(object obj)
        {
            // Unlike AdvancedEditor, this always opens blank; a confirmed result replaces the
            // existing expression.
            GridColumn column = new GridColumn();

            this.gridView.Columns.Add(column);
            this.gridView.View.ShowUnboundExpressionEditor(column);
        }

        private void Close(object obj)
        {
            this.dialogResult = false;
            // CloseAction must be assigned before this command runs.
            this.CloseAction();
        }

        private void Ok(object obj)
        {
            AddColumn();
        }

        /// <summary>
        /// The bitmap is encoded as PNG into memory. OnLoad caching decodes the stream completely
        /// during EndInit, so the image stays usable after the using block disposes the stream.
        /// </summary>
        public static BitmapImage Bitmap2BitmapImage(Bitmap bitmap)
        {
            using (var memory = new MemoryStream())
            {
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                memory.Position = 0;

                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = memory;
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();

                return bitmapImage;
            }
        }

        private void AddColumn()
        {
            if (CheckIfCorrect())
            {
                if (summary)
                {
                    this.tmpExpression = calculatedMeasure.Expression;

                    foreach (var field in this.cubePivotGrid.PivotGrid.Fields)
                    {
                        // Each [Caption] is mapped back to [Name], for example "[Sales]*2" back to
                        // "[fieldSales]*2". A caption that is only a suffix of another, such as
                        // "Sales]" inside "[Net Sales]", passes the Contains test, but the exact
                        // "[Sales]" replace does not change it.
                        if (this.tmpExpression.Contains(field.Caption.Trim() + "]") && field.Caption.Length > 0)
                        {
                            this.tmpExpression = this.tmpExpression.Replace("[" + field.Caption.Trim() + "]", "[" + field.Name.Trim() + "]");
                        }
                    }


                    MeasureField.UnboundType = FieldUnboundColumnType.Decimal;
                    MeasureField.UnboundExpression = this.tmpExpression;

                    // Type values other than the three listed leave CellFormat unchanged.
                    switch (calculatedMeasure.Type)
                    {
                        case "Liczbowe":
                            MeasureField.CellFormat = "###,###,###,###,##0.00;-###,###,###,###,##0.00";
                            break;
                        case "Walutowe":
                            MeasureField.CellFormat = "###,###,###,###,##0.00 zł;-###,###,###,###,##0.00 zł";
                            break;
                        case "Procentowe":
                            MeasureField.CellFormat = "p2";
                            break;
                    }
                    this.dialogResult = true;
                    this.CloseAction.Invoke();
                }
                else
                {
                    this.tmpExpression = calculatedMeasure.Expression;

                    foreach (var field in this.cubePivotGrid.PivotGrid.Fields)
                    {
                        if (this.tmpExpression.Contains(field.Caption.Trim() + "]") && field.Caption.Length > 0)
                        {
                            this.tmpExpression = this.tmpExpression.Replace("[" + field.Caption.Trim() + "]", "[" + field.Name.Trim() + "]");
                        }
                    }

                    MeasureField.UnboundType = FieldUnboundColumnType.Decimal;

                    // Derives the field name from the measure name. Polish letters with diacritics
                    // become ASCII letters. FormD then decomposes any remaining accented letters,
                    // and the regex turns every character outside A–Z, a–z and 0–9 into "_". For
                    // example, "Cena ś%" becomes "Cena_s_", and "é" ends up as "e_".
                    string str = this.calculatedMeasure.Name;
                    Regex rgx = new Regex("[^a-zA-Z0-9]");
                    string strWithPl = str.Replace("ł", "l").Replace("ó", "o").Replace("ą", "a").Replace("ę", "e").Replace("ś", "s").Replace("ć", "c").Replace("ż", "z").Replace("ź", "z");
                    strWithPl = strWithPl.Replace("Ł", "L").Replace("Ó", "O").Replace("Ą", "A").Replace("Ę", "E").Replace("Ś", "S").Replace("Ć", "C").Replace("Ż", "Z").Replace("Ź", "Z").Normalize(NormalizationForm.FormD);
                    str = rgx.Replace(strWithPl, "_");

                    int parsedInt;
                    // A leading digit gets a "_" prefix, so "3 Cena" becomes "_3_Cena". The string
                    // is not empty here, because CheckIfCorrect rejected an empty name and no
                    // replacement shortens the string.
                    if (Int32.TryParse(str[0].ToString(), out parsedInt))
                    {
                        str = "_" + str;
                    }

                    MeasureField.Name = str;

                    // The sanitized string replaces the typed name and also becomes the caption.
                    this.calculatedMeasure.Name = str;

                    MeasureField.Caption = this.calculatedMeasure.Name;
                    MeasureField.UnboundExpression = this.tmpExpression;

                    switch (calculatedMeasure.Type)
                    {
                        case "Liczbowe":
                            MeasureField.CellFormat = "###,###,###,###,##0.00;-###,###,###,###,##0.00";
                            break;
                        case "Walutowe":
                            MeasureField.CellFormat = "###,###,###,###,##0.00 zł;-###,###,###,###,##0.00 zł";
                            break;
                        case "Procentowe":
                            MeasureField.CellFormat = "p2";
                            break;
                    }

                    this.dialogResult = true;
                    this.CloseAction.Invoke();
                }
            }

        }

        private bool CheckIfCorrect()
        {
            // Checks run in this order, and the first failure shows its message and stops.
            if (string.IsNullOrEmpty(calculatedMeasure.Name))
            {
                ErrorInfoView.Show("Podaj nazwę miary.");
                return false;
            }

            if (string.IsNullOrEmpty(calculatedMeasure.Expression))
            {
                ErrorInfoView.Show("Podaj definicję miary.");
                return false;
            }

            // When editing, a check is made only if the name changed, and then against field
            // Names. A new measure is checked against existing Captions instead.
            if (!string.IsNullOrEmpty(previousName))
            {
                if (previousName != calculatedMeasure.Name)
                {
                    PivotGridField measure = cubePivotGrid.PivotGrid.Fields.GetFieldByName(calculatedMeasure.Name);
                    if (measure != null)
                    {
                        ErrorInfoView.Show("Istnieje miara o takiej nazwie.");
                        return false;
                    }
                }
            }
            else
            {
                if (cubePivotGrid.PivotGrid.Fields.ToList().Exists(x => x.Caption == calculatedMeasure.Name))
                {
                    ErrorInfoView.Show("Istnieje miara o takiej nazwie.");
                    return false;
                }
            }
            return true;
        }

        private void SetFormatList()
        {
            this.formats = new List<string>();
            this.formats.Add("Liczbowe");
            this.formats.Add("Walutowe");
            this.formats.Add("Procentowe");
        }

        private void SetFormat()
        {

            // A format containing a currency marker maps to "Walutowe", and one starting with "p"
            // maps to "Procentowe". Any other non-null format leaves Type unchanged, and a null
            // format sets "Liczbowe".
            if (measureField.CellFormat != null)
            {
                if (measureField.CellFormat.Contains("zł") || measureField.CellFormat.Contains("PLN") || measureField.CellFormat.Contains("USD") || measureField.CellFormat.Contains("EUR") || measureField.CellFormat.Contains("$") || measureField.CellFormat.Contains("€"))
                {
                    this.calculatedMeasure.Type = "Walutowe";
                }
                else if (measureField.CellFormat.StartsWith("p"))
                {
                    this.calculatedMeasure.Type = "Procentowe";
                }
            }
            else
            {
                this.calculatedMeasure.Type = "Liczbowe";
            }
        }

        private void SetGridView()
        {
            // Column FieldName is set to the pivot caption, so expressions written in the editor
            // refer to captions. The measure itself is left out by comparing its name, and so are
            // fields that are not the default summary display. Data-area fields come first, then
            // the rest.
            gridView = new GridControl();
            gridView.View = new TableView();
            gridView.View.UnboundExpressionEditorCreated += DxgridView_UnboundExpressionEditorCreated;
            gridView.Columns.Clear();
            foreach (var field in this.cubePivotGrid.PivotGrid.Fields)
            {
                if (field.Area == DevExpress.Xpf.PivotGrid.FieldArea.DataArea && field.Caption != "" && field.Name != this.calculatedMeasure.Name && field.SummaryDisplayType == FieldSummaryDisplayType.Default)
                {
                    GridColumn column = new GridColumn();

                    column.Name = field.Name;
                    column.FieldName = field.Caption;
                    column.Header = field.Caption;

                    gridView.Columns.Add(column);
                }
            }

            foreach (var field in this.cubePivotGrid.PivotGrid.Fields)
            {
                if (field.Area != DevExpress.Xpf.PivotGrid.FieldArea.DataArea && field.Caption != "" && field.Name != this.calculatedMeasure.Name && field.SummaryDisplayType == FieldSummaryDisplayType.Default)
                {
                    GridColumn column = new GridColumn();

                    column.Name = field.Name;
                    column.FieldName = field.Caption;
                    column.Header = field.Caption;

                    gridView.Columns.Add(column);
                }
            }
        }

        /// <summary>
        /// Handled = true replaces the default editor window with a 700×600 DXDialog that hosts the
        /// same editor control. Only OK copies the expression into the measure; Cancel keeps the
        /// previous one.
        /// </summary>
        private void DxgridView_UnboundExpressionEditorCreated(object sender, UnboundExpressionEditorEventArgs e)
        {
            e.Handled = true;
            DXDialog view = new DXDialog("Edytor wyrażeń", DialogButtons.OkCancel);
            view.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            view.SetSize(new System.Windows.Size(700, 600));
            BitmapImage bi3 = new BitmapImage();
            bi3.BeginInit();
            bi3.UriSource = new Uri("pack://application:,,,/Weldemex.BI.UserControls;component/Icons/miara_wyliczana_32_1.png", UriKind.Absolute);
            bi3.EndInit();
            view.Icon = bi3;
            e.ExpressionEditorMode = ExpressionEditorMode.AutoComplete;
            view.Content = e.ExpressionEditorControl;

            if (view.ShowDialog() == true)
            {
                calculatedMeasure.Expression = e.ExpressionEditorControl.Expression;
                RaisePropertyChanged("CalculatedMeasure");
            }
        }
    }
}
