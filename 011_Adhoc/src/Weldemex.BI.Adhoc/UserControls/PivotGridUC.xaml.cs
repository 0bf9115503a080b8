using DevExpress.Charts.Designer;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.Docking.VisualElements;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.PivotGrid;
using DevExpress.Xpf.PivotGrid.Internal;
using DevExpress.Xpf.Printing;
using Weldemex.BI.Adhoc.View;
using Weldemex.BI.Data;
using Weldemex.BI.Data.DataLayer;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.LoaderSavers;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Framework;
using Weldemex.BI.UserControls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;

namespace Weldemex.BI.Adhoc.UserControls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.ComponentModel;
    using System.Windows.Input;
    using System.Windows.Data;

    /// <summary>
    /// Interaction logic for PivotGridUC.xaml
    /// </summary>
    public partial class PivotGridUC : UserControl, IPivotGridUC, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults to Collapsed; SetParameterList switches it to Visible only when the data source
        /// declares at least one parameter, so the parameter button stays hidden for parameterless
        /// sources.
        /// </summary>
        public static readonly DependencyProperty CanOpenParameterViewProperty = DependencyProperty.Register(
            "CanOpenParameterView", typeof(Visibility), typeof(PivotGridUC), new PropertyMetadata(Visibility.Collapsed));

        public Visibility CanOpenParameterView
        {
            get { return (Visibility)GetValue(CanOpenParameterViewProperty); }
            set { SetValue(CanOpenParameterViewProperty, value); }
        }
        public System.Data.DataTable DT;
        /// <summary>
        /// Raised from bShowDetails_ItemClick with the menu item's own sender and arguments;
        /// nothing is raised when no handler is attached.
        /// </summary>
        public event ItemClickEventHandler ShowDetailsClick;

        /// <summary>
        /// Per-field display settings (mask, null text, caption, thousands scaling, percentage
        /// display type) read by the custom cell events and applied by SetFormatFields. Some
        /// handlers use this field directly and others the property; both see the same collection
        /// until SetFormatFields replaces it with a new one.
        /// </summary>
        private ObservableCollection<CustomFieldFormat> formatFields;
        public ObservableCollection<CustomFieldFormat> FormatFields
        {
            get { return formatFields; }
            set
            {
                formatFields = value;
                RaisePropertyChanged("FormatFields");
            }
        }

        private AllowHideFieldsType allowHideFields;
        public AllowHideFieldsType AllowHideFields
        {
            get { return allowHideFields; }
            set
            {
                allowHideFields = value;
                RaisePropertyChanged("AllowHideFields");
            }
        }

        private bool showFilterHeaders;
        public bool ShowFilterHeaders
        {
            get { return showFilterHeaders; }
            set
            {
                showFilterHeaders = value;
                RaisePropertyChanged("ShowFilterHeaders");
            }
        }

        /// <summary>
        /// The five percentage display types that the field header menu can add as copies of a
        /// measure; pivotGrid_CustomCellDisplayText blanks grand total cells for any data field
        /// using one of them.
        /// </summary>
        private DevExpress.Xpf.PivotGrid.FieldSummaryDisplayType[] fieldSummaryDisplayTypes;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every setter in this class passes its property name explicitly, so the CallerMemberName
        /// default is only used if a caller omits the argument.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The steps run in a fixed order: SetParameterList must come before GetDataSource because
        /// it can replace Table and parameter values from the saved analysis, and the charts and
        /// series lists must exist before SetDefault preselects series. An empty table argument is
        /// kept only when the analysis has not been saved yet (Id is 0).
        /// </summary>
        public PivotGridUC(Analysis analysis, SelectedTab selectedTab, string table = "")
        {
            InitializeComponent();
            this.analysis = analysis;
            this.Table = table;
            this.Caption = analysis.Name;
            // Both the public Owner and the explicit IPivotGridUC.Owner are set to the same
            // current owner window.
            this.Owner = ((IPivotGridUC)this).Owner = OwnerWindow.Current;
            this.FormatFields = new ObservableCollection<CustomFieldFormat>();
            // Each LoadChart call also places its chart into the matching dock panel; the
            // dictionary keys equal each chart's Tag and the keys of ChartsAvailableSeries, which
            // SetChartTypes, LoadCharts and ResetChart rely on.
            this.Charts = new Dictionary<string, ChartControl>
            {
                { "XYZ2D", LoadChartXY2D() }, { "XYZ3D", LoadChartXY3D() }, { "Simple2D", LoadChartSimple2D() }, { "Simple3D", LoadChartSimple3D() }, { "Radar", LoadChartRadar() }
            };
            this.fieldSummaryDisplayTypes = new[] { FieldSummaryDisplayType.PercentOfColumn, FieldSummaryDisplayType.PercentOfColumnGrandTotal, FieldSummaryDisplayType.PercentOfRow, FieldSummaryDisplayType.PercentOfRowGrandTotal, FieldSummaryDisplayType.PercentOfGrandTotal };
            // Both layout files live in the shared XML layout folder: AdhocLayout.xml holds the
            // user's dock layout written by SaveLayout, AdhocDefaultLayout.xml holds the snapshot
            // taken a few lines below for RestoreDefaultLayout.
            this.XmlPath = Path.Combine(MainSDataLayer.GetXMLLayoutPathPath(), "AdhocLayout.xml");
            this.DefaultXMLPath = Path.Combine(MainSDataLayer.GetXMLLayoutPathPath(), "AdhocDefaultLayout.xml");
            // Save permission is computed once here; CanSave is get-only, so it is not
            // re-evaluated later for this control.
            this.CanSave = Weldemex.BI.Data.Service.DataPermissionService.CanSave(analysis);
            SetParameterList(analysis);

            // Passing false uses the data source already attached to the analysis instead of
            // reloading it through DataService; the loop below casts the result to DataTable, so
            // the data source must return one.
            this.pivotGrid.DataSource = GetDataSource(false);
            foreach (DataColumn column in ((DataTable)this.pivotGrid.DataSource).Columns)
            {
                PivotGridField field = this.pivotGrid.Fields.Add();
                field.FieldName = field.Caption = column.ColumnName;
                // Field names may contain only ASCII letters and digits; for example a column "Net
                // Value (PLN)" yields the name "fieldNetValuePLN", while Caption and FieldName
                // keep the raw column name.
                field.Name = System.Text.RegularExpressions.Regex.Replace("field" + column.ColumnName, "[^a-zA-Z0-9]", "");
                // Every generated field starts hidden; the area assignment below only decides
                // where the field appears once the user shows it.
                field.Visible = false;
                var type = GetUnboundType(column.DataType);
                // GetUnboundType maps decimal, double and float to Decimal and int and long to
                // Integer (nullable forms included); other numeric types such as short fall
                // through to String and are not treated as measures here.
                if (type == UnboundColumnType.Decimal || type == UnboundColumnType.Integer)
                {
                    field.DisplayFolder = "Miary";
                    field.Area = FieldArea.DataArea;
                }
                else if (type == UnboundColumnType.DateTime)
                    CreateDateHierarchy(field, this.pivotGrid);
            }
            // SetDefault runs before the snapshot so that the saved default reflects the initial
            // filter header and series setup.
            SetDefault();
            // This overwrites AdhocDefaultLayout.xml every time a control is constructed, so the
            // "default" is always the layout defined in the XAML at construction time.
            this.dockManager.SaveLayoutToXml(this.DefaultXMLPath);

            // Handlers are attached only after all fields are built, so adding and configuring
            // fields above does not run PivotGrid_FieldVisibleChanged.
            this.dockManager.DockItemActivated += DockManager_DockItemActivated;
            this.pivotGrid.FieldVisibleChanged += PivotGrid_FieldVisibleChanged;
            this.pivotGrid.ShownFieldList += PivotGrid_ShownFieldList;
            // Opens the 2D chart panel when the caller asked for the chart tab, otherwise the
            // pivot panel.
            ShowElement(selectedTab == SelectedTab.Chart ? GridsFromPivotUC.Chart2D : GridsFromPivotUC.Pivot);
        }

        /// <summary>
        /// Percentage copies (SummaryDisplayType not Default) are removed from the grid entirely
        /// when hidden, together with their format entry matched by field name and display type
        /// text, while ordinary fields are only hidden. When no format entry matches, frm is null
        /// and ObservableCollection.Remove just returns false.
        /// </summary>
        private void PivotGrid_FieldVisibleChanged(object sender, PivotFieldEventArgs e)
        {
            if (e.Field != null && e.Field.SummaryDisplayType != DevExpress.Xpf.PivotGrid.FieldSummaryDisplayType.Default && !e.Field.Visible)
            {
                pivotGrid.Fields.Remove(e.Field);
                var frm = formatFields.FirstOrDefault(x => x.FieldName == e.Field.FieldName && x.SummaryDisplayType == e.Field.SummaryDisplayType.ToString());
                formatFields.Remove(frm);
            }
        }

        /// <summary>
        /// Keeps SelectedControl and SelectedChartControl in step with the active dock panel. For a
        /// panel whose content is not a chart, the as-cast sets SelectedChartControl to null, which
        /// clears the chart type lists through SetChartTypes. When the active item is not a
        /// LayoutPanel only SelectedControl is cleared and SelectedChartControl keeps its previous
        /// value.
        /// </summary>
        private void DockManager_DockItemActivated(object sender, DockItemActivatedEventArgs ea)
        {
            var panel = this.dockManager.ActiveDockItem as LayoutPanel;
            if (panel != null)
            {
                this.SelectedControl = panel.Content;
                this.SelectedChartControl = panel.Content as ChartControl;
            }
            else
            {
                this.SelectedControl = null;
            }
        }

        /// <summary>
        /// Starts from the parameters the data source declares and, for a saved analysis, overlays
        /// stored values by matching name; stored parameters with no declared counterpart are
        /// ignored and declared ones without a stored value keep their defaults. Table is also
        /// replaced by the saved table name.
        /// </summary>
        private void SetParameterList(Analysis analysis)
        {
            this.Parameters = analysis.DataSource.GetParameters();
            if (analysis.Id != 0)
            {
                // GetCubeFormat deserializes the whole saved analysis; only Table and Parameters
                // are used here, and the using block disposes the result afterwards.
                using (CubeFormat cubeFormat = GetCubeFormat())
                {
                    this.Table = cubeFormat?.Table;
                    List<IParameter> parameters = cubeFormat?.Parameters.Select(x => x.GetQueryParameter()).ToList();

                    foreach (var parameter in parameters)
                    {
                        var param = this.Parameters.FirstOrDefault(x => x.Name == parameter.Name);
                        if (param != null)
                            param.Value = parameter.Value;
                    }
                }
            }
            if (this.Parameters.Count > 0)
                this.CanOpenParameterView = Visibility.Visible;
        }

        /// <summary>
        /// Subscribed in the constructor but has no body, so showing the field list triggers
        /// nothing extra.
        /// </summary>
        private void PivotGrid_ShownFieldList(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Applies the user's saved dock layout, when the file exists, and the field list layout
        /// stored as enum text in FieldListLayout.txt. Text that does not parse as a
        /// FieldListLayout member leaves the current setting; any exception is shown to the user
        /// instead of propagating.
        /// </summary>
        public void RestoreLayout()
        {
            try
            {
                if (this.XmlPath != "" && File.Exists(this.XmlPath))
                {
                    this.dockManager.RestoreLayoutFromXml(this.XmlPath);
                }

                string filePath = Path.Combine(MainSDataLayer.GetXMLLayoutPathPath(), "FieldListLayout.txt");

                if (File.Exists(filePath))
                {
                    string line = File.ReadAllText(filePath);
                    FieldListLayout fieldListLayout;
                    if (Enum.TryParse(line, out fieldListLayout))
                        this.pivotGrid.FieldListLayout = fieldListLayout;
                }
            }
            catch (Exception ex)
            {
                ErrorInfoView.Show(ex);
            }
        }

        /// <summary>
        /// Initial look for a freshly built control: filter headers on, fields may always be
        /// hidden, and the chart series lists rebuilt and, for new analyses, preselected.
        /// </summary>
        private void SetDefault()
        {
            this.ShowFilterHeaders = true;
            this.AllowHideFields = AllowHideFieldsType.Always;
            SetChartsAvailableSeries();
            SetSelectedSeries();
        }

        /// <summary>
        /// Only new analyses (Id 0) preselect the first series of each chart key; for saved
        /// analyses ChartsSelectedSeries stays empty, so SetChartTypes leaves SelectedChartType
        /// null and the series template comes from the loaded chart layout instead.
        /// </summary>
        private void SetSelectedSeries()
        {
            if (this.analysis.Id == 0)
            {
                foreach (var item in ChartsAvailableSeries)
                {
                    ChartsSelectedSeries[item.Key] = item.Value.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Builds, per chart key, the list offered in the chart type selector. Each entry's Content
        /// is a series template using "Arguments" and "Values" as data members, which together with
        /// the diagrams' SeriesDataMember "Series" are the member names the pivot grid's
        /// ChartDataSource exposes. The last entry of each list has no Content and is handled by
        /// ChangeSelectedChartType as a reset that rebuilds the chart.
        /// </summary>
        private void SetChartsAvailableSeries()
        {
            // Both dictionaries are replaced rather than cleared, so any earlier selection is
            // discarded and bindings get PropertyChanged for the new instances.
            ChartsSelectedSeries = new Dictionary<string, ValueSelectorItem>();

            ChartsAvailableSeries = new Dictionary<string, ObservableCollection<ValueSelectorItem>>();
            ChartsAvailableSeries.Add("XYZ2D", new ObservableCollection<ValueSelectorItem>() {
                new ValueSelectorItem(){DisplayName = "Bar Series",Content = new BarSideBySideSeries2D(){
                    ArgumentDataMember = "Arguments",
                    ValueDataMember = "Values",
                    Model = new FlatGlassBar2DModel()}},

                new ValueSelectorItem(){DisplayName = "Bar Full-Stacked Series",Content = new BarFullStackedSeries2D(){
                    ArgumentDataMember = "Arguments",
                    ValueDataMember = "Values",
                    Model = new FlatGlassBar2DModel()}},

                new ValueSelectorItem(){DisplayName = "Line Series",Content = new LineSeries2D(){
                    ArgumentDataMember = "Arguments",
                    ValueDataMember = "Values",
                    MarkerModel = new CircleMarker2DModel()
                    }},

                new ValueSelectorItem(){DisplayName = "Area Series",Content = new AreaSeries2D(){
                    ArgumentDataMember = "Arguments",
                    ValueDataMember = "Values",
                    MarkerModel = new CircleMarker2DModel()
                    }},
                new ValueSelectorItem(){DisplayName = "Resetuj"},
            });

            // 3D bar and full-stacked area templates for the XYDiagram3D chart.
            ChartsAvailableSeries.Add("XYZ3D", new ObservableCollection<ValueSelectorItem>() {
                new ValueSelectorItem(){DisplayName = "Bar Series",Content = new BarSideBySideSeries3D(){
                    ArgumentDataMember = "Arguments",
                    ValueDataMember = "Values"}},

                new ValueSelectorItem(){DisplayName = "Area Full Stacked" ,Content = new  AreaFullStackedSeries3D(){
                    ArgumentDataMember = "Arguments",
                    ValueDataMember = "Values"}},
                    new ValueSelectorItem(){DisplayName = "Resetuj"}});

            // Pie and funnel templates for the SimpleDiagram2D chart; both need a simple diagram,
            // which is why they sit under their own key.
            ChartsAvailableSeries.Add("Simple2D", new ObservableCollection<ValueSelectorItem>() {
                    new ValueSelectorItem(){DisplayName = "PieSeries2D",Content = new PieSeries2D() {
                        ArgumentDataMember = "Arguments",
                        ValueDataMember = "Values" }},

                    new ValueSelectorItem(){DisplayName = "PieSeries2D Funnel", Content= new FunnelSeries2D() {
                        ArgumentDataMember = "Arguments",
                        ValueDataMember = "Values"}},
                         new ValueSelectorItem(){DisplayName = "Resetuj"}});
            // The single 3D pie template, created separately and used as the only real choice for
            // the Simple3D chart.
            PieSeries3D pieSeries1 = new PieSeries3D()
            {
                ArgumentDataMember = "Arguments",
                ValueDataMember = "Values",
            };

            ChartsAvailableSeries.Add("Simple3D", new ObservableCollection<ValueSelectorItem>() {
                    new ValueSelectorItem(){DisplayName = "Simple3D",Content = pieSeries1},
                    new ValueSelectorItem(){DisplayName = "Resetuj"}});

            // Radar point and line templates; LoadChartRadar also starts its chart with a radar
            // point template so it shows data before any selection.
            ChartsAvailableSeries.Add("Radar", new ObservableCollection<ValueSelectorItem>() {
                new ValueSelectorItem(){DisplayName = "Radar Point",Content = new RadarPointSeries2D(){
                    ArgumentDataMember = "Arguments",
                    ValueDataMember = "Values"}},
                new ValueSelectorItem(){DisplayName = "Radar Line",Content = new RadarLineSeries2D(){
                    ArgumentDataMember = "Arguments",
                    ValueDataMember = "Values"}},
                new ValueSelectorItem(){DisplayName = "Resetuj"}});

        }

        /// <summary>
        /// Adds year, half-year, quarter, month and day fields computed from the date column by
        /// criteria expressions, all as text and all rendering a null date as '(Puste)'. For a date
        /// in month 5 the expressions give its year, '1 półrocze' (month ≤ 6), '2 kwartał' (first
        /// true test is ≤ 6) and '05 maj'.
        /// </summary>
        private void CreateDateHierarchy(PivotGridField field, PivotGridControl pivotGrid)
        {
            // Default grouping keeps the source field on raw date values; the grouping levels come
            // only from the derived fields.
            field.GroupInterval = DevExpress.Xpf.PivotGrid.FieldGroupInterval.Default;

            string yearExpression = "Iif([{0}] Is Null, '(Puste)', GetYear([{0}]))";
            AddDateAtribute(field, pivotGrid, yearExpression, "ROK");

            string halfYearExpression = "Iif([{0}] Is Null, '(Puste)', Iif(GetMonth([{0}]) <=6,'1 półrocze','2 półrocze'))";
            AddDateAtribute(field, pivotGrid, halfYearExpression, "PÓŁROCZE");

            // Iif with several condition/value pairs is evaluated as a chain: the first true
            // condition wins, so month 8 fails the ≤ 3 and ≤ 6 tests and yields '3 kwartał'.
            string quarterExpression = "Iif([{0}] Is Null, '(Puste)', GetMonth([{0}]) <= 3, '1 kwartał', GetMonth([{0}]) <= 6, '2 kwartał', GetMonth([{0}]) <= 9, '3 kwartał', GetMonth([{0}]) <= 12, '4 kwartał', '(Puste)')";
            AddDateAtribute(field, pivotGrid, quarterExpression, "KWARTAŁ");

            // Month labels start with a two-digit number so that the ascending text sort set in
            // AddDateAtribute matches calendar order ('02 luty' before '10 październik').
            string monthExpression = "Iif([{0}] Is Null, '(Puste)', IsJanuary([{0}]), '01 styczeń', IsFebruary([{0}]), '02 luty', IsMarch([{0}]), '03 marzec', IsApril([{0}]), '04 kwiecień', IsMay([{0}]), '05 maj', IsJune([{0}]), '06 czerwiec', IsJuly([{0}]), '07 lipiec', IsAugust([{0}]), '08 sierpień', IsSeptember([{0}]), '09 wrzesień', IsOctober([{0}]), '10 październik', IsNovember([{0}]), '11 listopad', IsDecember([{0}]), '12 grudzień', '(Puste)')";
            AddDateAtribute(field, pivotGrid, monthExpression, "MIESIĄC");

            // The null placeholder is padded with three spaces to ten characters (7 + 3), so
            // Substring(0, 10) always has ten characters to take; for real dates it keeps the
            // first ten characters of the date's text form, dropping the time part.
            string dayExpression = "Substring(Iif([{0}] Is Null, '(Puste)   ', GetDate([{0}])), 0, 10)";
            AddDateAtribute(field, pivotGrid, dayExpression, "DZIEŃ");

            // The source date field is grouped with its derived fields in the same field list
            // folder.
            field.DisplayFolder = "Wymiary czasowe";
        }
        /// <summary>
        /// For a column "Date" and name "ROK" this creates UnboundFieldName "fieldDateROK",
        /// FieldName "Date.ROK", caption "Date (ROK)" and the expression with every {0} replaced by
        /// "Date". The Name strips non-ASCII letters, so "MIESIĄC" contributes "MIESIC". Tag points
        /// back at the source field, and the new field starts hidden in the filter area.
        /// </summary>
        private PivotGridField AddDateAtribute(PivotGridField field, PivotGridControl pivotGrid, string str, string name)
        {
            PivotGridField pField = pivotGrid.Fields.Add();
            pField.DisplayFolder = "Wymiary czasowe";
            pField.UnboundFieldName = "field" + field.FieldName + name;
            pField.Name = System.Text.RegularExpressions.Regex.Replace(pField.UnboundFieldName, "[^a-zA-Z0-9]", "");
            pField.FieldName = field.FieldName + "." + name;
            pField.SortOrder = FieldSortOrder.Ascending;
            pField.UnboundExpression = string.Format(str, field.FieldName);
            pField.UnboundType = DevExpress.Xpf.PivotGrid.FieldUnboundColumnType.String;
            pField.Caption = field.FieldName + " (" + name + ")";
            pField.Tag = field;
            pField.Visible = false;
            pField.Area = DevExpress.Xpf.PivotGrid.FieldArea.FilterArea;
            return pField;
        }

        public Window Owner { get; private set; }

        /// <summary>
        /// Returns the theme applied to this control so the chart designer window can open with the
        /// same theme.
        /// </summary>
        private Theme GetTheme()
        {
            Theme theme = ThemeManager.GetTheme(this);
            return theme;
        }

        /// <summary>
        /// Opens the modal DevExpress chart designer on the given chart; a null chart does nothing.
        /// When the designer returns true the changes were applied to the chart, so the analysis is
        /// marked changed and the chart's resulting series template is recorded as a custom chart
        /// type entry.
        /// </summary>
        private void OpenChartDesigner(ChartControl chart)
        {
            try
            {
                if (chart == null)
                    return;

                ChartDesigner chartDesigner = new ChartDesigner(chart);
                bool? overwriteChart = chartDesigner.Show(OwnerWindow.Current, GetTheme(), DesignerWindowKind.Full);
                if (overwriteChart == true)
                {
                    this.IsChanged = true;
                    SetChartType(chart);
                }
            }
            catch (Exception ex)
            {
                ErrorInfoView.Show(ex);
            }
        }

        /// <summary>
        /// Looks for the custom entry, identified by an empty DisplayName, in the list for this
        /// chart's Tag and stores the current series template in it, creating the entry when
        /// absent. The new entry is added to SelectedChartTypes, which is the same collection
        /// object as ChartsAvailableSeries for this tag when SetChartTypes found the tag, so it
        /// stays available. Setting SelectedChartType then runs ChangeSelectedChartType, which
        /// applies the template and rebinds labels.
        /// </summary>
        private void SetChartType(ChartControl chart)
        {
            var selected = this.ChartsAvailableSeries[chart.Tag.ToString()].FirstOrDefault(x => x.DisplayName == "");
            if (selected != null)
            {
                selected.Content = chart.Diagram.SeriesTemplate;
            }
            else
            {
                selected = new ValueSelectorItem() { Content = chart.Diagram.SeriesTemplate, DisplayName = "" };
                this.SelectedChartTypes.Add(selected);
            }
            this.SelectedChartType = selected;
        }

        /// <summary>
        /// Binds the current series template's label visibility one-way to this control's
        /// LabelsVisibility; it must run again after each template change because a new template
        /// carries no binding, and nothing happens when the diagram has no template yet.
        /// </summary>
        private void SetBindingLabelsVisibility(ChartControl chart)
        {
            chart.Diagram.SeriesTemplate?.SetBinding(Series.LabelsVisibilityProperty, new Binding("LabelsVisibility") { Source = this, Mode = BindingMode.OneWay });
        }

        /// <summary>
        /// Toggled from outside this class; it reaches charts only through the binding set in
        /// SetBindingLabelsVisibility.
        /// </summary>
        public static readonly DependencyProperty LabelsVisibilityProperty = DependencyProperty.Register(
            "LabelsVisibility", typeof(bool), typeof(PivotGridUC), new PropertyMetadata(false));

        public bool LabelsVisibility
        {
            get { return (bool)GetValue(LabelsVisibilityProperty); }
            set { SetValue(LabelsVisibilityProperty, value); }
        }

        /// <summary>
        /// Rebinds the sender chart to the pivot's chart data each time it becomes visible, so a
        /// chart in a hidden panel picks up pivot changes made while it was hidden; the type check
        /// guards the unboxing of NewValue.
        /// </summary>
        private void chartControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue.GetType() == typeof(bool))
            {
                bool isVisible = (bool)e.NewValue;
                if (isVisible)
                    BindChart(this.pivotGrid, (ChartControl)sender);
            }
        }

        /// <summary>
        /// Assigns pivotGrid.ChartDataSource, the pivot's current cells exposed as
        /// series/argument/value rows, to the chart.
        /// </summary>
        private void BindChart(PivotGridControl mainPivot, ChartControl chartControl)
        {
            chartControl.DataSource = this.pivotGrid.ChartDataSource;
        }
        #region chart

        /// <summary>
        /// Each LoadChart method builds a fresh chart with its Tag key, hooks the visibility
        /// handler and replaces its panel's content; ResetChart calls them again to rebuild a chart
        /// from scratch. AutoGrid is off so the qualitative X axis does not decide grid spacing on
        /// its own.
        /// </summary>
        public ChartControl LoadChartXY2D()
        {
            var chart = new ChartControl() { Tag = "XYZ2D", Diagram = new XYDiagram2D() { SeriesDataMember = "Series", AxisX = new AxisX2D() { QualitativeScaleOptions = new QualitativeScaleOptions() { AutoGrid = false } } } };
            chart.IsVisibleChanged += Chart_IsVisibleChanged;
            panelChart.Content = chart;
            return chart;
        }
        public ChartControl LoadChartXY3D()
        {
            var chart = new ChartControl() { Tag = "XYZ3D", Diagram = new DevExpress.Xpf.Charts.XYDiagram3D() { SeriesDataMember = "Series" } };

            chart.IsVisibleChanged += Chart_IsVisibleChanged;
            panelChart3D.Content = chart;
            return chart;
        }
        public ChartControl LoadChartSimple2D()
        {
            var chart = new ChartControl() { Tag = "Simple2D", Diagram = new SimpleDiagram2D() { SeriesDataMember = "Series" }, Legend = new Legend() };
            chart.IsVisibleChanged += Chart_IsVisibleChanged;
            panelChartSimple2D.Content = chart;
            return chart;
        }
        public ChartControl LoadChartSimple3D()
        {
            var chart = new ChartControl() { Tag = "Simple3D", Diagram = new SimpleDiagram3D() { SeriesDataMember = "Series" }, Legend = new Legend() };

            chart.IsVisibleChanged += Chart_IsVisibleChanged;
            panelChartSimple3D.Content = chart;
            return chart;
        }
        public ChartControl LoadChartRadar()
        {
            // Unlike the other charts, the radar chart starts with a radar point series template,
            // so it renders data before the user picks a chart type.
            var chart = new ChartControl() { Tag = "Radar", Diagram = new RadarDiagram2D() { SeriesDataMember = "Series", SeriesTemplate = new RadarPointSeries2D() { ArgumentDataMember = "Arguments", ValueDataMember = "Values" } } };

            chart.IsVisibleChanged += Chart_IsVisibleChanged;
            panelChartRadar.Content = chart;
            return chart;
        }

        /// <summary>
        /// Same rebind-on-visible logic as chartControl_IsVisibleChanged, used by every chart
        /// created in the LoadChart methods.
        /// </summary>
        private void Chart_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue.GetType() == typeof(bool))
            {
                bool isVisible = (bool)e.NewValue;
                if (isVisible)
                    BindChart(this.pivotGrid, (ChartControl)sender);
            }
        }
        #endregion
        #region customCellSetup
        /// <summary>
        /// Runs three adjustments in order: data fields with a Custom summary type show nothing in
        /// any total cell; empty text is replaced by the field's configured NullText; and fields
        /// showing a percentage display type show nothing in grand total cells. The last step runs
        /// after the NullText step, so percentage grand totals stay empty even when a NullText is
        /// set.
        /// </summary>
        private void pivotGrid_CustomCellDisplayText(object sender, PivotCellDisplayTextEventArgs e)
        {
            if (e.DataField != null && e.DataField.SummaryType == FieldSummaryType.Custom && (e.ColumnValueType != FieldValueType.Value || e.RowValueType != FieldValueType.Value))
                e.DisplayText = "";

            // Formats are matched by field name only, so a percentage copy that shares its base
            // field's name gets the first matching entry.
            var format = FormatFields.FirstOrDefault(x => x.FieldName == e.DataField?.FieldName);
            if (format != null && string.IsNullOrEmpty(e.DisplayText?.ToString()))
            {
                e.DisplayText = format.NullText;
            }
            if (e.DataField != null &&
             fieldSummaryDisplayTypes.Contains(e.DataField.SummaryDisplayType))
            {
                if (e.RowValueType == FieldValueType.GrandTotal || e.ColumnValueType == FieldValueType.GrandTotal)
                {
                    e.DisplayText = String.Empty;
                }
            }
        }

        private void pivotGrid_CustomCellValue(object sender, PivotCellValueEventArgs e)
        {
            if (e.DataField != null)
            {
                var format = FormatFields.FirstOrDefault(x => x.FieldName == e.DataField.FieldName);
                if (e.Value != null && format?.FormatMeasure == FormatMeasure.Tysiące)
                {
                    e.Value = Convert.ToDouble(e.Value) / 1000;
                }
            }
        }

        /// <summary>
        /// Reports, as the custom value, the precomputed figure matching the data field's summary
        /// type; types not listed here, and a null data field, keep the plain Summary assigned
        /// first.
        /// </summary>
        private void pivotGrid_CustomSummary(object sender, PivotCustomSummaryEventArgs e)
        {
            e.CustomValue = e.SummaryValue.Summary;
            if (e.DataField == null)
                return;
            switch (e.DataField.SummaryType)
            {
                case FieldSummaryType.Sum:
                    {
                        e.CustomValue = e.SummaryValue.Summary;
                        break;
                    }
                case FieldSummaryType.Min:
                    {
                        e.CustomValue = e.SummaryValue.Min;
                        break;
                    }
                case FieldSummaryType.Max:
                    {
                        e.CustomValue = e.SummaryValue.Max;
                        break;
                    }
                case FieldSummaryType.Count:
                    {
                        e.CustomValue = e.SummaryValue.Count;
                        break;
                    }
                case FieldSummaryType.Average:
                    {
                        e.CustomValue = e.SummaryValue.Average;
                        break;
                    }
                case FieldSummaryType.Custom:
                    {
                        e.CustomValue = e.SummaryValue.CustomValue;
                        break;
                    }
            }


        }
        #endregion

        /// <summary>
        /// Any cell click refreshes the details grid with the rows behind the selected cell.
        /// </summary>
        private void cellClick(object sender, PivotCellEventArgs e)
        {
            Details();
        }
        /// <summary>
        /// DrillDownDataSource holds the source rows that make up the selected cell; it is shown
        /// only when the pivot is bound to a DataTable, and errors are logged rather than shown to
        /// the user.
        /// </summary>
        private void Details()
        {
            try
            {

                var table = this.pivotGrid.SelectedCellInfo.DrillDownDataSource;
                if (this.pivotGrid.DataSource is System.Data.DataTable)
                {
                    this.detailsGrid.ItemsSource = table;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        public string XmlPath { get; }
        public string DefaultXMLPath { get; }
        public DependencyObject PivotExcelFieldListControl { get; private set; }

        #region status bar

        /// <summary>
        /// The status bar properties are set as strings and parsed back into numbers; unparsable
        /// text, including the empty string used to clear them, resets the number to 0. All three
        /// getters show text only when more than one cell is selected, so a single selected cell
        /// leaves the status bar empty.
        /// </summary>
        private int _selectedCount;
        public string SelectedCount
        {
            get { return _selectedCount > 1 ? $"Licznik: {this._selectedCount.ToString()}" : ""; }
            set
            {
                if (!int.TryParse(value.ToString(), out _selectedCount))
                {
                    _selectedCount = 0;
                }
                RaisePropertyChanged("SelectedCount");
            }
        }

        private decimal _selectedSum;
        public string SelectedSum
        {
            // Sum and average are shown with two decimals using the current culture's number
            // format.
            get { return _selectedCount > 1 ? $"Suma: {this._selectedSum.ToString("N2")}" : ""; }
            set
            {
                if (!decimal.TryParse(value.ToString(), out _selectedSum))
                {
                    _selectedSum = 0;
                }
                RaisePropertyChanged("SelectedSum");
            }
        }

        private decimal _selectedAvg;
        public string SelectedAvg
        {
            get { return _selectedCount > 1 ? $"Średnia: {this._selectedAvg.ToString("N2")}" : ""; }
            set
            {
                if (!decimal.TryParse(value.ToString(), out _selectedAvg))
                {
                    _selectedAvg = 0;
                }
                RaisePropertyChanged("SelectedAvg");
            }
        }

        private void pivotGrid_CellSelectionChanged(object sender, RoutedEventArgs e)
        {
            StatusBarSetSummaries();
        }

        /// <summary>
        /// Count covers every selected cell, while the sum covers only cells whose text parses as a
        /// decimal, so the average divides by all selected cells. For example, cells 10, 20 and an
        /// empty cell give count 3, sum 30 and average 10. The values are then passed as strings
        /// through the properties above so that PropertyChanged reaches the status bar.
        /// </summary>
        public void StatusBarSetSummaries()
        {
            _selectedAvg = new decimal();
            _selectedSum = new decimal();
            _selectedCount = this.pivotGrid.MultiSelection.SelectedCells.Count;
            if (_selectedCount > 0)
            {
                foreach (System.Drawing.Point item in this.pivotGrid.MultiSelection.SelectedCells)
                {
                    if (item.GetType() == typeof(System.Drawing.Point) && this.pivotGrid.GetCellValue(item.X, item.Y) != null)
                    {
                        Decimal obj;
                        if (Decimal.TryParse(this.pivotGrid.GetCellValue(item.X, item.Y).ToString(), out obj))
                        {
                            _selectedSum += obj;
                            // Recomputed after every addition; only the value after the last
                            // numeric cell is kept, which equals sum divided by the full selection
                            // count.
                            _selectedAvg = (_selectedCount != 0) ? (_selectedSum / _selectedCount) : (Decimal.Zero);
                        }
                    }
                }
                this.SelectedSum = _selectedSum.ToString();
                this.SelectedCount = _selectedCount.ToString();
                this.SelectedAvg = _selectedAvg.ToString();
            }
            else
            {
                this.SelectedSum = "";
                this.SelectedCount = "";
                this.SelectedAvg = "";
            }
        }
        #endregion



        /// <summary>
        /// Data-area header values show the field caption, with " Razem" appended for total values.
        /// Outside the data area, boolean fields show "Nie" and "Tak" by replacing "False" and
        /// "True" in the displayed text.
        /// </summary>
        private void pivotGrid_FieldValueDisplayText(object sender, PivotFieldDisplayTextEventArgs e)
        {
            if (e.Field != null)
            {
                if (e.Field.Area == FieldArea.DataArea)
                {
                    if (e.ValueType == FieldValueType.Value)
                        e.DisplayText = e.Field.Caption;
                    else
                        e.DisplayText = string.Format("{0} Razem", e.Field.Caption);
                }
                else
                {
                    if (e.Field.DataType == typeof(bool))
                    {
                        e.DisplayText = e.DisplayText.Replace("False", "Nie").Replace("True", "Tak");
                    }
                }
            }
        }

        #region popupMenu
        private void bbiBestFit_ItemClick(object sender, ItemClickEventArgs e)
        {
            SetBestHeight();
        }

        /// <summary>
        /// Best fit considers at most five rows when computing sizes, which limits the cost on
        /// large pivots.
        /// </summary>
        private void SetBestHeight()
        {
            this.pivotGrid.BestFitMaxRowCount = 5;
            this.pivotGrid.BestFit(false, true);
        }

        private void bShowDetails_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (this.ShowDetailsClick != null)
                ShowDetailsClick(sender, e);
        }

        /// <summary>
        /// Each totals item sets the grid-wide row totals state and then calls SetRowsSummary so
        /// every related check item mirrors the grid again.
        /// </summary>
        private void bRowsTotalsUp_ItemClick(object sender, ItemClickEventArgs e)
        {
            pivotGrid.ShowRowTotals = true;
            pivotGrid.RowTotalsLocation = FieldRowTotalsLocation.Near;
            pivotGrid.ShowRowGrandTotals = true;
            SetRowsSummary();
        }

        private void bRowsTotalsDown_ItemClick(object sender, ItemClickEventArgs e)
        {
            pivotGrid.ShowRowTotals = true;
            pivotGrid.RowTotalsLocation = FieldRowTotalsLocation.Far;
            pivotGrid.ShowRowGrandTotals = true;
            SetRowsSummary();
        }

        /// <summary>
        /// Toggles row totals without changing their location, so turning them back on restores the
        /// previous Near, Far or Tree placement.
        /// </summary>
        private void bRowsTotalsNone_ItemClick(object sender, ItemClickEventArgs e)
        {
            pivotGrid.ShowRowTotals = !pivotGrid.ShowRowTotals;
            SetRowsSummary();
        }

        private void bRowsTotalsTree_ItemClick(object sender, ItemClickEventArgs e)
        {
            pivotGrid.ShowRowTotals = true;
            pivotGrid.RowTotalsLocation = FieldRowTotalsLocation.Tree;
            pivotGrid.ShowRowGrandTotals = true;
            SetRowsSummary();
        }

        /// <summary>
        /// Reads the check state after the click; a checked item hides both row totals and row
        /// grand totals, an unchecked or indeterminate one shows both.
        /// </summary>
        private void bRowsTotalsTotalNone_ItemClick(object sender, ItemClickEventArgs e)
        {
            bool flag = false;
            if (bRowsTotalsTotalNone.IsChecked.HasValue)
            {
                flag = bRowsTotalsTotalNone.IsChecked.Value;
            }
            else
                flag = false;

            pivotGrid.ShowRowTotals = !flag;
            pivotGrid.ShowRowGrandTotals = !flag;
            SetRowsSummary();
        }

        private void bColumnsTotalsUp_ItemClick(object sender, ItemClickEventArgs e)
        {
            pivotGrid.ShowColumnTotals = true;
            pivotGrid.ColumnTotalsLocation = FieldColumnTotalsLocation.Near;
            pivotGrid.ShowColumnGrandTotals = true;
            SetColumnsSummary();
        }

        private void bColumnsTotalsDown_ItemClick(object sender, ItemClickEventArgs e)
        {
            pivotGrid.ShowColumnTotals = true;
            pivotGrid.ColumnTotalsLocation = FieldColumnTotalsLocation.Far;
            pivotGrid.ShowColumnGrandTotals = true;
            SetColumnsSummary();
        }

        private void bColumnsTotalsNone_ItemClick(object sender, ItemClickEventArgs e)
        {
            pivotGrid.ShowColumnTotals = !pivotGrid.ShowColumnTotals;
            SetColumnsSummary();
        }

        /// <summary>
        /// Column counterpart of bRowsTotalsTotalNone_ItemClick: checked hides column totals and
        /// grand totals, otherwise shows both.
        /// </summary>
        private void bColumnsTotalsTotalNone_ItemClick(object sender, ItemClickEventArgs e)
        {
            bool flag;
            if (bColumnsTotalsTotalNone.IsChecked.HasValue)
            {
                flag = bColumnsTotalsTotalNone.IsChecked.Value;
            }
            else
                flag = false;

            pivotGrid.ShowColumnTotals = !flag;
            pivotGrid.ShowColumnGrandTotals = !flag;
            SetColumnsSummary();
        }

        /// <summary>
        /// Derives every row totals check item from the grid state, so at most one location item is
        /// checked; for example location Far with totals on checks only bRowsTotalsDown, and totals
        /// off checks none of the three location items but checks bRowsTotalsNone.
        /// </summary>
        private void SetRowsSummary()
        {
            this.bRowsTotalsUp.IsChecked = pivotGrid.RowTotalsLocation.Equals(FieldRowTotalsLocation.Near) && pivotGrid.ShowRowTotals;
            this.bRowsTotalsDown.IsChecked = pivotGrid.RowTotalsLocation.Equals(FieldRowTotalsLocation.Far) && pivotGrid.ShowRowTotals;
            this.bRowsTotalsTree.IsChecked = pivotGrid.RowTotalsLocation.Equals(FieldRowTotalsLocation.Tree) && pivotGrid.ShowRowTotals;
            this.bRowsTotalsNone.IsChecked = !pivotGrid.ShowRowTotals;
            this.bRowsTotalsTotalNone.IsChecked = !pivotGrid.ShowRowGrandTotals && !pivotGrid.ShowRowTotals;
            this.bRowsGrandTotalsTotalNone.IsChecked = !pivotGrid.ShowRowGrandTotals;
        }

        /// <summary>
        /// Same derivation for columns, which have Near and Far locations but no tree option.
        /// </summary>
        private void SetColumnsSummary()
        {
            this.bColumnsTotalsUp.IsChecked = pivotGrid.ColumnTotalsLocation.Equals(FieldColumnTotalsLocation.Near) && pivotGrid.ShowColumnTotals;
            this.bColumnsTotalsDown.IsChecked = pivotGrid.ColumnTotalsLocation.Equals(FieldColumnTotalsLocation.Far) && pivotGrid.ShowColumnTotals;
            this.bColumnsTotalsNone.IsChecked = !pivotGrid.ShowColumnTotals;
            this.bColumnsTotalsTotalNone.IsChecked = !pivotGrid.ShowColumnGrandTotals && !pivotGrid.ShowColumnTotals;
            this.bColumnsTotalsGrandTotalNone.IsChecked = !pivotGrid.ShowColumnGrandTotals;
        }

        private void SetMeasureLocation()
        {
            this.bDataFieldColumns.IsChecked = pivotGrid.DataFieldArea.Equals(DevExpress.Xpf.PivotGrid.DataFieldArea.ColumnArea);
            this.bDataFieldRows.IsChecked = pivotGrid.DataFieldArea.Equals(DevExpress.Xpf.PivotGrid.DataFieldArea.RowArea);
        }

        /// <summary>
        /// The count includes hidden fields that still have RowArea, since the query does not
        /// filter on Visible; with three row-area fields DataFieldAreaIndex becomes 3, placing the
        /// data header after them.
        /// </summary>
        private void bDataFieldRows_ItemClick(object sender, ItemClickEventArgs e)
        {
            int num = 0;
            foreach (PivotGridField item2 in from x in pivotGrid.Fields
                                            where x.Area == FieldArea.RowArea
                                            select x)
            {
                num++;
            }
            pivotGrid.DataFieldArea = DevExpress.Xpf.PivotGrid.DataFieldArea.RowArea;
            pivotGrid.DataFieldAreaIndex = num;
            SetMeasureLocation();
        }

        /// <summary>
        /// Column counterpart: counts column-area fields, hidden ones included, and puts the data
        /// header after them.
        /// </summary>
        private void bDataFieldColumns_ItemClick(object sender, ItemClickEventArgs e)
        {
            int num = 0;
            foreach (PivotGridField item2 in from x in pivotGrid.Fields
                                            where x.Area == FieldArea.ColumnArea
                                            select x)
            {
                num++;
            }
            pivotGrid.DataFieldArea = DevExpress.Xpf.PivotGrid.DataFieldArea.ColumnArea;
            pivotGrid.DataFieldAreaIndex = num;
            SetMeasureLocation();
        }


        /// <summary>
        /// Detaches the table from the pivot before clearing and disposing it, so the grid no
        /// longer holds the table while its rows are removed; the analysis object is disposed
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            DataTable dt = this.PivotGrid.DataSource as DataTable;
            if (dt != null)
            {
                this.PivotGrid.DataSource = null;
                dt.Clear();
                dt.Dispose();
            }
            analysis.Dispose();
        }

        #endregion

        #region popupMenuShowing
        /// <summary>
        /// Chooses the menu builder by menu type; header menus are recognised by the target element
        /// being a FieldHeader, and every other menu only has the unwanted built-in items hidden.
        /// Any exception is shown to the user so a failing menu customization does not escape the
        /// event.
        /// </summary>
        private void pivotGrid_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            try
            {
                if (e.MenuType == PivotGridMenuType.Cell)
                    SetPopupMenuCell();
                else if (e.MenuType == PivotGridMenuType.FieldValue)
                    SetPopupMenuFieldValue(e);
                else if (e.TargetElement is FieldHeader)
                    SetPopupMenuFieldHeader(e);
                else
                    RemoveUnusedElements(e);
            }
            catch (Exception ex)
            {
                ErrorInfoView.Show(ex);
            }
        }

        /// <summary>
        /// Builds the header menu: renames the built-in hide item, stops for the special data
        /// header, adds the custom remove item and ordering submenu, rename for non-filter fields,
        /// and then either row/column options or, for plain measures, format, summary type and
        /// percentage submenus. Percentage copies (display type not Default) in the data area get
        /// none of those three submenus.
        /// </summary>
        private void SetPopupMenuFieldHeader(PopupMenuShowingEventArgs e)
        {
            var header = e.TargetElement as FieldHeader;
            var field = header.Field;
            RemoveUnusedElements(e);

            var usuńZTabeliItem = e.Items.FirstOrDefault(x => x.Name == "ItemHideField");
            if (usuńZTabeliItem != null) usuńZTabeliItem.Content = "Usuń z tabeli";

            // The pivot's combined data header has this expression field name; it gets only the
            // renamed built-in items and none of the custom ones below.
            if (field.ExpressionFieldName == "pivot$dataField$")
                return;

            // The custom remove item and the ordering submenu are added only for visible,
            // non-filter fields and only when the grid did not already supply its own hide item.
            if (field.Area != FieldArea.FilterArea && field.Visible && !e.Items.Any(x => x.Name == "ItemHideField"))
                SetMenuFieldHeader(e, field);

            if (field.Area != FieldArea.FilterArea)
            {
                // The rename dialog receives the field and FormatFields, so a new caption can also
                // be kept in the format entries that SetFormatFields reapplies on load.
                BarButtonItem zmieńNazwęItem = new BarButtonItem() { Content = "Zmień nazwę" };
                zmieńNazwęItem.ItemClick += (s, args) =>
                {
                    (new ChangePivotFieldNameView(field, this.FormatFields)).ShowDialog();
                };
                e.Customizations.Add(new BarItemLinkSeparator());
                e.Customizations.Add(zmieńNazwęItem);
            }


            if (field.Area == FieldArea.RowArea || field.Area == FieldArea.ColumnArea)
                SetMenuRowOrColumn(field, e);
            else if (field.Area == FieldArea.DataArea && field.SummaryDisplayType == FieldSummaryDisplayType.Default)
            {
                e.Customizations.Add(new BarItemLinkSeparator());
                BarButtonItem formatMiaryItem = new BarButtonItem() { Content = "Format miary" };
                // On OK the dialog's format list replaces FormatFields entirely through
                // SetFormatFields, which reapplies captions, masks and percentage copies.
                formatMiaryItem.ItemClick += (s, args) =>
                {
                    MeasureFormatView MFvm = new MeasureFormatView(this.PivotGrid, this.FormatFields, field);
                    bool? ShowDialog = MFvm.ShowDialog();
                    if (ShowDialog == true)
                        SetFormatFields(MFvm.MeasuresFormat);
                };
                e.Customizations.Add(formatMiaryItem);

                BarSubItem summaryBarButton = new BarSubItem
                {
                    Name = "summaryBarButton",
                    Content = "Rodzaj podsumowania"
                };
                // Each item writes its summary type to this field; see GetSummaryBarCheckItem.
                summaryBarButton.Items.Add(GetSummaryBarCheckItem(field, FieldSummaryType.Sum, "sum", "Suma"));
                summaryBarButton.Items.Add(GetSummaryBarCheckItem(field, FieldSummaryType.Average, "avg", "Średnia"));
                summaryBarButton.Items.Add(GetSummaryBarCheckItem(field, FieldSummaryType.Min, "min", "Minimum"));
                summaryBarButton.Items.Add(GetSummaryBarCheckItem(field, FieldSummaryType.Max, "max", "Maksimum"));
                summaryBarButton.Items.Add(GetSummaryBarCheckItem(field, FieldSummaryType.Count, "count", "Licznik"));
                e.Customizations.Add(summaryBarButton);

                BarSubItem percentageBarSubItem = new BarSubItem
                {
                    Name = "percentageBarSubItem",
                    Content = "Pokaż procent"
                };
                // Each item adds or removes a separate data field copy of this measure showing the
                // given percentage; see CreateBarPercent.
                percentageBarSubItem.Items.Add(CreateBarPercent(field, "Procent kolumny", FieldSummaryDisplayType.PercentOfColumn));
                percentageBarSubItem.Items.Add(CreateBarPercent(field, "Procent kolumny rodzica", FieldSummaryDisplayType.PercentOfColumnGrandTotal));
                percentageBarSubItem.Items.Add(CreateBarPercent(field, "Procent wiersza", FieldSummaryDisplayType.PercentOfRow));
                percentageBarSubItem.Items.Add(CreateBarPercent(field, "Procent wiersza rodzica", FieldSummaryDisplayType.PercentOfRowGrandTotal));
                percentageBarSubItem.Items.Add(CreateBarPercent(field, "Procent całości", FieldSummaryDisplayType.PercentOfGrandTotal));
                e.Customizations.Add(percentageBarSubItem);
            }
        }

        /// <summary>
        /// Checked when a field with the same name and this display type exists. On click the
        /// item's check state is compared with whether such a copy exists: checked and missing adds
        /// the copy plus a format entry, unchecked and present removes both. For a measure
        /// captioned "Sales", "Procent kolumny" gives the copy caption "Sales % kolumny".
        /// </summary>
        BarCheckItem CreateBarPercent(PivotGridField field, string content, FieldSummaryDisplayType summaryDisplayType)
        {
            var item = new BarCheckItem
            {
                Content = content
            };
            item.IsChecked = this.pivotGrid.Fields.Any(x => x.FieldName == field.FieldName && x.SummaryDisplayType == summaryDisplayType);
            item.ItemClick += (s, e) =>
            {
                var existingFiled = this.pivotGrid.Fields.FirstOrDefault(x => x.FieldName == field.FieldName && x.SummaryDisplayType == summaryDisplayType);
                if (item.IsChecked == true && existingFiled == null)
                {
                    var newField = CreateFieldWithSummaryDisplayType(field, content, summaryDisplayType);
                    this.formatFields.Add(new CustomFieldFormat(newField));
                }
                if (item.IsChecked == false && existingFiled != null)
                {
                    this.pivotGrid.Fields.Remove(existingFiled);
                    var frm = this.formatFields.FirstOrDefault(x => x.FieldName == existingFiled.FieldName && x.SummaryDisplayType == summaryDisplayType.ToString());
                    if (frm != null)
                        this.formatFields.Remove(frm);
                }
            };
            return item;
        }
        /// <summary>
        /// Recreates a percentage copy from a saved format entry when formats are applied;
        /// Enum.Parse throws when the stored text is not a FieldSummaryDisplayType member name.
        /// </summary>
        void CreateFieldWithSummaryDisplayType(CustomFieldFormat format)
        {
            FieldSummaryDisplayType displayType = (FieldSummaryDisplayType)Enum.Parse(typeof(FieldSummaryDisplayType), format.SummaryDisplayType);
            this.pivotGrid.Fields.Add(new PivotGridField()
            {
                FieldName = format.FieldName,
                Caption = format.GetFieldCaption(),
                SummaryDisplayType = displayType,
                Area = FieldArea.DataArea
            });
        }

        /// <summary>
        /// The copy shares FieldName with its source field, so lookups by FieldName elsewhere must
        /// also compare SummaryDisplayType to tell them apart.
        /// </summary>
        PivotGridField CreateFieldWithSummaryDisplayType(PivotGridField field, string content, FieldSummaryDisplayType summaryDisplayType)
        {
            var newField = new PivotGridField()
            {
                FieldName = field.FieldName,
                Caption = field.Caption + " " + content.Replace("Procent", "%"),
                SummaryDisplayType = summaryDisplayType,
                Area = FieldArea.DataArea
            };
            this.pivotGrid.Fields.Add(newField);

            return newField;
        }

        /// <summary>
        /// Reads the menu's non-public GridMenu property by reflection to insert a remove item at
        /// the top; hiding the field is all the item does. Any failure there is swallowed so the
        /// ordering submenu is still built. Ordering works only against the visible fields in the
        /// same area, excluding the field itself.
        /// </summary>
        private void SetMenuFieldHeader(PopupMenuShowingEventArgs e, PivotGridField field)
        {
            try
            {
                PivotGridPopupMenu gridMenu = (PivotGridPopupMenu)e.GetType().GetProperty("GridMenu", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(e);
                BarItem removeItem = new BarButtonItem()
                {
                    Content = "Usuń z tabeli"
                };
                removeItem.ItemClick += (s, args) => { field.Visible = false; };
                gridMenu.Items.Insert(0, removeItem);
            }
            catch { }

            if (!e.Items.Any(x => x.Name == "ItemFieldOrder"))
            {
                var orderBarButton = new BarSubItem
                {
                    Name = "orderBarButton",
                    Content = "Kolejność"
                };


                List<PivotGridField> fields = this.pivotGrid.Fields.Where(x => x.Visible && x.Area == field.Area && !x.Equals(field)).ToList();
                BarButtonItem toBeginItem = new BarButtonItem
                {
                    Name = "toBegin",
                    Content = "Przenieś na początek"
                };
                // "Move to start" is enabled only when some sibling has a smaller AreaIndex.
                if (!fields.Any(x => x.AreaIndex < field.AreaIndex))
                    toBeginItem.IsEnabled = false;
                else
                    toBeginItem.ItemClick += (s, args) =>
                    {
                        field.AreaIndex = 0;
                    };
                orderBarButton.Items.Add(toBeginItem);

                BarButtonItem toLeftItem = new BarButtonItem
                {
                    Name = "toLeft",
                    Content = "Przenieś w lewo"
                };
                if (!fields.Any(x => x.AreaIndex < field.AreaIndex))
                    toLeftItem.IsEnabled = false;
                else
                {
                    // Takes the nearest sibling with a smaller index; with siblings at 0 and 1 and
                    // the field at 2, the target is 1, and assigning it lets the grid shift the
                    // sibling.
                    var leftItem = fields.OrderByDescending(x => x.AreaIndex).FirstOrDefault(x => x.AreaIndex < field.AreaIndex);
                    if (leftItem != null)
                        toLeftItem.ItemClick += (s, args) =>
                        {
                            field.AreaIndex = leftItem.AreaIndex;
                        };
                }
                orderBarButton.Items.Add(toLeftItem);

                toBeginItem.ItemClick += (s, args) =>
                {
                    field.AreaIndex = 0;
                };
                BarButtonItem toRightItem = new BarButtonItem
                {
                    Name = "toRight",
                    Content = "Przenieś w prawo"
                };
                if (!fields.Any(x => x.AreaIndex > field.AreaIndex))
                    toRightItem.IsEnabled = false;
                else
                {
                    // Takes the nearest sibling with a larger index, mirroring the left move.
                    var rightItem = fields.OrderBy(x => x.AreaIndex).FirstOrDefault(x => x.AreaIndex > field.AreaIndex);
                    if (rightItem != null)
                        toRightItem.ItemClick += (s, args) =>
                        {
                            field.AreaIndex = rightItem.AreaIndex;
                        };
                }
                orderBarButton.Items.Add(toRightItem);

                BarButtonItem toEndItem = new BarButtonItem
                {
                    Name = "toEnd",
                    Content = "Przenieś na koniec"
                };
                if (!fields.Any(x => x.AreaIndex > field.AreaIndex))
                    toEndItem.IsEnabled = false;
                else
                {
                    // The target is the largest index among the siblings; the handler is attached
                    // only when that differs from the field's own index.
                    int maxArIndex = fields.Max(x => x.AreaIndex);
                    if (maxArIndex != field.AreaIndex)
                        toEndItem.ItemClick += (s, args) =>
                        {
                            field.AreaIndex = maxArIndex;
                        };
                }
                orderBarButton.Items.Add(toEndItem);

                e.Customizations.Add(orderBarButton);
            }

        }

        /// <summary>
        /// Hides, without removing, the built-in refresh, prefilter and field list show/hide items
        /// by their item names.
        /// </summary>
        private static void RemoveUnusedElements(PopupMenuShowingEventArgs e)
        {
            List<string> list = new List<string>
            {
                "ItemRefreshData",
                "ItemShowPrefilter",
                "ItemHideFieldList",
                "ItemShowFieldList"
            };
            foreach (BarItem item in e.Items.ToList())
            {
                if (list.Contains(item.Name))
                {
                    item.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Syncs the check state of the data field location items in the cell menu with the current
        /// DataFieldArea before the menu opens.
        /// </summary>
        private void SetPopupMenuCell()
        {
            bDataFieldRows.IsChecked = (pivotGrid.DataFieldArea == DevExpress.Xpf.PivotGrid.DataFieldArea.RowArea);
            bDataFieldColumns.IsChecked = (pivotGrid.DataFieldArea == DevExpress.Xpf.PivotGrid.DataFieldArea.ColumnArea);
        }

        /// <summary>
        /// The field comes from the DataContext of the clicked value element; data-area values and
        /// elements without a field get no extra item. The item's Tag carries the field name for
        /// Bar_ItemClick.
        /// </summary>
        private void SetPopupMenuFieldValue(PopupMenuShowingEventArgs e)
        {
            RemoveUnusedElements(e);
            var field = ((e.TargetElement as FrameworkElement)?.DataContext as FieldValueElementData)?.Field;
            if (field == null || field.Area == FieldArea.DataArea)
                return;
            BarButtonItem filterItem = new BarButtonItem { Content = "Pokaż tylko zaznaczone", Tag = field.FieldName };
            filterItem.ItemClick += Bar_ItemClick;
            e.Customizations.Add(new BarItemLinkSeparator());
            e.Customizations.Add(filterItem);
        }

        /// <summary>
        /// CheckedChanged fires on both check and uncheck and in both cases writes this item's
        /// summary type; non-Sum types also show the summary type name in the header.
        /// </summary>
        private BarCheckItem GetSummaryBarCheckItem(PivotGridField field, FieldSummaryType summaryType, string name, string caption)
        {
            BarCheckItem barCheckItem = new BarCheckItem
            {
                Name = name,
                Content = caption,
                Tag = summaryType
            };
            barCheckItem.IsChecked = field.SummaryType == summaryType;
            barCheckItem.CheckedChanged += (sender, e) =>
            {
                field.SummaryType = summaryType;
                field.ShowSummaryTypeName = field.SummaryType != FieldSummaryType.Sum;
            };
            return barCheckItem;
        }

        /// <summary>
        /// Collects the active field's value from every selected cell and sets an included filter
        /// to exactly those values. A value is added once per non-null row field and once per
        /// non-null column field, so Distinct removes the repeats. The field is the first one whose
        /// FieldName equals the item's Tag.
        /// </summary>
        private void Bar_ItemClick(object sender, ItemClickEventArgs e)
        {
            var activeField = this.pivotGrid.Fields.FirstOrDefault(x => x.FieldName == (sender as BarButtonItem).Tag.ToString());
            List<object> ul = new List<object>();
            foreach (var cell in this.pivotGrid.MultiSelection.SelectedCells)
            {
                var cellInfo = this.pivotGrid.GetCellInfo(cell.X, cell.Y);
                var fieldValue = cellInfo.GetFieldValue(activeField);
                if (fieldValue == null)
                    continue;
                if (cellInfo.RowField != null)
                    ul.Add(fieldValue);
                if (cellInfo.ColumnField != null)
                    ul.Add(fieldValue);
            }
            ul = ul.Distinct().ToList();
            activeField.FilterValues.FilterType = FieldFilterType.Included;
            activeField.FilterValues.Clear();
            activeField.FilterValues.SetValues(ul.ToArray(), FieldFilterType.Included, false);
        }

        private void FilterItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            pivotGrid.ShowFilterEditor();
        }

        /// <summary>
        /// Builds the row/column header extras: filter editor, top-N submenu, additional summaries,
        /// totals placement and sort order. Additional summaries require more than one visible
        /// field in the area, and both summaries and totals placement are skipped for the last
        /// field in the area.
        /// </summary>
        private void SetMenuRowOrColumn(PivotGridField field, PopupMenuShowingEventArgs e)
        {
            var filtr = new BarButtonItem
            {
                Name = "filterItem",
                Content = "Filtr"
            };
            filtr.ItemClick += FilterItem_ItemClick;

            string limitRowItemTitle = "";
            if (field.Area == FieldArea.ColumnArea)
                limitRowItemTitle = "Ogranicz liczbę kolumn do...";
            else
                limitRowItemTitle = "Ogranicz liczbę wierszy do...";

            var limitRowNumberSubItem = new BarSubItem() { Name = "limitRowNumber", Content = limitRowItemTitle };
            LimitedRowNumberFieldHeaderMenu(limitRowNumberSubItem, field);

            e.Customizations.Add(new BarItemLinkSeparator());
            e.Customizations.Add(filtr);
            e.Customizations.Add(limitRowNumberSubItem);
            e.Customizations.Add(new BarItemLinkSeparator());
            // For example, with row fields A (index 0) and B (index 1) visible, A gets the
            // summaries submenu while B, being last, does not.
            if (((field.Area == FieldArea.ColumnArea && this.pivotGrid.Fields.Where(x=> x.Area == FieldArea.ColumnArea && x.Visible).Count()>1) || (field.Area == FieldArea.RowArea && this.pivotGrid.Fields.Where(x=> x.Area == FieldArea.RowArea && x.Visible).Count()>1)) && !IsLast(field))
            {
                var bsiCustomSummaries = new BarSubItem { Name = "subPodsumowania", Content = "Dodatkowe podsumowania" };
                AdditionalSummaryFieldHeaderMenu(bsiCustomSummaries, field);
                e.Customizations.Add(bsiCustomSummaries);
                e.Customizations.Add(new BarItemLinkSeparator());
            }
            bool isChecked_TotalsLocationStart = false;
            if (!IsLast(field))
            {
                // ShowTotals is per field while the totals location is grid-wide, so a check state
                // combines both and choosing a location here moves totals for every field in that
                // area.
                var activeFormattedField = field;
                if (field.Area == FieldArea.RowArea)
                    isChecked_TotalsLocationStart = (field.ShowTotals && pivotGrid.RowTotalsLocation == FieldRowTotalsLocation.Near);
                else if (field.Area == FieldArea.ColumnArea)
                    isChecked_TotalsLocationStart = (field.ShowTotals && pivotGrid.ColumnTotalsLocation == FieldColumnTotalsLocation.Near);

                var bciTotalsLocationStart = new BarCheckItem() { Name = "bciTotalsLocationNear", Content = "Sumy na początku", IsChecked = isChecked_TotalsLocationStart };
                bciTotalsLocationStart.ItemClick += (s, args) =>
                {
                    if (activeFormattedField != null)
                    {
                        activeFormattedField.ShowTotals = true;
                        activeFormattedField.ShowCustomTotals = true;
                        if (activeFormattedField.Area == FieldArea.RowArea)
                            pivotGrid.RowTotalsLocation = FieldRowTotalsLocation.Near;
                        else if (activeFormattedField.Area == FieldArea.ColumnArea)
                            pivotGrid.ColumnTotalsLocation = FieldColumnTotalsLocation.Near;
                        this.IsChanged = true;
                    }
                };
                bool isChecked_TotalsLocationEnd = false;
                if (field.Area == FieldArea.RowArea)
                    isChecked_TotalsLocationEnd = (field.ShowTotals && pivotGrid.RowTotalsLocation == FieldRowTotalsLocation.Far);
                else if (field.Area == FieldArea.ColumnArea)
                    isChecked_TotalsLocationEnd = (field.ShowTotals && pivotGrid.ColumnTotalsLocation == FieldColumnTotalsLocation.Far);
                var bciTotalsLocationEnd = new BarCheckItem() { Name = "bciTotalsLocationFar", Content = "Sumy na końcu", IsChecked = isChecked_TotalsLocationEnd };
                bciTotalsLocationEnd.ItemClick += (s, args) =>
                {
                    if (activeFormattedField != null)
                    {
                        activeFormattedField.ShowTotals = true;
                        activeFormattedField.ShowCustomTotals = true;
                        if (activeFormattedField.Area == FieldArea.RowArea)
                            pivotGrid.RowTotalsLocation = FieldRowTotalsLocation.Far;
                        else if (activeFormattedField.Area == FieldArea.ColumnArea)
                            pivotGrid.ColumnTotalsLocation = FieldColumnTotalsLocation.Far;
                        this.IsChanged = true;
                    }
                };
                var isChecked_TotalsLocationOff = new BarCheckItem() { Name = "bciTotalsLocation", Content = "Ukryj sumy", IsChecked = !field.ShowTotals };
                isChecked_TotalsLocationOff.ItemClick += (s, arg) =>
                {
                    if (activeFormattedField != null)
                    {
                        activeFormattedField.ShowTotals = false;
                        activeFormattedField.ShowCustomTotals = false;
                        this.IsChanged = true;
                    }
                };
                e.Customizations.Add(bciTotalsLocationStart);
                e.Customizations.Add(bciTotalsLocationEnd);
                e.Customizations.Add(isChecked_TotalsLocationOff);
            }
            // The two sort items only set the order; their check marks show the state when the
            // menu was built.
            var isChecked_SortAsc = new BarCheckItem();
            if (field.SortOrder == FieldSortOrder.Ascending)
                isChecked_SortAsc.IsChecked = true;
            isChecked_SortAsc.Content = "Sortuj rosnąco";
            isChecked_SortAsc.ItemClick += (s, args) =>
            {
                field.SortOrder = FieldSortOrder.Ascending;
            };

            var isChecked_SortDesc = new BarCheckItem();
            if (field.SortOrder == FieldSortOrder.Descending)
                isChecked_SortDesc.IsChecked = true;
            isChecked_SortDesc.Content = "Sortuj malejąco";
            isChecked_SortDesc.ItemClick += (s, args) =>
            {
                field.SortOrder = FieldSortOrder.Descending;
            };
            e.Customizations.Add(new BarItemLinkSeparator());
            e.Customizations.Add(isChecked_SortAsc);
            e.Customizations.Add(isChecked_SortDesc);
        }

        /// <summary>
        /// One flag for the whole control rather than per field, so its value can carry over
        /// between the menus of different fields.
        /// </summary>
        private bool additiionalSummaryAll;

        /// <summary>
        /// Every item carries the field in its Tag so the shared click handlers can find it through
        /// e.Item.Tag. The "all" item is checked when the field already has all nine summary types
        /// or when the shared flag is already set.
        /// </summary>
        private void AdditionalSummaryFieldHeaderMenu(BarSubItem bsi, PivotGridField field)
        {
            var bciSum = new BarCheckItem() { Name = "bciSum", Content = "Suma", IsChecked = field.CustomTotals.Contains(FieldSummaryType.Sum), Tag = field };
            bciSum.ItemClick += BciSum_ItemClick;
            var bciMax = new BarCheckItem() { Name = "bciMax", Content = "Maksimum", IsChecked = field.CustomTotals.Contains(FieldSummaryType.Max), Tag = field };
            bciMax.ItemClick += BciMax_ItemClick;
            var bciMin = new BarCheckItem() { Name = "bciMin", Content = "Minimum", IsChecked = field.CustomTotals.Contains(FieldSummaryType.Min), Tag = field };
            bciMin.ItemClick += BciMin_ItemClick;
            var bciCount = new BarCheckItem() { Name = "bciCount", Content = "Licznik", IsChecked = field.CustomTotals.Contains(FieldSummaryType.Count), Tag = field };
            bciCount.ItemClick += BciCount_ItemClick;
            var bciStdDev = new BarCheckItem() { Name = "bciStdDev", Content = "Odchylenie standardowe dla próby", IsChecked = field.CustomTotals.Contains(FieldSummaryType.StdDev), Tag = field };
            bciStdDev.ItemClick += BciStdDev_ItemClick;
            var bciStdDevPop = new BarCheckItem() { Name = "bciStdDevPop", Content = "Odchylenie standardowe dla populacji", IsChecked = field.CustomTotals.Contains(FieldSummaryType.StdDevp), Tag = field };
            bciStdDevPop.ItemClick += BciStdDevPop_ItemClick;
            var bciVar = new BarCheckItem() { Name = "bciVar", Content = "Wariancja dla próby", IsChecked = field.CustomTotals.Contains(FieldSummaryType.Var), Tag = field };
            bciVar.ItemClick += BciVar_ItemClick;
            var bciVarPop = new BarCheckItem() { Name = "BciVarPop", Content = "Wariancja dla populacji", IsChecked = field.CustomTotals.Contains(FieldSummaryType.Varp), Tag = field };
            bciVarPop.ItemClick += BciVarPop_ItemClick;
            var bciAvg = new BarCheckItem() { Name = "bciAvg", Content = "Średnia", IsChecked = field.CustomTotals.Contains(FieldSummaryType.Average), Tag = field };
            bciAvg.ItemClick += BciAvg_ItemClick;
            if (field.CustomTotals.Contains(FieldSummaryType.Sum) && field.CustomTotals.Contains(FieldSummaryType.Average) && field.CustomTotals.Contains(FieldSummaryType.Varp)
                && field.CustomTotals.Contains(FieldSummaryType.Var) && field.CustomTotals.Contains(FieldSummaryType.Count)
                && field.CustomTotals.Contains(FieldSummaryType.Max) && field.CustomTotals.Contains(FieldSummaryType.Min)
                 && field.CustomTotals.Contains(FieldSummaryType.StdDev) && field.CustomTotals.Contains(FieldSummaryType.StdDevp))
            {
                additiionalSummaryAll = true;
            }
            var bciAll = new BarCheckItem() { Name = "bciAll", Content = "Wszystko", IsChecked = additiionalSummaryAll };
            bciAll.ItemClick += (s, args) => { AdditionalSummaryAll(field); };
            bsi.Items.Add(bciAll);
            bsi.Items.Add(bciSum);
            bsi.Items.Add(bciAvg);
            bsi.Items.Add(bciMin);
            bsi.Items.Add(bciMax);
            bsi.Items.Add(bciCount);
            bsi.Items.Add(bciVar);
            bsi.Items.Add(bciVarPop);
            bsi.Items.Add(bciStdDev);
            bsi.Items.Add(bciStdDevPop);
        }

        /// <summary>
        /// Toggles each of the nine types individually: types present are removed and absent ones
        /// added. For a field that has only Sum, Sum is removed and the other eight are added.
        /// </summary>
        public void AdditionalSummaryAll(PivotGridField field)
        {
            additiionalSummaryAll = !additiionalSummaryAll;
            PivotGridCustomTotal ct = new PivotGridCustomTotal();
            ct.SummaryType = FieldSummaryType.StdDev;
            SetCustomTotals(field, ct, !field.CustomTotals.Contains(FieldSummaryType.StdDev));

            ct = new PivotGridCustomTotal();
            ct.SummaryType = FieldSummaryType.Average;
            SetCustomTotals(field, ct, !field.CustomTotals.Contains(FieldSummaryType.Average));

            ct = new PivotGridCustomTotal();
            ct.SummaryType = FieldSummaryType.Count;
            SetCustomTotals(field, ct, !field.CustomTotals.Contains(FieldSummaryType.Count));

            ct = new PivotGridCustomTotal();
            ct.SummaryType = FieldSummaryType.Max;
            SetCustomTotals(field, ct, !field.CustomTotals.Contains(FieldSummaryType.Max));

            ct = new PivotGridCustomTotal();
            ct.SummaryType = FieldSummaryType.Min;
            SetCustomTotals(field, ct, !field.CustomTotals.Contains(FieldSummaryType.Min));

            ct = new PivotGridCustomTotal();
            ct.SummaryType = FieldSummaryType.StdDevp;
            SetCustomTotals(field, ct, !field.CustomTotals.Contains(FieldSummaryType.StdDevp));

            ct = new PivotGridCustomTotal();
            ct.SummaryType = FieldSummaryType.Sum;
            SetCustomTotals(field, ct, !field.CustomTotals.Contains(FieldSummaryType.Sum));

            ct = new PivotGridCustomTotal();
            ct.SummaryType = FieldSummaryType.Var;
            SetCustomTotals(field, ct, !field.CustomTotals.Contains(FieldSummaryType.Var));

            ct = new PivotGridCustomTotal();
            ct.SummaryType = FieldSummaryType.Varp;
            SetCustomTotals(field, ct, !field.CustomTotals.Contains(FieldSummaryType.Varp));
        }

        /// <summary>
        /// Each of these handlers toggles one summary type for the field in the item's Tag and
        /// marks the analysis changed.
        /// </summary>
        private void BciAvg_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (sender is BarCheckItem)
            {
                AdditionalRowSummary(FieldSummaryType.Average, (e.Item.Tag as PivotGridField));
                IsChanged = true;
            }
        }

        private void BciVarPop_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (sender is BarCheckItem)
            {
                AdditionalRowSummary(FieldSummaryType.Varp, (e.Item.Tag as PivotGridField));
                IsChanged = true;
            }
        }

        private void BciVar_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (sender is BarCheckItem)
            {
                AdditionalRowSummary(FieldSummaryType.Var, (e.Item.Tag as PivotGridField));
                IsChanged = true;
            }
        }

        private void BciStdDevPop_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (sender is BarCheckItem)
            {
                AdditionalRowSummary(FieldSummaryType.StdDevp, (e.Item.Tag as PivotGridField));
                IsChanged = true;
            }
        }

        private void BciStdDev_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (sender is BarCheckItem)
            {
                AdditionalRowSummary(FieldSummaryType.StdDev, (e.Item.Tag as PivotGridField));
                IsChanged = true;
            }
        }

        private void BciCount_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (sender is BarCheckItem)
            {
                AdditionalRowSummary(FieldSummaryType.Count, (e.Item.Tag as PivotGridField));
                IsChanged = true;
            }
        }

        private void BciMin_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (sender is BarCheckItem)
            {
                AdditionalRowSummary(FieldSummaryType.Min, (e.Item.Tag as PivotGridField));
                IsChanged = true;
            }
        }

        private void BciMax_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (sender is BarCheckItem)
            {
                AdditionalRowSummary(FieldSummaryType.Max, (e.Item.Tag as PivotGridField));
                IsChanged = true;
            }
        }

        private void BciSum_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (sender is BarCheckItem)
            {
                AdditionalRowSummary(FieldSummaryType.Sum, (e.Item.Tag as PivotGridField));
                IsChanged = true;
            }
        }
        /// <summary>
        /// Adds the summary type when the field lacks it and removes it otherwise.
        /// </summary>
        private void AdditionalRowSummary(FieldSummaryType type, PivotGridField field)
        {

            if (!field.CustomTotals.Contains(type))
            {
                PivotGridCustomTotal ct = new PivotGridCustomTotal();
                ct.SummaryType = type;
                SetCustomTotals(field, ct, true);
            }
            else
            {
                PivotGridCustomTotal ct = new PivotGridCustomTotal();
                ct.SummaryType = type;
                SetCustomTotals(field, ct, false);
            }
            IsChanged = true;
        }

        /// <summary>
        /// The first call on a field without custom totals inserts a placeholder Custom total
        /// formatted "{0} Razem" at index 0. Adding appends the given total; removing deletes every
        /// total of that type. Visibility returns to automatic totals when only the placeholder is
        /// left: an empty field plus Sum gives [Custom, Sum] with custom totals, and removing Sum
        /// again leaves [Custom] with automatic totals.
        /// </summary>
        public void SetCustomTotals(PivotGridField f, PivotGridCustomTotal ct, bool isSetToBeSet)
        {
            if (f.CustomTotals.Count == 0)
            {
                f.CustomTotals.Add(FieldSummaryType.Custom);
                f.CustomTotals[0].Format = "{0} Razem";
                f.CustomTotals[0].Tag = "Razem";
            }
            if (isSetToBeSet)
                f.CustomTotals.Add(ct);
            else
            {
                for (int i = f.CustomTotals.Count - 1; i >= 0; i--)
                {
                    if (f.CustomTotals[i].SummaryType == ct.SummaryType)
                        f.CustomTotals.RemoveAt(i);
                }
            }
            if (f.CustomTotals.Count == 0 || (f.CustomTotals.Count == 1 && f.CustomTotals[0].SummaryType == FieldSummaryType.Custom))
                f.TotalsVisibility = FieldTotalsVisibility.AutomaticTotals;
            else
                f.TotalsVisibility = FieldTotalsVisibility.CustomTotals;
        }

        /// <summary>
        /// TopValueCount 0 means no limit, so "Wszystkie" is checked for 0 and each number item
        /// when the count equals it; counts set through "Inna..." match no number item.
        /// </summary>
        private void LimitedRowNumberFieldHeaderMenu(BarSubItem bsi, PivotGridField field)
        {
            var All = new BarCheckItem() { Name = "allRows", Content = "Wszystkie", IsChecked = field.TopValueCount == 0, Tag = field };
            All.ItemClick += AllRows_ItemClick;
            var OneRow = new BarCheckItem() { Name = "oneRow", Content = "1", IsChecked = field.TopValueCount == 1, Tag = field };
            OneRow.ItemClick += OneRow_ItemClick;
            var TwoRows = new BarCheckItem() { Name = "twoRows", Content = "2", IsChecked = field.TopValueCount == 2, Tag = field };
            TwoRows.ItemClick += TwoRows_ItemClick;
            var ThreeRows = new BarCheckItem() { Name = "threeRows", Content = "3", IsChecked = field.TopValueCount == 3, Tag = field };
            ThreeRows.ItemClick += ThreeRows_ItemClick;
            var FiveRows = new BarCheckItem() { Name = "fiveRows", Content = "5", IsChecked = field.TopValueCount == 5, Tag = field };
            FiveRows.ItemClick += FiveRows_ItemClick;
            var TenRows = new BarCheckItem() { Name = "tenRows", Content = "10", IsChecked = field.TopValueCount == 10, Tag = field };
            TenRows.ItemClick += TenRows_ItemClick;
            var FifteenRows = new BarCheckItem() { Name = "fifteenRows", Content = "15", IsChecked = field.TopValueCount == 15, Tag = field };
            FifteenRows.ItemClick += FifteenRows_ItemClick;
            var TwentyRows = new BarCheckItem() { Name = "twentyRows", Content = "20", IsChecked = field.TopValueCount == 20, Tag = field };
            TwentyRows.ItemClick += TwentyRows_ItemClick;
            var TwentyfifeRows = new BarCheckItem() { Name = "twentyfifeRows", Content = "25", IsChecked = field.TopValueCount == 25, Tag = field };
            TwentyfifeRows.ItemClick += TwentyfifeRows_ItemClick;
            var OtherRow = new BarCheckItem() { Name = "otherRow", Content = "Inna...", IsChecked = additiionalSummaryAll, Tag = field };
            OtherRow.ItemClick += OtherRow_ItemClick;

            bsi.Items.Add(All);
            bsi.Items.Add(OneRow);
            bsi.Items.Add(TwoRows);
            bsi.Items.Add(ThreeRows);
            bsi.Items.Add(FiveRows);
            bsi.Items.Add(TenRows);
            bsi.Items.Add(FifteenRows);
            bsi.Items.Add(TwentyRows);
            bsi.Items.Add(TwentyfifeRows);
            bsi.Items.Add(new BarItemLinkSeparator());
            bsi.Items.Add(OtherRow);
            bsi.Items.Add(new BarItemLinkSeparator());
            // Toggles whether values cut off by the top-N limit are gathered into one remaining
            // group.
            var ShowOthers = new BarCheckItem() { Name = "otherRow1", Content = "Pokaż pozostałe", IsChecked = field.TopValueShowOthers, Tag = field };
            ShowOthers.ItemClick += ShowOthers_ItemClick;
            bsi.Items.Add(ShowOthers);
        }



        private void ShowOthers_ItemClick(object sender, ItemClickEventArgs e)
        {
            var field = (sender as BarCheckItem).Tag as PivotGridField;
            if (field != null)
                field.TopValueShowOthers = !field.TopValueShowOthers;
        }

        /// <summary>
        /// "Other" opens the count dialog in SetTopCount; each number handler below passes its
        /// count as text.
        /// </summary>
        private void OtherRow_ItemClick(object sender, ItemClickEventArgs e)
        {
            SetTopValuesCount("Other", "R", (e.Item.Tag as PivotGridField));
        }

        private void TwentyfifeRows_ItemClick(object sender, ItemClickEventArgs e)
        {
            SetTopValuesCount("25", "R", (e.Item.Tag as PivotGridField));
        }

        private void TwentyRows_ItemClick(object sender, ItemClickEventArgs e)
        {
            SetTopValuesCount("20", "R", (e.Item.Tag as PivotGridField));
        }

        private void FifteenRows_ItemClick(object sender, ItemClickEventArgs e)
        {
            SetTopValuesCount("15", "R", (e.Item.Tag as PivotGridField));
        }

        private void TenRows_ItemClick(object sender, ItemClickEventArgs e)
        {
            SetTopValuesCount("10", "R", (e.Item.Tag as PivotGridField));
        }

        private void FiveRows_ItemClick(object sender, ItemClickEventArgs e)
        {
            SetTopValuesCount("5", "R", (e.Item.Tag as PivotGridField));
        }

        private void ThreeRows_ItemClick(object sender, ItemClickEventArgs e)
        {
            SetTopValuesCount("3", "R", (e.Item.Tag as PivotGridField));
        }

        private void TwoRows_ItemClick(object sender, ItemClickEventArgs e)
        {
            SetTopValuesCount("2", "R", (e.Item.Tag as PivotGridField));
        }

        private void OneRow_ItemClick(object sender, ItemClickEventArgs e)
        {
            SetTopValuesCount("1", "R", (e.Item.Tag as PivotGridField));
        }

        private void AllRows_ItemClick(object sender, ItemClickEventArgs e)
        {
            SetTopValuesCount("All", "R", (e.Item.Tag as PivotGridField));
        }

        /// <summary>
        /// Both the "R" and "C" branches call SetTopCount the same way; any other parent tag, a
        /// null item tag or a null field does nothing. The menu handlers always pass "R".
        /// </summary>
        private void SetTopValuesCount(string mnuItemTag, string parentTag, PivotGridField f)
        {
            if (mnuItemTag != null && parentTag == "R")
            {
                if (f != null)
                {
                    SetTopCount(mnuItemTag, f);
                }
            }
            else if (mnuItemTag != null && parentTag == "C")
            {
                if (f != null)
                {
                    SetTopCount(mnuItemTag, f);
                }
            }
        }

        /// <summary>
        /// "All" clears the limit; "Other" opens the modal count dialog and applies only a positive
        /// result; any other text is parsed as a number, and text that does not parse leaves the
        /// limit unchanged.
        /// </summary>
        private void SetTopCount(string mnuItemTag, PivotGridField f)
        {
            if (mnuItemTag == "All")
            {
                f.TopValueCount = 0;
            }
            else if (mnuItemTag == "Other")
            {
                FilterRowCount filterRowCount = new FilterRowCount();
                filterRowCount.ShowDialog();
                if (filterRowCount.value > 0)
                    f.TopValueCount = filterRowCount.value;
            }
            else
            {
                int topCount;
                if (int.TryParse(mnuItemTag, out topCount))
                {
                    f.TopValueCount = topCount;
                }
            }
        }

        /// <summary>
        /// True when the field has the highest AreaIndex among all fields in its area, or when the
        /// field is null. The maximum starts at 0, so a field alone at index 0 counts as last.
        /// </summary>
        private bool IsLast(PivotGridField f)
        {
            if (f != null)
            {
                int maxIndex = 0;
                var fields = this.pivotGrid.GetFieldsByArea(f.Area);
                foreach (var field in fields)
                {
                    if (field.AreaIndex > maxIndex)
                        maxIndex = field.AreaIndex;
                }

                return f.AreaIndex == maxIndex;
            }
            else
                return true;
        }
        #endregion

        /// <summary>
        /// Toggles only the row grand totals and resyncs the row check items.
        /// </summary>
        private void bRowsGrandTotalsTotalNone_ItemClick(object sender, ItemClickEventArgs e)
        {
            pivotGrid.ShowRowGrandTotals = !pivotGrid.ShowRowGrandTotals;
            SetRowsSummary();
        }

        private void bColumnsTotalsGrandTotalNone_ItemClick(object sender, ItemClickEventArgs e)
        {
            pivotGrid.ShowColumnGrandTotals = !pivotGrid.ShowColumnGrandTotals;
            SetColumnsSummary();
        }


        /// <summary>
        /// Area, filter and field property changes all mark the analysis as changed, which adds the
        /// asterisk to Caption.
        /// </summary>
        private void pivotGrid_FieldAreaChanged(object sender, PivotFieldEventArgs e)
        {
            this.IsChanged = true;
        }

        private void pivotGrid_FilterCriteriaChanged(object sender, RoutedEventArgs e)
        {
            this.IsChanged = true;
        }

        private void pivotGrid_FieldPropertyChanged(object sender, PivotFieldPropertyChangedEventArgs e)
        {
            this.IsChanged = true;
        }

        /// <summary>
        /// Raised both when a dock item is closed and when one is restored, passing the dock
        /// manager's own event arguments.
        /// </summary>
        public event EventHandler DocumentGroup_DockItemClosedHandler;
        private void dockManager_DockItemClosed(object sender, DockItemClosedEventArgs e)
        {
            if (DocumentGroup_DockItemClosedHandler != null)
                DocumentGroup_DockItemClosedHandler(sender, e);
        }

        private void dockManager_DockItemRestored(object sender, ItemEventArgs e)
        {
            if (DocumentGroup_DockItemClosedHandler != null)
            {
                DocumentGroup_DockItemClosedHandler(sender, e);
            }
        }

        private void chartControl_BoundDataChanged(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The same numeric types that GetUnboundType maps to Decimal or Integer; together with
        /// pivotGrid_FieldAreaChanging it keeps measures and dimensions apart.
        /// </summary>
        bool IsMeasure(PivotGridField field)
        {
            return field.DataType == typeof(decimal)
                || field.DataType == typeof(decimal?)
                || field.DataType == typeof(double)
                || field.DataType == typeof(double?)
                || field.DataType == typeof(float)
                || field.DataType == typeof(float?)
                || field.DataType == typeof(int)
                || field.DataType == typeof(int?)
                || field.DataType == typeof(long)
                || field.DataType == typeof(long?);
        }

        /// <summary>
        /// Measures may only go to the data area and non-measures never into it; any other move is
        /// left to the grid.
        /// </summary>
        private void pivotGrid_FieldAreaChanging(object sender, PivotFieldAreaChangingEventArgs e)
        {
            if (IsMeasure(e.Field) && e.NewArea != FieldArea.DataArea)
            {
                e.Allow = false;
            }
            if (!IsMeasure(e.Field) && e.NewArea == FieldArea.DataArea)
            {
                e.Allow = false;
            }
        }

        /// <summary>
        /// Applies a series chosen in the chart type editor directly to the selected chart; values
        /// that are not a Series, such as the empty reset entry, are ignored here.
        /// </summary>
        private void cbChartType_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            if (this.SelectedChartControl != null && e.NewValue is Series)
            {
                this.SelectedChartControl.Diagram.SeriesTemplate = e.NewValue as Series;
            }
        }

        #region pivot static

        /// <summary>
        /// Queues the work through the dispatcher at Background priority so the field list visuals
        /// exist when it runs. It reads the non-public ActualFieldList by reflection to put the
        /// data source name into the caption, then expands every top-level tree item of the fields
        /// presenter. Any exception, including no presenter being found, is swallowed.
        /// </summary>
        private void PivotExcelFieldListControl_Loaded(object sender, RoutedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {


                    var property = this.pivotGrid.GetType().GetProperty("ActualFieldList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    var fieldList = property?.GetValue(this.pivotGrid) as DevExpress.Xpf.Core.ColumnChooserBase;

                    if (fieldList != null)
                    {
                        fieldList.Caption = "Lista pól - Źródło: " + this.analysis.DataSource.Name;
                    }

                    var visualChild = FindChild(sender as DependencyObject);
                    foreach (TreeViewItem item in visualChild.Items)
                    {
                        item.IsExpanded = true;
                    }
                }
                catch (Exception ex)
                {

                }
            }, System.Windows.Threading.DispatcherPriority.Background);

        }

        /// <summary>
        /// Depth-first search of the visual tree that returns the first TreeViewFieldsPresenter
        /// found, or null.
        /// </summary>
        private TreeViewFieldsPresenter FindChild(DependencyObject parent)
        {
            var childern = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < childern; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is TreeViewFieldsPresenter)
                    return child as TreeViewFieldsPresenter;

                child = FindChild(child);
                if (child is TreeViewFieldsPresenter)
                    return child as TreeViewFieldsPresenter;
            }

            return null;
        }
        #endregion

        /// <summary>
        /// Opens the parameter dialog; its callback reloads data with a refreshed data source while
        /// a waiting indicator is shown, showing any error to the user. Errors while opening the
        /// dialog are only logged.
        /// </summary>
        private void SimpleButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ParameterView parameterView = new ParameterView(Parameters, analysis.DataSourceId, () =>
                {
                    ShowWaitingRings.Show(() =>
                    {
                        this.PivotGrid.DataSource = GetDataSource();
                    }, (ex) =>
                    {
                        ErrorInfoView.Show(ex);
                    });
                });
                parameterView.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// For row cell, group summary and column menus of a table view, adds a submenu switching
        /// the group summary display between the default layout and alignment by columns, with the
        /// current mode checked.
        /// </summary>
        private void TableView_ShowGridMenu(object sender, GridMenuEventArgs e)
        {
            if (
                e.MenuType == GridMenuType.RowCell
                || e.MenuType == GridMenuType.GroupSummary
                || e.MenuType == GridMenuType.Column
            )
            {
                var table = sender as TableView;
                if (table != null)
                {
                    BarCheckItem gsRow = new BarCheckItem();
                    gsRow.Content = "Domyślny";
                    gsRow.IsChecked = table.GroupSummaryDisplayMode == GroupSummaryDisplayMode.Default;
                    gsRow.ItemClick += (s, args) => table.GroupSummaryDisplayMode = GroupSummaryDisplayMode.Default;

                    BarCheckItem gsColumn = new BarCheckItem();
                    gsColumn.Content = "Wyrównaj według kolumn";
                    gsColumn.IsChecked = table.GroupSummaryDisplayMode == GroupSummaryDisplayMode.AlignByColumns;
                    gsColumn.ItemClick += (s, args) => table.GroupSummaryDisplayMode = GroupSummaryDisplayMode.AlignByColumns;

                    var bsi = new BarSubItem();
                    bsi.Content = "Tryb wyświetlania podsumowania";
                    bsi.Items.Add(gsRow);
                    bsi.Items.Add(gsColumn);

                    e.Customizations.Add(bsi);
                }
            }
        }

        /// <summary>
        /// Restore reopens a closed panel before Activate brings it forward; Activate alone would
        /// not bring back a closed panel.
        /// </summary>
        public void ShowElement(GridsFromPivotUC grid)
        {
            switch (grid)
            {
                case GridsFromPivotUC.Pivot:
                    this.dockManager.DockController.Restore(this.panelPivot);
                    this.dockManager.DockController.Activate(this.panelPivot);
                    break;
                case GridsFromPivotUC.Table:
                    this.dockManager.DockController.Restore(this.panelTable);
                    this.dockManager.DockController.Activate(this.panelTable);
                    break;
                case GridsFromPivotUC.Chart2D:
                    this.dockManager.DockController.Restore(this.panelChart);
                    this.dockManager.DockController.Activate(this.panelChart);
                    break;
                case GridsFromPivotUC.Chart3D:
                    this.dockManager.DockController.Restore(this.panelChart3D);
                    this.dockManager.DockController.Activate(this.panelChart3D);
                    break;
                case GridsFromPivotUC.PieChart2D:
                    this.dockManager.DockController.Restore(this.panelChartSimple2D);
                    this.dockManager.DockController.Activate(this.panelChartSimple2D);
                    break;
                case GridsFromPivotUC.PieChart3D:
                    this.dockManager.DockController.Restore(this.panelChartSimple3D);
                    this.dockManager.DockController.Activate(this.panelChartSimple3D);
                    break;
                case GridsFromPivotUC.RadarChart2D:
                    this.dockManager.DockController.Restore(this.panelChartRadar);
                    this.dockManager.DockController.Activate(this.panelChartRadar);
                    break;
                case GridsFromPivotUC.Detalis:
                    this.dockManager.DockController.Restore(this.panelDetalis);
                    this.dockManager.DockController.Activate(this.panelDetalis);
                    break;
            }
        }
        public void HideElement(GridsFromPivotUC grid)
        {
            switch (grid)
            {
                case GridsFromPivotUC.Pivot:
                    this.dockManager.DockController.Close(this.panelPivot);
                    break;
                case GridsFromPivotUC.Table:
                    this.dockManager.DockController.Close(this.panelTable);
                    break;
                case GridsFromPivotUC.Chart2D:
                    this.dockManager.DockController.Close(this.panelChart);
                    break;
                case GridsFromPivotUC.Chart3D:
                    this.dockManager.DockController.Close(this.panelChart3D);
                    break;
                case GridsFromPivotUC.PieChart2D:
                    this.dockManager.DockController.Close(this.panelChartSimple2D);
                    break;
                case GridsFromPivotUC.PieChart3D:
                    this.dockManager.DockController.Close(this.panelChartSimple3D);
                    break;
                case GridsFromPivotUC.RadarChart2D:
                    this.dockManager.DockController.Close(this.panelChartRadar);
                    break;
                case GridsFromPivotUC.Detalis:
                    this.dockManager.DockController.Close(this.panelDetalis);
                    break;
            }
        }

        /// <summary>
        /// A panel counts as visible whenever it is not closed, even when another panel covers it.
        /// </summary>
        public bool IsElementVisible(GridsFromPivotUC grid)
        {
            switch (grid)
            {
                case GridsFromPivotUC.Pivot:
                    return !this.panelPivot.IsClosed;
                case GridsFromPivotUC.Table:
                    return !this.panelTable.IsClosed;
                case GridsFromPivotUC.Detalis:
                    return !this.panelDetalis.IsClosed;
                case GridsFromPivotUC.Chart2D:
                    return !this.panelChart.IsClosed;
                case GridsFromPivotUC.Chart3D:
                    return !this.panelChart3D.IsClosed;
                case GridsFromPivotUC.PieChart2D:
                    return !this.panelChartSimple2D.IsClosed;
                case GridsFromPivotUC.PieChart3D:
                    return !this.panelChartSimple3D.IsClosed;
                case GridsFromPivotUC.RadarChart2D:
                    return !this.panelChartRadar.IsClosed;
                default:
                    return false;
            }
        }

        private string caption;
        /// <summary>
        /// Carries the analysis name; IsChanged appends or strips a trailing asterisk here.
        /// </summary>
        public string Caption
        {
            get { return caption; }
            set
            {
                caption = value;
                RaisePropertyChanged("Caption");
            }
        }
        public Analysis analysis { get; set; }

        public bool CanSave { get; }
        public Dictionary<string, ChartControl> Charts { get; set; }

        /// <summary>
        /// Keyed by chart Tag; holds the entry chosen for each chart so switching panels restores
        /// the selection.
        /// </summary>
        private Dictionary<string, ValueSelectorItem> chartsSelectedSeries;
        public Dictionary<string, ValueSelectorItem> ChartsSelectedSeries
        {
            get { return chartsSelectedSeries; }
            set
            {
                chartsSelectedSeries = value;
                RaisePropertyChanged("ChartsSelectedSeries");
            }
        }

        private Dictionary<string, ObservableCollection<ValueSelectorItem>> chartsAvailableSeries;
        public Dictionary<string, ObservableCollection<ValueSelectorItem>> ChartsAvailableSeries
        {
            get { return chartsAvailableSeries; }
            set
            {
                chartsAvailableSeries = value;
                RaisePropertyChanged("ChartsAvailableSeries");
            }
        }

        object selectedControl;
        /// <summary>
        /// Setting it recomputes SelectedControlType; no PropertyChanged is raised for either
        /// property.
        /// </summary>
        public object SelectedControl
        {
            get => selectedControl;
            set
            {
                selectedControl = value;
                this.SelectedControlType = GetSelectedControlType();
            }
        }

        public SelectedControlType SelectedControlType { get; private set; }

        private ChartControl selectedChartControl;
        /// <summary>
        /// Setting it rebuilds the chart type list and selection for the new chart through
        /// SetChartTypes.
        /// </summary>
        public ChartControl SelectedChartControl
        {
            get { return selectedChartControl; }
            set
            {
                selectedChartControl = value;
                RaisePropertyChanged("SelectedChartControl");
                SetChartTypes(value);
            }
        }
        /// <summary>
        /// Null clears both list and selection; a chart whose Tag is missing or unknown gets an
        /// empty list; otherwise the key's shared list is used and the selection taken from
        /// ChartsSelectedSeries when present.
        /// </summary>
        private void SetChartTypes(ChartControl value)
        {
            if (value == null)
            {
                this.SelectedChartTypes = null;
                this.SelectedChartType = null;
            }
            else
            {
                var r = value.Tag?.ToString();
                if (string.IsNullOrEmpty(r) || !this.ChartsAvailableSeries.ContainsKey(value.Tag.ToString()))
                {
                    this.SelectedChartTypes = new ObservableCollection<ValueSelectorItem>();
                    this.SelectedChartType = null;
                }
                else
                {
                    this.SelectedChartTypes = this.ChartsAvailableSeries[value.Tag.ToString()];
                    if (this.ChartsSelectedSeries.ContainsKey(value.Tag.ToString()))
                        this.SelectedChartType = this.ChartsSelectedSeries[value.Tag.ToString()];
                    else
                        this.SelectedChartType = null;
                }
            }
        }

        private ObservableCollection<ValueSelectorItem> selectedChartTypes;
        public ObservableCollection<ValueSelectorItem> SelectedChartTypes
        {
            get { return selectedChartTypes; }
            set
            {
                selectedChartTypes = value;
                RaisePropertyChanged("SelectedChartTypes");
            }
        }
        ValueSelectorItem selectedChartType;
        /// <summary>
        /// The new value is stored only when ChangeSelectedChartType succeeds, but PropertyChanged
        /// is raised in every case so a bound selector re-reads the actual value, for example after
        /// a refused or reset choice.
        /// </summary>
        public ValueSelectorItem SelectedChartType
        {
            get
            {

                return selectedChartType;
            }
            set
            {
                if (value != selectedChartType)
                {
                    if (ChangeSelectedChartType(value))
                        selectedChartType = value;
                }
                RaisePropertyChanged("SelectedChartType");
            }
        }

        /// <summary>
        /// Applies the chosen series template to the selected chart and records it per chart key,
        /// then rebinds label visibility. An entry without Content is a reset: the chart is
        /// rebuilt, the key's first entry is selected and applied, and false is returned so the
        /// setter does not store the reset entry. Errors show their message and return false.
        /// </summary>
        private bool ChangeSelectedChartType(ValueSelectorItem value)
        {
            try
            {
                if (this.SelectedChartControl == null)
                    return false;
                var r = this.SelectedChartControl.Tag?.ToString();
                if (string.IsNullOrEmpty(r) || !this.ChartsAvailableSeries.ContainsKey(r))
                    return false;
                if (value.Content == null)
                {
                    ResetChart(r);
                    value = ChartsAvailableSeries[r].FirstOrDefault();
                    ChartsSelectedSeries[r] = value;
                    if (value != null)
                    {
                        selectedChartType = value;
                        SelectedChartControl.Diagram.SeriesTemplate = value.Content as Series;
                    }
                    return false;
                }
                else
                {
                    ChartsSelectedSeries[r] = value;
                    if (value != null)
                        SelectedChartControl.Diagram.SeriesTemplate = value.Content as Series;
                }
                SetBindingLabelsVisibility(SelectedChartControl);
                return true;
            }
            catch (Exception ex)
            {
                ErrorInfoView.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Rebuilds the chart for the key, replacing its Charts entry and panel content, binds it
        /// to the pivot's chart data and makes it the selected chart; the key must be one of the
        /// five chart keys, since any other leaves chart null.
        /// </summary>
        void ResetChart(string key)
        {
            ChartControl chart = null;

            switch (key)
            {
                case "XYZ2D":
                    this.Charts[key] = chart = LoadChartXY2D();
                    break;
                case "XYZ3D":
                    this.Charts[key] = chart = LoadChartXY3D();
                    break;
                case "Simple2D":
                    this.Charts[key] = chart = LoadChartSimple2D();
                    break;
                case "Simple3D":
                    this.Charts[key] = chart = LoadChartSimple3D();
                    break;
                case "Radar":
                    this.Charts[key] = chart = LoadChartRadar();
                    break;
            }
            chart.DataSource = this.pivotGrid.ChartDataSource;
            SelectedChartControl = chart;

        }

        public PivotGridControl PivotGrid => this.pivotGrid;

        /// <summary>
        /// Setting true appends '*' once: "Sales" becomes "Sales*" and stays so on repeated sets.
        /// Setting false removes one trailing '*'. For an empty caption LastIndexOf returns -1,
        /// which equals Length - 1, so no asterisk is added.
        /// </summary>
        public bool IsChanged
        {
            get { return isChanged; }
            set
            {
                isChanged = value;
                if (value)
                {
                    if (this.Caption.LastIndexOf('*') != this.Caption.Length - 1)
                    {
                        this.Caption += "*";
                    }
                }
                else
                {
                    if (this.Caption != "" && this.Caption.LastIndexOf('*') == this.Caption.Length - 1)
                    {
                        this.Caption = this.Caption.Substring(0, this.Caption.Length - 1);
                    }
                }
            }
        }
        private bool isChanged;//Analiza zmieniona		
        bool chartOrientation;
        public bool ChartOrientation
        {
            get { return chartOrientation; }
            set
            {
                chartOrientation = value;
                RaisePropertyChanged("ChartOrientation");
            }
        }

        public List<ValueSelectorItem> ChartOrientations { get; set; }

        Window IPivotGridUC.Owner { get; set; }

        bool showPointsLabels;
        public bool ShowPointsLabels
        {
            get { return showPointsLabels; }
            set
            {
                showPointsLabels = value;
                RaisePropertyChanged("ShowPointsLabels");
            }
        }

        /// <summary>
        /// Filled by SetParameterList and edited through the parameter dialog; GetDataSource passes
        /// them to the data source and PrepareCubeFormat saves them.
        /// </summary>
        public List<IParameter> Parameters { get; set; }
        public string Table { get; private set; }

        public DataViewBase TableGrid => tableGrid.View;

        /// <summary>
        /// Resets whichever view is active; charts and no selection are left unchanged.
        /// </summary>
        public void Clear()
        {
            switch (this.SelectedControlType)
            {
                case SelectedControlType.Pivot:
                    ClearPivot();
                    break;
                case SelectedControlType.Table:
                    ClearGridControl(this.tableGrid);
                    break;
                case SelectedControlType.DetailsTable:
                    ClearGridControl(this.detailsGrid);
                    break;
            }
        }

        /// <summary>
        /// Removes recent filters, filter, sorting, grouping and all group and total summaries from
        /// the grid.
        /// </summary>
        private void ClearGridControl(GridControl grid)
        {
            grid.ClearMRUFilter();
            grid.FilterCriteria = null;
            grid.ClearSorting();
            grid.ClearGrouping();
            grid.GroupSummary.Clear();
            grid.TotalSummary.Clear();
        }

        /// <summary>
        /// Compares by reference against the three known grids; any chart control counts as Chart.
        /// </summary>
        private SelectedControlType GetSelectedControlType()
        {
            if (this.SelectedControl == this.PivotGrid)
                return SelectedControlType.Pivot;
            else if (this.SelectedControl == this.tableGrid)
                return SelectedControlType.Table;
            else if (this.SelectedControl == this.detailsGrid)
                return SelectedControlType.DetailsTable;
            else if (this.SelectedControl is ChartControl)
                return SelectedControlType.Chart;
            else
                return SelectedControlType.None;
        }

        /// <summary>
        /// Returns every field, derived date fields and percentage copies included, to the hidden
        /// filter area without a top-N limit, and removes the pivot filter.
        /// </summary>
        private void ClearPivot()
        {
            foreach (var field in this.pivotGrid.Fields)
            {
                field.Area = FieldArea.FilterArea;
                field.Visible = false;
                field.TopValueCount = 0;
            }
            this.pivotGrid.ClearMRUFilter();
            this.pivotGrid.FilterCriteria = null;
        }

        public void FocusDetailsGrid()
        {
            this.detailsGrid?.Focus();
        }

        /// <summary>
        /// Builds the columns only once, when the details grid has none; columns ending in
        /// "Picture" are skipped and both grids get identical columns. Masks from FormatFields are
        /// applied only for saved analyses, since a new one has no formats yet.
        /// </summary>
        public void InitDetailsAndTableColumns()
        {
            if (this.detailsGrid.Columns.Count == 0)
            {
                DataTable dt = this.pivotGrid.DataSource as DataTable;
                foreach (DataColumn item in dt.Columns)
                {
                    if (item.ColumnName.EndsWith("Picture"))
                        continue;
                    this.detailsGrid.Columns.Add(CreateGridColumn(item));

                    this.tableGrid.Columns.Add(CreateGridColumn(item));
                }
                if (this.analysis.Id != 0)
                {
                    foreach (var fieldFormat in this.FormatFields)
                    {
                        SetMask(fieldFormat, this.detailsGrid);
                        SetMask(fieldFormat, this.tableGrid);
                    }
                }
            }

        }

        /// <summary>
        /// Only columns whose editor is a TextEditSettings take the mask; missing columns and other
        /// editors are skipped.
        /// </summary>
        private void SetMask(CustomFieldFormat format, GridControl grid)
        {
            var column = grid.Columns.FirstOrDefault(x => x.FieldName == format.FieldName);
            var ets = column?.EditSettings as DevExpress.Xpf.Editors.Settings.TextEditSettings;
            if (ets != null)
                ets.Mask = format.Mask;

        }

        /// <summary>
        /// Numeric columns show two-decimal numeric masks, date columns the general date/time mask,
        /// and text columns filter with "contains" in the auto filter row.
        /// </summary>
        private GridColumn CreateGridColumn(DataColumn item)
        {
            var column = new DevExpress.Xpf.Grid.GridColumn() { FieldName = item.ColumnName, Header = item.ColumnName, UnboundType = GetUnboundType(item.DataType) };
            if (column.UnboundType == UnboundColumnType.Integer || column.UnboundType == UnboundColumnType.Decimal)
            {
                column.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings()
                {
                    MaskType = DevExpress.Xpf.Editors.MaskType.Numeric,
                    MaskUseAsDisplayFormat = true,
                    Mask = "n2"
                };
            }
            else if (column.UnboundType == UnboundColumnType.DateTime)
            {
                column.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings()
                {
                    MaskType = DevExpress.Xpf.Editors.MaskType.DateTime,
                    MaskUseAsDisplayFormat = true,
                    Mask = "G"
                };
            }
            else if (column.UnboundType == UnboundColumnType.String)
            {
                column.AutoFilterCriteria = DevExpress.Data.Filtering.Helpers.ClauseType.Contains;
            }

            return column;
        }

        /// <summary>
        /// string is tested first because it is a reference type; other reference types map to
        /// Object. Nullable types are value types, so int? still reaches its test. Value types not
        /// listed, such as short or Guid, fall back to String.
        /// </summary>
        private DevExpress.Data.UnboundColumnType GetUnboundType(Type type)
        {
            if (type == typeof(string))
                return UnboundColumnType.String;
            if (!type.IsValueType)
                return UnboundColumnType.Object;
            if (type == typeof(bool) || type == typeof(bool?))
                return UnboundColumnType.Boolean;
            if (type == typeof(DateTime) || type == typeof(DateTime?))
                return UnboundColumnType.DateTime;
            if (type == typeof(decimal) || type == typeof(decimal?) || type == typeof(double) || type == typeof(double?) || type == typeof(float) || type == typeof(float?))
                return UnboundColumnType.Decimal;
            if (type == typeof(int) || type == typeof(int?) || type == typeof(long) || type == typeof(long?))
                return UnboundColumnType.Integer;
            else
                return UnboundColumnType.String;
        }
        #region toolbar

        /// <summary>
        /// Swaps row and column fields and the data header area inside one update batch, so the
        /// grid recalculates once; filter and data-area fields stay where they are.
        /// </summary>
        public void Transposition()
        {
            PivotGrid.BeginUpdate();
            foreach (var field in PivotGrid.Fields)
            {
                if (field.Area == FieldArea.RowArea)
                    field.Area = FieldArea.ColumnArea;
                else if (field.Area == FieldArea.ColumnArea)
                {
                    field.Area = FieldArea.RowArea;
                }
            }
            if (PivotGrid.DataFieldArea == DevExpress.Xpf.PivotGrid.DataFieldArea.ColumnArea)
                PivotGrid.DataFieldArea = DevExpress.Xpf.PivotGrid.DataFieldArea.RowArea;
            else if (PivotGrid.DataFieldArea == DevExpress.Xpf.PivotGrid.DataFieldArea.RowArea)
                PivotGrid.DataFieldArea = DevExpress.Xpf.PivotGrid.DataFieldArea.ColumnArea;

            PivotGrid.EndUpdate();
            IsChanged = true;
        }

        /// <summary>
        /// Writes the current dock layout and the field list layout name to the shared layout
        /// folder for RestoreLayout; failures are logged but not shown.
        /// </summary>
        public void SaveLayout()
        {
            try
            {
                this.dockManager.SaveLayoutToXml(this.XmlPath);

                FieldListLayout fieldListLayout = this.pivotGrid.FieldListLayout;
                string filePath = Path.Combine(MainSDataLayer.GetXMLLayoutPathPath(), "FieldListLayout.txt");
                File.WriteAllText(filePath, fieldListLayout.ToString());
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Reads the snapshot written by the constructor and resets the field list layout to
        /// stacked side by side.
        /// </summary>
        public void RestoreDefaultLayout()
        {
            try
            {
                this.dockManager.RestoreLayoutFromXml(this.DefaultXMLPath);
                this.pivotGrid.FieldListLayout = FieldListLayout.StackedSideBySide;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        public void ShowFilter()
        {
            pivotGrid.ShowFilterEditor();
        }
        #endregion

        #region functions
        /// <summary>
        /// Deserializes the saved analysis bytes with a custom binder and a MemoryStream surrogate;
        /// the as-cast yields null when the data holds another type. The caller owns and disposes
        /// the result.
        /// </summary>
        public CubeFormat GetCubeFormat()
        {
            using (Stream stream = new MemoryStream(analysis.AnalysisData.Data))
            {
                stream.Seek(0, SeekOrigin.Begin);
                BinaryFormatter desSer = new BinaryFormatter();
                desSer.Binder = new DeserializationBinder();
                desSer.SurrogateSelector = MemoryStreamSurrogate.Selector;
                return desSer.Deserialize(stream) as CubeFormat;
            }
        }

        /// <summary>
        /// Order matters: calculated measures are added before the pivot layout so the layout can
        /// refer to them, the collapsed state is restored after the layout, formats after both, and
        /// IsChanged is cleared last because earlier steps raise change events that set it. A
        /// failure in the first block is logged and the later steps still run; the outer finally
        /// pairs with the first BeginUpdate.
        /// </summary>
        public void LoadTableFromCubeFormat()
        {
            try
            {
                try
                {
                    this.PivotGrid.BeginUpdate();
                    using (CubeFormat cubeFormat = GetCubeFormat())
                    {
                        try
                        {
                            // Calculated measures come back as unbound data-area fields in the
                            // "Miary" folder with their saved expression, format string and
                            // visibility.
                            cubeFormat.CalculatedMeasures?.ForEach(x => this.PivotGrid.Fields.Add(new PivotGridField { Name = x.Name, FieldName = x.FieldName, UnboundFieldName = x.FieldName, Caption = x.Name, UnboundExpression = x.Expression, UnboundType = x.UnboundType, CellFormat = x.FormatString, DisplayFolder = "Miary", Area = FieldArea.DataArea, Visible = x.Visible }));
                            if (cubeFormat.PivotLayout != null)
                            {
                                this.PivotGrid.BeginUpdate();
                                try
                                {
                                    cubeFormat.PivotLayout.Seek(0, SeekOrigin.Begin);
                                    this.PivotGrid.RestoreLayoutFromStream(cubeFormat.PivotLayout);
                                }
                                finally
                                {
                                    this.PivotGrid.EndUpdate();
                                }
                            }
                            if (cubeFormat.DetailsGridLayout != null)
                            {
                                cubeFormat.DetailsGridLayout.Seek(0, SeekOrigin.Begin);
                                this.detailsGrid.RestoreLayoutFromStream(cubeFormat.DetailsGridLayout);
                            }
                            if (cubeFormat.TableGridLayout != null)
                            {
                                cubeFormat.TableGridLayout.Seek(0, SeekOrigin.Begin);
                                this.tableGrid.RestoreLayoutFromStream(cubeFormat.TableGridLayout);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex);
                        }
                        this.PivotGrid.DataFieldAreaIndex = cubeFormat.DataFieldAreaIndex;

                        // Custom totals are reapplied from the saved summary lists; see
                        // SetSummaries.
                        SetSummaries(cubeFormat);
                        LoadCharts(cubeFormat.ChartsLayout);
                        CurentPanel(cubeFormat.DockManagerLayout);

                        PivotGrid.BeginUpdate();
                        try
                        {
                            if (cubeFormat.PivotExpandLayout != null)
                            {
                                cubeFormat.PivotExpandLayout.Seek(0, SeekOrigin.Begin);
                                this.PivotGrid.RestoreCollapsedStateFromStream(cubeFormat.PivotExpandLayout);
                            }
                        }
                        finally
                        {
                            PivotGrid.EndUpdate();
                        }

                        // Reapplies captions, masks, null texts and percentage copies from the
                        // saved format entries.
                        SetFormatFields(cubeFormat.Formats);

                        FieldListLayout fieldListLayout;
                        if (Enum.TryParse(cubeFormat.FieldListLayout, out fieldListLayout))
                            this.pivotGrid.FieldListLayout = fieldListLayout;

                        IsChanged = false;
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            }
            finally
            {
                PivotGrid.EndUpdate();
            }
        }

        /// <summary>
        /// Rebuilds each saved field's custom totals through SetCustomTotals, skipping the Custom
        /// placeholder because SetCustomTotals inserts its own. A saved name with no matching field
        /// makes First() throw. A handler is then registered to force custom totals visibility once
        /// the control has loaded.
        /// </summary>
        public void SetSummaries(CubeFormat cubeFormat)
        {

            foreach (var item in cubeFormat.CustomSummaries)
            {
                var f = pivotGrid.Fields.Where(x => x.FieldName == item.Key).First();
                if (item.Value.Count == 0 || (item.Value.Count == 1 && item.Value[0] == FieldSummaryType.Custom))
                    f.TotalsVisibility = FieldTotalsVisibility.AutomaticTotals;
                else
                {
                    List<PivotGridCustomTotal> pivotGridCustomTotals = new List<PivotGridCustomTotal>();
                    foreach (var summaryItem in item.Value)
                    {
                        if (summaryItem != FieldSummaryType.Custom)
                        {
                            PivotGridCustomTotal ct = new PivotGridCustomTotal();
                            ct.SummaryType = summaryItem;
                            SetCustomTotals(f, ct, true);
                        }
                    }
                }
            }
            this.Loaded += PivotGridUC_Loaded;
        }

        /// <summary>
        /// Detaches itself at once so it runs only for the first Loaded event; it then switches
        /// visible fields that have custom totals to custom totals visibility.
        /// </summary>
        private void PivotGridUC_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= PivotGridUC_Loaded;
            foreach (var field in pivotGrid.Fields.Where(x => x.Visible).ToList())
            {
                if (field.CustomTotals.Count > 0)
                {
                    field.TotalsVisibility = FieldTotalsVisibility.CustomTotals;
                }
            }
        }
        /// <summary>
        /// Matches each chart to its saved stream by Tag; a missing key yields a default pair whose
        /// Value is null and is skipped. A loaded chart without a series template gets the first
        /// named entry for its key.
        /// </summary>
        private void LoadCharts(List<KeyValuePair<string, MemoryStream>> list)
        {
            if (list != null)
            {
                foreach (var item in Charts.Values)
                {
                    var o = list.FirstOrDefault(x => x.Key == item.Tag as string);
                    if (o.Value != null)
                    {

                        o.Value.Seek(0, SeekOrigin.Begin);
                        item.LoadFromStream(o.Value);
                        if (item.Diagram.SeriesTemplate == null)
                        {
                            item.Diagram.SeriesTemplate = this.ChartsAvailableSeries[o.Key].FirstOrDefault(x => x.DisplayName != "").Content as Series;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Restores the saved dock layout inside an update batch; errors are logged and the batch
        /// is always ended.
        /// </summary>
        public void CurentPanel(MemoryStream stream)
        {
            if (stream != null)
            {
                stream.Seek(0, SeekOrigin.Begin);
                try
                {
                    dockManager.BeginUpdate();
                    dockManager.RestoreLayoutFromStream(stream);
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
                finally
                {
                    dockManager.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Serializes the prepared CubeFormat with the same MemoryStream surrogate that
        /// GetCubeFormat uses; on failure the error is logged and rethrown wrapped with a
        /// user-facing message.
        /// </summary>
        public byte[] PrepareToSave()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                try
                {
                    using (CubeFormat cubeFormat = PrepareCubeFormat())
                    {
                        BinaryFormatter desSer = new BinaryFormatter();
                        desSer.SurrogateSelector = MemoryStreamSurrogate.Selector;
                        desSer.Serialize(ms, cubeFormat);
                        return ms.ToArray();
                    }
                }
                catch (Exception ex)
                {
                    string err = "Nie udało się zapisać analizy.";
                    Log.Error(ex, err);
                    throw new Exception(err, ex);
                }
            }
        }
        /// <summary>
        /// The layout streams are left positioned at their end after saving; every loader seeks to
        /// 0 before reading. Only fields with a Decimal unbound type are saved as calculated
        /// measures; the derived date fields are text and are rebuilt by the constructor from date
        /// columns. Custom summaries are stored only for visible fields.
        /// </summary>
        private CubeFormat PrepareCubeFormat()
        {
            MemoryStream pivotLayoutStream = new MemoryStream();
            pivotGrid.SaveLayoutToStream(pivotLayoutStream);
            MemoryStream pivotExpandLayoutStream = new MemoryStream();
            pivotGrid.SaveCollapsedStateToStream(pivotExpandLayoutStream);

            MemoryStream dockManagerLayout = new MemoryStream();
            this.dockManager.SaveLayoutToStream(dockManagerLayout);

            MemoryStream detailsGridLayout = new MemoryStream();
            this.detailsGrid.SaveLayoutToStream(detailsGridLayout);

            MemoryStream tableGridLayout = new MemoryStream();
            this.tableGrid.SaveLayoutToStream(tableGridLayout);

            CubeFormat CubeFormat = new CubeFormat();
            try
            {
                CubeFormat.Parameters = Parameters.Select(x => new DsParameter(x)).ToList();
                CubeFormat.Table = Table;
                CubeFormat.CalculatedMeasures = pivotGrid.Fields.Where(x => x.UnboundType == FieldUnboundColumnType.Decimal).Select(x => new CalculatedMeasure { Name = x.Name, FieldName = x.FieldName, Expression = x.UnboundExpression, UnboundType = x.UnboundType, FormatString = x.CellFormat, Visible = x.Visible }).ToList();
                CubeFormat.PivotLayout = pivotLayoutStream;
                CubeFormat.PivotExpandLayout = pivotExpandLayoutStream;
                CubeFormat.DockManagerLayout = dockManagerLayout;
                CubeFormat.DetailsGridLayout = detailsGridLayout;
                CubeFormat.TableGridLayout = tableGridLayout;
                CubeFormat.FieldListLayout = this.pivotGrid.FieldListLayout.ToString();
                CubeFormat.ChartsLayout = SaveCharts();
                CubeFormat.Formats = FormatFields.Select(x => new CustomFieldFormat(x)).ToList();

                CubeFormat.DataFieldAreaIndex = this.PivotGrid.DataFieldAreaIndex;
                CubeFormat.CustomSummaries = new Dictionary<string, List<FieldSummaryType>>();
                foreach (var field in pivotGrid.Fields.Where(x => x.Visible).ToList())
                {
                    if (field.CustomTotals.Count > 0)
                    {
                        CubeFormat.CustomSummaries.Add(field.FieldName, field.CustomTotals.Select(x => x.SummaryType).ToList());
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                throw ex;
            }
            return CubeFormat;
        }
        /// <summary>
        /// One stream per chart, paired with the chart's Tag, which LoadCharts uses as the lookup
        /// key.
        /// </summary>
        public List<KeyValuePair<string, MemoryStream>> SaveCharts()
        {
            List<KeyValuePair<string, MemoryStream>> list = new List<KeyValuePair<string, MemoryStream>>();
            foreach (var item in Charts.Values)
            {
                MemoryStream ms = new MemoryStream();
                ms.Seek(0, SeekOrigin.Begin);
                item.SaveToStream(ms);
                list.Add(new KeyValuePair<string, MemoryStream>(item.Tag as string, ms));
            }
            return list;
        }

        /// <summary>
        /// The parameterless form always reloads the data source first; the constructor uses
        /// GetDataSource(false) instead.
        /// </summary>
        public object GetDataSource()
        {
            return GetDataSource(true);
        }

        public object GetDataSource(bool refresh)
        {
            return GetDataSource(analysis, Table, Parameters, refresh);
        }

        /// <summary>
        /// With refresh the analysis gets a newly loaded data source by id before the table is
        /// requested with the current table name and parameter values.
        /// </summary>
        private object GetDataSource(Analysis analysis, string table, IEnumerable<IParameter> parameters, bool refresh)
        {
            if (refresh)
                analysis.DataSource = DataService.GetDataSource(analysis.DataSourceId);
            return analysis.DataSource.DataSourceObj.GetDataTable(table, parameters);
        }
        /// <summary>
        /// Null means no formats. Entries for a percentage copy not yet in the grid create that
        /// copy; an entry whose copy already exists falls to the second branch, which formats the
        /// first field with that name. Measures get cell format and empty-cell text, every matched
        /// field gets its caption, and both grids get the mask. RefreshData then reruns the custom
        /// cell events with the new formats.
        /// </summary>
        public void SetFormatFields(List<CustomFieldFormat> measuresFormat)
        {
            if (measuresFormat == null)
                measuresFormat = new List<CustomFieldFormat>();
            FormatFields = new ObservableCollection<CustomFieldFormat>(measuresFormat);
            PivotGrid.BeginUpdate();
            foreach (var item in FormatFields)
            {
                var field = PivotGrid.Fields.FirstOrDefault(x => x.FieldName == item.FieldName);
                if (item.SummaryDisplayType != null && item.SummaryDisplayType != FieldSummaryDisplayType.Default.ToString() && !PivotGrid.Fields.Any(x => x.FieldName == item.FieldName && x.SummaryDisplayType.ToString() == item.SummaryDisplayType))
                {
                    this.CreateFieldWithSummaryDisplayType(item);
                }
                else if (field != null)
                {
                    if (IsMeasure(field))
                    {
                        if (!string.IsNullOrEmpty(item.Mask))
                            field.CellFormat = item.Mask;
                        field.EmptyCellText = item.NullText;
                    }
                    field.Caption = item.GetFieldCaption();

                    SetMask(item, detailsGrid);
                    SetMask(item, tableGrid);
                }
            }
            PivotGrid.EndUpdate();
            PivotGrid.RefreshData();
        }

        public void ChartFormat()
        {
            OpenChartDesigner(SelectedChartControl);
        }

        /// <summary>
        /// Formatting needs a selected chart that is both loaded and visible, because the designer
        /// edits the live control.
        /// </summary>
        public bool CanChartFormat()
        {
            return this.SelectedChartControl != null && this.SelectedChartControl.IsLoaded && this.SelectedChartControl.IsVisible;
        }

        /// <summary>
        /// Returns the selected control when it prints itself, otherwise a grid's view; charts and
        /// other contents that do neither give null.
        /// </summary>
        public IPrintableControl GetActivePrintableControl()
        {
            var grid = this.SelectedControl as IPrintableControl;
            if (grid != null)
                return grid;

            var gridControl = this.SelectedControl as GridControl;
            if (gridControl != null)
                return gridControl.View;
            return null;
        }

        /// <summary>
        /// Opens the filter editor for the active view; table grids open it on their first visible
        /// column, and charts get nothing.
        /// </summary>
        public void ShowFilterEditor()
        {
            switch (this.SelectedControlType)
            {
                case SelectedControlType.Pivot:
                    this.PivotGrid.ShowFilterEditor();
                    break;
                case SelectedControlType.Table:
                    this.tableGrid.View.ShowFilterEditor(this.tableGrid.Columns.FirstOrDefault(x => x.Visible));
                    break;
                case SelectedControlType.DetailsTable:
                    this.detailsGrid.View.ShowFilterEditor(this.detailsGrid.Columns.FirstOrDefault(x => x.Visible));
                    break;
            }
        }

        public void ShowFieldList()
        {
            switch (this.SelectedControlType)
            {
                case SelectedControlType.Pivot:
                    TooglePivotFieldListVisible();
                    break;
                case SelectedControlType.Table:
                    ToogleGridControlColumnChooserVisible(this.tableGrid);
                    break;
                case SelectedControlType.DetailsTable:
                    ToogleGridControlColumnChooserVisible(this.detailsGrid);
                    break;
            }
        }

        /// <summary>
        /// Hides the column chooser when it is open, otherwise shows it, so the same command
        /// toggles it.
        /// </summary>
        private void ToogleGridControlColumnChooserVisible(GridControl grid)
        {
            if (grid.View.IsColumnChooserVisible)
                grid.View.IsColumnChooserVisible = false;
            else
                grid.View.ShowColumnChooser();
        }

        private void TooglePivotFieldListVisible()
        {
            if (PivotGrid.IsFieldListVisible)
                PivotGrid.IsFieldListVisible = false;
            else
                PivotGrid.ShowFieldList();
        }
        #endregion
    }
}
