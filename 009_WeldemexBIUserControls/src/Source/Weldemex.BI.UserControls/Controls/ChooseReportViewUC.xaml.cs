/*
 * A report picker control that shows the same bound items in two grids, DXDataGrid and
 * DXDataGridCard, and a toggle switch shows one of them and hides the other. The selection getters
 * read from whichever grid is visible. Drag events on DXDataGrid, double-clicks and the group
 * hyperlink clicks are passed on to public delegate fields that the host assigns, and each one
 * does nothing while its field is null. The ReportType column's filter popup gets a fixed list of
 * choices. Layout save, restore and multi-select apply only to DXDataGrid.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldemex.BI.UserControls
{
    /// <summary>
    /// Interaction logic for ChooseReportViewUC.xaml
    /// </summary>
    public partial class ChooseReportViewUC : UserControl, System.ComponentModel.INotifyPropertyChanged
    {

        /// <summary>
        /// Registered without metadata, so the default value is null and no change callback runs.
        /// </summary>
        public readonly static DependencyProperty CustomItemSourceProperty = DependencyProperty.Register("CustomItemSource",
                typeof(IEnumerable),
                typeof(ChooseReportViewUC));

        public readonly static DependencyProperty DragDropLabelProperty = DependencyProperty.Register("DragDropLabel",
               typeof(string),
               typeof(ChooseReportViewUC));

        /// <summary>
        /// These are plain delegate fields, not events: a host assignment with = replaces any
        /// earlier handler, and any holder of the control can invoke or clear them.
        /// </summary>
        public EventHandler ZmienGrupe;
        public EventHandler UsunZGrupy;
        public EventHandler DoubleClickHandler;
        public EventHandler DodajDoGrupy;
        public DragEventHandler DragOverHandler;
        public DragEventHandler DragEnterHandler;
        public DragEventHandler DragLeaveHandler;

        public ChooseReportViewUC()
        {
            // Keys are bound field names and values are column headers. Each pair is added to both
            // grids, so both show the same two columns.
            Dictionary<string, string> gridColumnInfo = new Dictionary<string, string>()
            {
                {"Name","Nazwa" },
                {"AuthorName","Autor"}
            };
            // Must run before the grid subscriptions below, because the named grid fields are
            // created here.
            this.InitializeComponent();

            // Only the table grid forwards drag events, so drags over DXDataGridCard reach no host
            // handler.
            this.DXDataGrid.DragOver += DXDataGrid_DragOver;
            this.DXDataGrid.DragEnter += DXDataGrid_DragEnter;
            this.DXDataGrid.DragLeave += DXDataGrid_DragLeave;
            this.Loaded += ChooseReportViewUC_Loaded;
            foreach (var item in gridColumnInfo)
            {
                DXDataGrid.Columns.Add(new GridColumn()
                {
                    Header = item.Value,
                    FieldName = item.Key,
                });
                DXDataGridCard.Columns.Add(new GridColumn()
                {
                    Header = item.Value,
                    FieldName = item.Key,
                });
            } 

        }

        private void ChooseReportViewUC_Loaded(object sender, RoutedEventArgs e)
        {
            // The search panel is opened only once the control has loaded, because it goes through
            // tableView.
            tableView.ShowSearchPanel(true);
        }

        private void DXDataGrid_DragLeave(object sender, DragEventArgs e)
        {
            this.DragLeaveHandler?.Invoke(sender, e);
        }

        private void DXDataGrid_DragEnter(object sender, DragEventArgs e)
        {
            this.DragEnterHandler?.Invoke(sender, e);
        }

        private void DXDataGrid_DragOver(object sender, DragEventArgs e)
        {
            this.DragOverHandler?.Invoke(sender, e);
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// In this file only the DragDropLabel setter calls this.
        /// </summary>
        internal void RaisePropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }

        public IEnumerable CustomItemSource
        {
            get { return (IEnumerable)GetValue(CustomItemSourceProperty); }
            set { SetValue(CustomItemSourceProperty, value); }
        }

        /// <summary>
        /// DXDataGridCard is checked first. When the toggle is checked its SelectedItems is
        /// returned, when unchecked DXDataGrid's is returned, and null is returned if neither grid
        /// is Visible.
        /// </summary>
        public IList CustomSelectedRows
        {
            get
            {
                if (DXDataGridCard.Visibility == Visibility.Visible)
                    return DXDataGridCard.SelectedItems;
                else
                    if (DXDataGrid.Visibility == Visibility.Visible)
                    return DXDataGrid.SelectedItems;
                else
                    return null;
            }
        }

        /// <summary>
        /// Uses the same visibility order as CustomSelectedRows and returns null when both grids
        /// are hidden.
        /// </summary>
        public object CustomFocusedRow
        {
            get
            {
                if (DXDataGridCard.Visibility == Visibility.Visible)
                    return DXDataGridCard.SelectedItem;
                else if (DXDataGrid.Visibility == Visibility.Visible)
                    return DXDataGrid.SelectedItem;
                else
                    return null;
            }
        }


        public string DragDropLabel
        {
            get { return (string)GetValue(DragDropLabelProperty); }
            // PropertyChanged is raised only when code assigns through this setter. A binding or
            // style that sets the dependency property directly skips the wrapper and raises
            // nothing.
            set
            {
                SetValue(DragDropLabelProperty, value);
                RaisePropertyChanged("DragDropLabel");
            }
        }

        /// <summary>
        /// The original sender and mouse arguments pass through unchanged, so the handler can tell
        /// where the double-click came from.
        /// </summary>
        private void ContentControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.DoubleClickHandler != null)
                this.DoubleClickHandler(sender, e);
        }


        private void TableView1_ShowFilterPopup(object sender, FilterPopupEventArgs e)
        {
            // Filter popups of every other column keep their default items.
            if (e.Column.FieldName != "ReportType") return;
            // Holds four entries. The first has an empty CustomComboBoxItem as its EditValue, and
            // the other three each hold a criterion that compares ReportType with a fixed name.
            // Display texts come from resources, and an entry shows null text if its resource is
            // not a string.
            List<object> comboBoxItemSource = new List<object>()
            {
                new CustomComboBoxItem()
                {
                    DisplayValue=this.FindResource("rtypeAll") as string,
                    EditValue= new CustomComboBoxItem()
                 },
                  new CustomComboBoxItem()
                {
                     DisplayValue=this.FindResource("rtypeChart") as string,
                     EditValue= CriteriaOperator.Parse(string.Format("[ReportType] == 'Chart'"))
                 },
                    new CustomComboBoxItem()
                {
                    DisplayValue=this.FindResource("rtypeMesh") as string,
                    EditValue= CriteriaOperator.Parse(string.Format("[ReportType] == 'Mesh'"))
                },
                    new CustomComboBoxItem()
                {
                    DisplayValue= this.FindResource("rtypeReport") as string,
                    EditValue= CriteriaOperator.Parse(string.Format("[ReportType] == 'Report'"))
                },
            };

            // A new list is built and assigned every time the popup opens.
            e.ComboBoxEdit.ItemsSource = comboBoxItemSource;
        }



        /// <summary>
        /// Forwards the click to the host's UsunZGrupy handler, if one is set.
        /// </summary>
        private void HLinkUsunZGrupy_Click(object sender, RoutedEventArgs e)
        {

            if (this.UsunZGrupy != null)
                this.UsunZGrupy(sender, e);
        }

        /// <summary>
        /// Forwards the click to the host's ZmienGrupe handler, if one is set.
        /// </summary>
        private void HLinkZmienGrupe_Click(object sender, RoutedEventArgs e)
        {
            if (this.ZmienGrupe != null)
                this.ZmienGrupe(sender, e);

        }
        #region public methods
        /// <summary>
        /// Zezwala wybrać wiele raportów
        /// </summary>
        public void SetMultiselectMode()
        {
            // DXDataGridCard keeps its own selection mode, so in card mode multi-select depends on
            // its own setup.
            this.DXDataGrid.SelectionMode = MultiSelectMode.Row;
        }

        /// <summary>
        /// Zapisanie layoutu (kolumn i ich ustawienia)  do pliku
        /// </summary>
        /// <param name="path">Ścieżka do pliku</param>
        public void SaveLayout(string path)
        {
            // Only DXDataGrid's layout is written, so DXDataGridCard's column settings are not
            // saved.
            DXDataGrid.SaveLayoutToXml(path);
        }
        /// <summary>
        /// Odczytuje layout (kolumn i ich ustawienia) z pliku
        /// </summary>
        /// <param name="path">Ścieżka do pliku</param>
        public void RestoreLayout(string path)
        {
            // Errors such as a missing or unreadable file are shown to the user through
            // ErrorInfoView and not rethrown, so the caller cannot tell that the restore failed.
            try
            {
                DXDataGrid.RestoreLayoutFromXml(path);
            }
            catch (Exception ex)
            {
                ErrorInfoView.Show(ex);
            }
        }
        #endregion

        /// <summary>
        /// Forwards the click to the host's DodajDoGrupy handler, if one is set.
        /// </summary>
        private void HLinkDodajDoGrupy_Click(object sender, RoutedEventArgs e)
        {
            if (this.DodajDoGrupy != null)
                this.DodajDoGrupy(sender, e);
        }

        private void ToggleSwitch_Checked(object sender, RoutedEventArgs e)
        {

            // Skips the switch while either grid field is still null, for example if the handler
            // runs before both are assigned.
            if (DXDataGrid != null && DXDataGridCard != null)
            {
                DXDataGridCard.Visibility = Visibility.Visible;
                // Hidden keeps the grid's layout space, unlike Collapsed. From here on the
                // selection getters read DXDataGridCard.
                DXDataGrid.Visibility = Visibility.Hidden;
            }
        }

        private void ToggleSwitch_Unchecked(object sender, RoutedEventArgs e)
        {

            if (DXDataGrid != null && DXDataGridCard != null)
            {
                // Brings back the table grid, so the selection getters read DXDataGrid again.
                DXDataGrid.Visibility = Visibility.Visible;
                DXDataGridCard.Visibility = Visibility.Hidden;

            }
        }

    }
}
