/*
 * Hosts the ad hoc analysis workspace. Each analysis opens as a DocumentPanel in documentGroup
 * holding a PivotGridUC, and ribbon toggle buttons show or hide that pivot's charts, table, pivot
 * grid and detail panel. The constructor that takes closeAdhoc hands NewTable and
 * CloseCurrentPanel to MainViewModel as callbacks, so the view model asks for tabs to be opened
 * and closed while this control owns the docking layout. Selecting a tab sets viewModel.Pivot, the
 * shared state every ribbon handler reads, and SetVisibility copies that pivot's element
 * visibility back into the buttons' check states. Closing a panel disposes its pivot control, and
 * bindings carry pivot captions and selection statistics to the tab headers and status bar items.
 */
using DevExpress.Data.Extensions;
using DevExpress.Mvvm;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.PivotGrid;
using DevExpress.Xpf.Ribbon;
using Weldemex.BI.Adhoc.UserControls;
using Weldemex.BI.Adhoc.ViewModel;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Framework;
using Weldemex.BI.UserControls;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Binding = System.Windows.Data.Binding;
using ComboBox = System.Windows.Controls.ComboBox;
using UserControl = System.Windows.Controls.UserControl;
using Window = System.Windows.Window;

namespace Weldemex.BI.Adhoc
{
    public partial class MainWindowUC : UserControl, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged
        /// <summary>
        /// The null-conditional invoke makes this a no-op when nothing is subscribed to
        /// PropertyChanged.
        /// </summary>
        internal void RaisePropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Assigned only by the constructor that takes closeAdhoc; the handlers below dereference
        /// it without a null check, so they assume that constructor was used.
        /// </summary>
        public MainViewModel viewModel { get; }

        #endregion

        public MainWindowUC()
        {
            InitializeComponent();
        }
        public MainWindowUC(Action closeAdhoc):this()
        {
            // DataContext and viewModel point to the same instance; the view model receives
            // documentGroup itself plus the two callbacks, and closeAdhoc is passed through
            // unchanged.
            DataContext = viewModel = new MainViewModel(NewTable,CloseCurrentPanel, documentGroup,closeAdhoc);
        }

        private void CloseCurrentPanel()
        {

            // Removes whichever tab is currently selected, so the view model's close action always
            // targets the active analysis, not a particular one.
            documentGroup.Remove(documentGroup.SelectedItem);

        }

        /// <summary>
        /// Opens an analysis in a new tab: reloads saved analyses with their data, builds the pivot
        /// control, docks and selects it, wires events and bindings, then restores the layout and
        /// either loads saved table data or shows the field list for a new analysis.
        /// </summary>
        private void NewTable(Analysis analysis, string table, SelectedTab selectedTab)
        {
            

            try
            {
                // A positive Id marks a saved analysis. For example, Id 12 is re-read through
                // DataService with its data, while Id 0 keeps the passed object as is.
                if (analysis.Id>0)
                    analysis = DataService.GetAnalysisWithData(analysis.Id);
            }
            catch (Exception e)
            {
                Log.Error(e);
                // The original exception is only logged; callers receive an SmException with a
                // user-facing message instead.
                throw new SmException("Wystąpił błąd podczas odczytu źródła danych.");
            }

            IPivotGridUC pivotUserctrol = null;
            try
            {
                
                pivotUserctrol = new PivotGridUC(analysis, selectedTab, table);
            }
            catch (Exception e)
            {
                Log.Error(e);
                // Construction failures are logged and then rethrown to the caller, so no panel is
                // created.
                throw e;
            }


            var panel = new DocumentPanel
            {
                Content = pivotUserctrol,
            };
            pivotUserctrol.Caption = analysis.Name;
            // An analysis with a null or empty name gets a fallback caption, so the tab header is
            // never blank.
            if (string.IsNullOrEmpty(pivotUserctrol.Caption?.ToString())) pivotUserctrol.Caption = "Nowa";

            documentGroup.Add(panel);
            // FindIndex locates the new panel by reference so that the tab just added becomes the
            // selected one. This happens before viewModel.Pivot is read further down, where the
            // code treats it as the new control.
            documentGroup.SelectedTabIndex = documentGroup.Items.FindIndex(x => x == panel);


            panel.Focus();

            // Handlers are attached first, then IsChanged is cleared so the freshly opened tab
            // starts out as unmodified.
            SetEventHandlers(pivotUserctrol);
            pivotUserctrol.IsChanged = false;
            // Rebinding the status bar items on every open means they follow the most recently
            // opened pivot's selection statistics.
            SetCubeBindings(panel, pivotUserctrol);

            // Details and table columns are prepared before the layout is restored and data is
            // loaded into them.
            pivotUserctrol.InitDetailsAndTableColumns();
            setStartupBinding();
            
            try
            {
                // The layout is restored first. Saved analyses then load their table data, while
                // new ones get a 250-pixel field list splitter and a one-shot Loaded handler that
                // opens the field list.
                RestoreLayout(pivotUserctrol);
                if (analysis.Id > 0)
                {
                    pivotUserctrol.LoadTableFromCubeFormat();
                }
                else
                {
                    viewModel.Pivot.PivotGrid.FieldListSplitterX = 250;
                    pivotUserctrol.PivotGrid.Loaded += PivotGrid_Loaded;
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
                throw new SmException("Wystąpił błąd podczas ładpwania danych.");
            }

        }

        private void RestoreLayout(IPivotGridUC pivotGridControl)
        {
            // SetVisibility runs after the restore so the ribbon toggles reflect the restored
            // layout.
            pivotGridControl.RestoreLayout();
            SetVisibility();
        }

        /// <summary>
        /// Unsubscribes first so that later Loaded events on the same grid do not open the field
        /// list again.
        /// </summary>
        private void PivotGrid_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as PivotGridControl).Loaded -= PivotGrid_Loaded;

            // The field list object is exposed only through a non-public property, so it is read
            // by reflection from viewModel.Pivot.PivotGrid and cast to IColumnChooser.
            var actualList = (IColumnChooser)(viewModel.Pivot.PivotGrid).GetType()
                .GetProperty("ActualFieldList", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(viewModel.Pivot.PivotGrid);

            // Only the default floating field list is hooked; its window is activated once it
            // loads so it comes to the front. The cast assumes its container is a
            // FloatingWindowContainer.
            if (actualList is DefaultFieldList list) (list.Container as FloatingWindowContainer).Window.Loaded += Window_Loaded;

            (sender as PivotGridControl).ShowFieldList();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as Window).Activate();
        }

        #region DockManager

        /// <summary>
        /// Non-document items close untouched. For document panels, the pivot control is disposed
        /// if the content is an IPivotGridUC, and Content is cleared so the closed panel no longer
        /// references it.
        /// </summary>
        private void DockManager_DockItemClosing(object sender, ItemCancelEventArgs e)
        {
            if (e.Item is DocumentPanel)
            {
                (((e.Item) as DocumentPanel).Content as IPivotGridUC)?.Dispose();

                ((e.Item) as DocumentPanel).Content = null;
            }
        }


        private void setStartupBinding()
        {
            var visibilityBinding = new Binding
            {
                Source = this,
                Path = new PropertyPath("ShowEmptyCellsImage"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };

        }


        #endregion

        #region Events

        private void SetEventHandlers(IPivotGridUC pivotGridControl)
        {
            // When the pivot reports a docked item closing, SetVisibility resyncs the ribbon
            // toggles with what is still shown.
            pivotGridControl.DocumentGroup_DockItemClosedHandler += EventHandler_ChangeDocumentView;

            pivotGridControl.ShowDetailsClick += PivotGridControl_ShowDetailsClick;

        }


        private void PivotGridControl_ShowDetailsClick(object sender, ItemClickEventArgs e)
        {
            // Checks CanDetails first, so a click does nothing when the view model would refuse
            // the action.
            if (viewModel.CanDetails())
                viewModel.Details();
        }
        private void CalculatedMeasureClick(object sender, EventArgs e)
        {
            // Same guard pattern as the details handler, using the view model's CanCalcMesure
            // check.
            if(viewModel.CanCalcMesure())
                viewModel.CalcMesure();
        }


        #endregion

        #region Bindings

        /// <summary>
        /// All four bindings are one-way from the pivot control to the UI. The panel caption
        /// follows the pivot's Caption, and the three bar items show the count, sum and average of
        /// the current selection.
        /// </summary>
        private void SetCubeBindings(DocumentPanel panel, IPivotGridUC pivotGridControl)
        {
            var titleBinding = new Binding
            {
                Source = (pivotGridControl),
                Path = new PropertyPath("Caption"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            BindingOperations.SetBinding(panel, BaseLayoutItem.CaptionProperty, titleBinding);

            var selectedCountBinding = new Binding
            {
                Source = (pivotGridControl),
                Path = new PropertyPath("SelectedCount"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            BindingOperations.SetBinding(barItemCount, BarItem.ContentProperty, selectedCountBinding);

            var selectedSumBinding = new Binding
            {
                Source = (pivotGridControl),
                Path = new PropertyPath("SelectedSum"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            BindingOperations.SetBinding(barItemSum, BarItem.ContentProperty, selectedSumBinding);

            var selectedAvgBinding = new Binding
            {
                Source = (pivotGridControl),
                Path = new PropertyPath("SelectedAvg"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            BindingOperations.SetBinding(barItemAvg, BarItem.ContentProperty, selectedAvgBinding);
        }

        private void ShowNullReport()
        {
            // Shown by every ribbon handler when no tab with a pivot control is active.
            ShowInfo("Nie wybrano analizy.");
        }

        #endregion

        #region MessageBox

        private void ShowInfo(string message)
        {
            InfoView.Show(message);
        }

        /// <summary>
        /// Returns true only for an explicit DialogResult of true; false, or null when the dialog
        /// is closed without an answer, yields false.
        /// </summary>
        public bool ShowQuestion(string question)
        {
            var view = new QuestionView(question);
            view.ShowDialog();
            if(view.DialogResult == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion

        #region EventHandlers


        /// <summary>
        /// Reads each element's actual visibility from the active pivot into its toggle button.
        /// When no pivot is selected, the buttons keep whatever state they had.
        /// </summary>
        public void SetVisibility()
        {
            var currentPivotGrid = viewModel.Pivot;
            if (currentPivotGrid != null)
            {
                bChart2D.IsChecked = currentPivotGrid.IsElementVisible(GridsFromPivotUC.Chart2D);
                bChart3D.IsChecked = currentPivotGrid.IsElementVisible(GridsFromPivotUC.Chart3D);
                bPieChart2D.IsChecked = currentPivotGrid.IsElementVisible(GridsFromPivotUC.PieChart2D);
                bPieChart3D.IsChecked = currentPivotGrid.IsElementVisible(GridsFromPivotUC.PieChart3D);
                bRadarChart.IsChecked = currentPivotGrid.IsElementVisible(GridsFromPivotUC.RadarChart2D);
                bDetailPanel.IsChecked = currentPivotGrid.IsElementVisible(GridsFromPivotUC.Detalis);
                bPivot.IsChecked = currentPivotGrid.IsElementVisible(GridsFromPivotUC.Pivot); ;
                bTable.IsChecked = currentPivotGrid.IsElementVisible(GridsFromPivotUC.Table); ;
            }
        }

        public void EventHandler_ChangeDocumentView(object sender, EventArgs e)
        {
            // Forwards to SetVisibility so the toggles match the pivot after its documents change.
            SetVisibility();
        }


        

        #region PivotGrid or Table or Chart Layout

        /// <summary>
        /// Each toggle handler treats the button's IsChecked as the requested state, shows or hides
        /// the matching element, then calls SetVisibility to re-read the pivot's actual state into
        /// every button.
        /// </summary>
        private void bChart_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (viewModel.Pivot != null)
            {
                if (bChart2D.IsChecked == true) //wymagane dla stanu początkowego, po włączeniu jakiegokolwiek dokumentu
                {
                    viewModel.Pivot.ShowElement(GridsFromPivotUC.Chart2D);
                }
                else
                {
                    viewModel.Pivot.HideElement(GridsFromPivotUC.Chart2D);
                }

                SetVisibility();
            }
            else
            {
                ShowNullReport();
            }
        }

        /// <summary>
        /// Toggles the pivot grid element of the active analysis.
        /// </summary>
        private void bPivot_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (viewModel.Pivot != null)
            {
                if (bPivot.IsChecked == true)
                {
                    viewModel.Pivot.ShowElement(GridsFromPivotUC.Pivot);
                }
                else
                {
                    viewModel.Pivot.HideElement(GridsFromPivotUC.Pivot);
                }

                SetVisibility();
            }
            else
            {
                ShowNullReport();
            }
        }

        /// <summary>
        /// Toggles the flat table element of the active analysis.
        /// </summary>
        private void bTable_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (viewModel.Pivot != null)
            {
                if (bTable.IsChecked == true)
                {
                    viewModel.Pivot.ShowElement(GridsFromPivotUC.Table);
                }
                else
                {
                    viewModel.Pivot.HideElement(GridsFromPivotUC.Table);
                }
                
                SetVisibility();
            }
            else
            {
                ShowNullReport();
            }
        }

        /// <summary>
        /// Toggles the detail panel of the active analysis.
        /// </summary>
        private void bDetails_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (viewModel.Pivot != null)
            {
                if (bDetailPanel.IsChecked == true)
                {
                    viewModel.Pivot.ShowElement(GridsFromPivotUC.Detalis);
                }
                else
                {
                    viewModel.Pivot.HideElement(GridsFromPivotUC.Detalis);
                }
                
                SetVisibility();
            }
            else
            {
                ShowNullReport();
            }
        }

        #endregion

        private void RibbonPageGroup_CaptionButtonClick(object sender, RibbonCaptionButtonClickEventArgs e)
        {
        }

        private void documentGroup_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            // DocumentPanel derives from LayoutPanel. A selection that is not a panel, or whose
            // content is not an IPivotGridUC, sets Pivot to null, and the ribbon handlers then
            // fall back to ShowNullReport.
            viewModel.Pivot = (e.Item as LayoutPanel )?.Content as IPivotGridUC;
        }


        #region Ribbon - View group

        private void bDefaultView_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (viewModel.Pivot != null)
            {
                // Resets the active pivot to its default layout, then resyncs the toggles with it.
                viewModel.Pivot.RestoreDefaultLayout();
                SetVisibility();
            }
            else
            {
                ShowNullReport();
            }
        }
        private void bSaveDefault_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (viewModel.Pivot != null)
            {
                // The layout is saved only after an explicit yes in the centered confirmation
                // dialog; declining or closing it saves nothing.
                var view = new QuestionView("Czy zapisać ustawienia ekranu?");
                view.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                view.ShowDialog();
                if (view.DialogResult == true)
                {
                    viewModel.Pivot.SaveLayout();
                }
            }
            else
            {
                ShowNullReport();
            }
        }
        #endregion

        private void bStyle_EditValueChanged(object sender, RoutedEventArgs e)
        {
        }

        private void CtxMenuDelete_Click(object sender, RoutedEventArgs e)
        {
        }

        private void DockManager_DockItemStartDocking(object sender, ItemCancelEventArgs e)
        {
            // Cancelling both docking events stops panels from being dragged out or re-docked, so
            // every document stays in documentGroup.
            e.Cancel = true;
        }

        private void DockManager_DockItemDocking(object sender, DockItemDockingEventArgs e)
        {
            e.Cancel = true;
        }

        private void bRadarChart_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Toggles the radar chart of the active analysis.
            if (viewModel.Pivot != null)
            {
                if (bRadarChart.IsChecked == true)
                {
                    viewModel.Pivot.ShowElement(GridsFromPivotUC.RadarChart2D);
                }
                else
                {
                    viewModel.Pivot.HideElement(GridsFromPivotUC.RadarChart2D);
                }
                SetVisibility();
            }
            else
            {
                ShowNullReport();
            }
        }
        #region PieChart Layout

        private void bPieChart3D_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Toggles the 3D pie chart of the active analysis.
            if (viewModel.Pivot != null)
            {
                if (bPieChart3D.IsChecked == true)
                {
                    viewModel.Pivot.ShowElement(GridsFromPivotUC.PieChart3D);
                }
                else
                {
                    viewModel.Pivot.HideElement(GridsFromPivotUC.PieChart3D);
                }
                SetVisibility();
            }
            else
            {
                ShowNullReport();
            }
        }
        private void bPieChart2D_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Toggles the 2D pie chart of the active analysis.
            if (viewModel.Pivot!= null)
            {
                if (bPieChart2D.IsChecked == true)
                {
                    viewModel.Pivot.ShowElement(GridsFromPivotUC.PieChart2D);
                }
                else
                {
                    viewModel.Pivot.HideElement(GridsFromPivotUC.PieChart2D);
                }
                SetVisibility();
            }
            else
            {
                ShowNullReport();
            }
        }
        private void bChart3D_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Toggles the 3D chart of the active analysis.
            if (viewModel.Pivot != null)
            {
                if (bChart3D.IsChecked == true)
                {
                    viewModel.Pivot.ShowElement(GridsFromPivotUC.Chart3D);
                }
                else
                {
                    viewModel.Pivot.HideElement(GridsFromPivotUC.Chart3D);
                }
                SetVisibility();
            }
            else
            {
                ShowNullReport();
            }
        }

        /// <summary>
        /// Do podpięcia w ribbonmenu 
        /// </summary>
        private void PopupMenu_Opening(object sender, CancelEventArgs e)
        {
            // Resyncs the toggle states each time the popup opens, so it shows the active pivot's
            // current visibility.
            SetVisibility();
        }


        #endregion
        #endregion

    }
}
