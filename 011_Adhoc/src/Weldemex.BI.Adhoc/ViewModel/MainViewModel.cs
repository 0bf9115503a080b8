/*
 * View model behind the ad-hoc analysis module's commands, working against whichever pivot user
 * control is assigned to Pivot. Most commands read or change that control's analysis, and their
 * matching Can methods disable them when Pivot is null or permissions deny it. New and opened
 * analyses are never built here; they are handed to the addNewTab callback, which the owner
 * supplies. Slow work runs through ShowWaitingRings.Show with a callback that shows any exception.
 * Saving, renaming and deleting go to DataService, and closing clears the documentGroup before
 * calling closeModule.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.PivotGrid;
using Weldemex.BI.Adhoc.Model;
using Weldemex.BI.Adhoc.UserControls;
using Weldemex.BI.Adhoc.View;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Service;
using Weldemex.BI.Data.View;
using Weldemex.BI.Framework;
using Weldemex.BI.Framework.Messages;
using Weldemex.BI.UserControls;
using Weldemex.BI.UserControls.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using XtraPivotGrid = DevExpress.XtraPivotGrid;
using Xpf = DevExpress.Xpf;

namespace Weldemex.BI.Adhoc.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        #region Fileds & Properties

        /// <summary>
        /// Callbacks and the document group come from the owner through the constructor; addNewTab
        /// receives the analysis, the table name (or null) and which tab kind to open.
        /// </summary>
        private readonly Action<Analysis, string, SelectedTab> addNewTab;
        private readonly Action CloseCurrentPanel;
        private readonly DocumentGroup documentGroup;
        private readonly Action closeModule;

        /// <summary>
        /// Active pivot user control that almost every command operates on; it is only assigned
        /// from outside this class, and the Can methods mostly guard against it being null.
        /// </summary>
        public IPivotGridUC Pivot
        {
            get { return GetProperty(() => Pivot); }
            set
            {
                SetProperty(() => Pivot, value);
            }
        }
        /// <summary>
        /// Bindable property stored through the DevExpress GetProperty/SetProperty mechanism, which
        /// raises change notification on set.
        /// </summary>
        public ObservableCollection<string> StyleList { get { return GetProperty(() => StyleList); } set { SetProperty(() => StyleList, value); } }

        #endregion Fileds & Properties

        #region Constructor

        /// <summary>
        /// Only stores the callbacks and document group; nothing is opened or loaded until a
        /// command runs.
        /// </summary>
        public MainViewModel(Action<Analysis, string, SelectedTab> addNewTab, Action CloseCurrentPanel, DocumentGroup documentGroup, Action closeModule)
        {
            this.addNewTab = addNewTab;
            this.CloseCurrentPanel = CloseCurrentPanel;
            this.documentGroup = documentGroup;
            this.closeModule = closeModule;
        }

        #endregion Constructor

        #region Commands

        #region Przycisk Udostępnij

        /// <summary>
        /// With the DevExpress Command attribute, the CanShare method below acts as this command's
        /// can-execute check, so Pivot is non-null whenever the command is enabled.
        /// </summary>
        [Command]
        public void Share()
        {
            ShareView view = new ShareView(DocumentType.Analysis, Pivot.analysis.Id);
            view.ShowDialog();
        }

        public bool CanShare()
        {
            return Pivot != null && PermissionService.CanShare(Pivot.analysis, DocumentType.Analysis);
        }

        #endregion Przycisk Udostępnij

        #region Przycisk Utwórz Nową - otwiera nowa tabele

        [Command]
        public void NewTable()
        {
            // Same flow as NewChart, differing only in the SelectedTab value passed on to
            // addNewTab.
            NewAnalysis(SelectedTab.Tab);
        }

        public bool CanNewTable()
        {
            return PermissionService.CanCreateNewAnalysis();
        }

        /// <summary>
        /// Asks for a data source, builds an unsaved analysis named "Nowa" on it, and opens it in a
        /// new tab of the given kind. When that succeeds, the field list is shown and brought to
        /// the front. If SetDataSource throws NotSelectedTableException, the method returns without
        /// any message.
        /// </summary>
        private void NewAnalysis(SelectedTab tab)
        {
            try
            {
                var select = new SelectDataSourceWindow
                {
                    Owner = OwnerWindow.Current,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };

                if (select.ShowDialog() == true)
                {
                    string table;
                    // SetDataSource also yields the table name through its out parameter, and that
                    // name is passed to addNewTab together with the analysis.
                    Analysis analysis = new Analysis
                    {
                        Name = "Nowa",
                        DataSourceId = select.SelectedDataSource.Id,
                        DataSource = DataSourceBase.SetDataSource(out table, select.SelectedDataSource.Id)
                    };

                    // The callback receives null on success, so the field list is only shown after
                    // the new tab has been created and Pivot refers to it.
                    ShowWaitingRings.Show(() =>
                    {
                        addNewTab?.Invoke(analysis, table, tab);
                    }, (ex) =>
                    {
                        if (ex != null)
                            ErrorInfoView.Show(ex);
                        else
                        {
                            // Reads the grid's non-public ActualFieldList property through
                            // reflection. If it is a DefaultFieldList, its floating window's
                            // Loaded event is hooked before ShowFieldList runs, so that
                            // Window_Loaded can activate the window once it appears.
                            var f = Pivot.PivotGrid.GetType().GetProperty("ActualFieldList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Pivot.PivotGrid);
                            if (f is Xpf.PivotGrid.DefaultFieldList fieldList)
                            {
                                (((Xpf.Core.FloatingWindowContainer)fieldList.Container).Window as Window).Loaded += Window_Loaded;
                            }
                            Pivot.PivotGrid.ShowFieldList();
                        }

                    }
                    );

                }
            }
            catch (NotSelectedTableException nstEx)
            {
                return;
            }
            catch (Exception exp)
            {
                ErrorInfoView.Show(exp);
            }
        }

        /// <summary>
        /// Brings the floating field-list window to the foreground when it loads.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as Window).Activate();
        }

        /// <summary>
        /// Runs the data source wizard and, if it finishes with a data source, opens a new table
        /// analysis on it exactly as NewAnalysis does, except that the field list is not shown
        /// afterwards.
        /// </summary>
        [Command]
        public void NewDataSource()
        {
            try
            {
                WizzardView wizzardView = new WizzardView()
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };
                wizzardView.ShowDialog();

                // Both conditions are needed: DialogResult must be true and the wizard's
                // DataSource must be non-null before an analysis is built from it.
                if (wizzardView.DataSourceViewModel.DialogResult && wizzardView.DataSourceViewModel.DataSource != null)
                {
                    string table;
                    Analysis analysis = new Analysis
                    {
                        Name = "Nowa",
                        DataSourceId = wizzardView.DataSourceViewModel.DataSource.Id,
                        DataSource = DataSourceBase.SetDataSource(out table, wizzardView.DataSourceViewModel.DataSource.Id)
                    };

                    ShowWaitingRings.Show(() =>
                    {
                        addNewTab?.Invoke(analysis, table, SelectedTab.Tab);
                    }, (ex) =>
                    {
                        // In this callback the exception is passed on without a null check, unlike
                        // the one in NewAnalysis.
                        ErrorInfoView.Show(ex);
                    }
                    );
                }
            }
            catch (NotSelectedTableException nstEx)
            {
                return;
            }
            catch (Exception exp)
            {
                ErrorInfoView.Show(exp);
            }
        }

        public bool CanNewDataSource()
        {
            return PermissionService.CanCreateNewAnalysis();
        }

        #endregion Przycisk Utwórz Nową - otwiera nowa tabele

        #region Przycisk Parameters

        /// <summary>
        /// Edits the active analysis's parameters in a dialog. On confirmation it stores them,
        /// marks the analysis changed and calls Refresh so the grid reloads its data with the new
        /// values.
        /// </summary>
        [Command]
        public void EditParameters()
        {
            try
            {
                var view = new EditParametersView(Pivot.Parameters);
                if (view.ShowDialog() == true)
                {
                    Pivot.Parameters = view.Parameters;
                    Pivot.IsChanged = true;
                    Refresh();
                }
            }
            catch (Exception exp)
            {
                ErrorInfoView.Show(exp);
            }
        }

        public bool CanEditParameters()
        {
            // Comparing with true makes both a null Pivot or Parameters and an empty parameter
            // list give false.
            return Pivot?.Parameters?.Any() == true;
        }

        #endregion Przycisk Parameters

        #region Przycisk EditDataSource

        /// <summary>
        /// Opens a new tab built on the chosen data source; the active analysis itself is left
        /// unchanged.
        /// </summary>
        [Command]
        public void EditDataSource()
        {
            try
            {
                var select = new SelectDataSourceWindow
                {
                    Owner = OwnerWindow.Current,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };

                if (select.ShowDialog() == true)
                {
                    string table;
                    Analysis analysis = new Analysis
                    {
                        Name = "Nowa",
                        DataSourceId = select.SelectedDataSource.Id,
                        DataSource = DataSourceBase.SetDataSource(out table, select.SelectedDataSource.Id)
                    };

                    ShowWaitingRings.Show(() =>
                    {
                        addNewTab?.Invoke(analysis, table, SelectedTab.Tab);
                    }, (ex) =>
                    {
                        ErrorInfoView.Show(ex);
                    }
                    );

                }
            }
            catch (NotSelectedTableException)
            {
                return;
            }
            catch (Exception e)
            {
                ErrorInfoView.Show(e);
            }
        }

        public bool CanEditDataSource()
        {
            return PermissionService.CanCreateNewAnalysis();
        }

        #endregion Przycisk EditDataSource()

        #region Przycisk FieldList

        public bool CanFieldList()
        {
            return SelectedControlIsPivotOrGrid();
        }

        /// <summary>
        /// Enabled only when the selected control is a pivot grid or a grid, per CanFieldList.
        /// </summary>
        [Command]
        public void FieldList()
        {
            Pivot.ShowFieldList();
        }

        #endregion Przycisk FieldList

        #region Przycisk EditFilter

        public bool CanEditFilter()
        {
            return SelectedControlIsPivotOrGrid();
        }

        /// <summary>
        /// Shared can-execute test for FieldList, EditFilter and Clear: Pivot must exist and its
        /// SelectedControl must be a DevExpress PivotGridControl or GridControl.
        /// </summary>
        private bool SelectedControlIsPivotOrGrid()
        {
            return Pivot != null && (Pivot.SelectedControl is PivotGridControl || Pivot.SelectedControl is DevExpress.Xpf.Grid.GridControl);
        }

        [Command]
        public void EditFilter()
        {
            Pivot.ShowFilterEditor();
        }

        #endregion Przycisk EditFilter

        #region Przycisk NewChart

        [Command]
        public void NewChart()
        {
            NewAnalysis(SelectedTab.Chart);
        }

        #endregion Przycisk NewChart

        #region Przycisk Open

        /// <summary>
        /// Shows the document picker for analyses and wires its export and preview events to local
        /// handlers, so documents can be printed or exported from the list without opening them. A
        /// confirmed selection is opened through Open(Analysis); the as cast gives null when the
        /// selection is not an Analysis.
        /// </summary>
        [Command]
        public void Open()
        {
            try
            {
                var openView = new OpenDocumentView(DocumentType.Analysis);
                openView.ViewModel.ExportDocument += View_ExportDocument;
                openView.ViewModel.DocumentPreview += View_DocumentPreview;
                openView.ShowDialog();
                if (openView.DialogResult == true)
                    Open(openView.ViewModel.SelectedDocument as Analysis);
            }
            catch (Exception e)
            {
                ErrorInfoView.Show(e);
            }
        }

        /// <summary>
        /// Loads the analysis with its data into a temporary PivotGridUC that is disposed after the
        /// preview. Details and table columns are initialised before the cube-format table is
        /// loaded, and data and column headers are turned off for printing.
        /// </summary>
        private void View_DocumentPreview(SmEntity obj)
        {
            var analysis = DataService.GetAnalysisWithData(obj.Id);
            using (var pivot = new PivotGridUC(analysis, SelectedTab.Tab))
            {
                pivot.InitDetailsAndTableColumns();
                pivot.LoadTableFromCubeFormat();

                pivot.PivotGrid.PrintDataHeaders = false;
                pivot.PivotGrid.PrintColumnHeaders = false;
                PrintingConfiguration.ShowPrintPreview(pivot.Owner,pivot.PivotGrid, pivot.analysis.Name);
            }
        }

        /// <summary>
        /// Like the preview handler, but the temporary control only loads the cube-format table
        /// before SaveFile exports it in the requested format.
        /// </summary>
        private void View_ExportDocument(SmEntity obj, string format)
        {
            var analysis = DataService.GetAnalysisWithData(obj.Id);
            using (var pivot = new PivotGridUC(analysis, SelectedTab.Tab))
            {
                pivot.LoadTableFromCubeFormat();
                SaveFile(pivot,format);
            }
        }

        /// <summary>
        /// Checks the permission inside the waiting action. A denial throws SmException, which
        /// reaches the callback and is shown together with the read-error message; on success the
        /// callback gets null and shows nothing.
        /// </summary>
        public void Open(Analysis analysis)
        {
            ShowWaitingRings.Show(() =>
            {
                if (PermissionService.CanOpen(analysis, DocumentType.Analysis))
                    LoadTable(analysis);
                else
                    throw new SmException("Brak uprawnień do tej analizy.");
            }, 
                ex=> {
                    if(ex!=null)
                    ErrorInfoView.Show(ex, "Błąd odczytu, niepoprawny format raportu.");
                });
        }

        private void LoadTable(Analysis analysis)
        {
            // Passes null for the table name, whereas newly created analyses pass the table
            // returned by SetDataSource.
            addNewTab?.Invoke(analysis, null, SelectedTab.Tab);
        }

        #endregion Przycisk Open

        #region Przycisk Save

        [Command]
        public void Save()
        {
            Save(Pivot);
        }

        /// <summary>
        /// A non-zero Id marks an analysis that has already been saved, so it is saved again under
        /// its current name. Id 0 means it was never saved, so a name dialog is shown first, and
        /// the tab caption takes the chosen name. IsChanged is cleared only after
        /// DataService.SaveAnalysis returns; if it throws, the error is shown and the flag stays
        /// set.
        /// </summary>
        public void Save(IPivotGridUC pivot)
        {
            try
            {
                if (pivot.analysis.Id != 0)
                {
                    DataService.SaveAnalysis(pivot.analysis, pivot.analysis.Name, Pivot.PrepareToSave());
                    pivot.IsChanged = false;
                }
                else
                {
                    SaveView saveView = new SaveView((name) => Validator(name, pivot.analysis.Id), pivot.analysis.Name, "Zapisz");
                    saveView.ShowDialog();
                    if (saveView.DialogResult == true)
                    {
                        string name = saveView.NameToSave;

                        DataService.SaveAnalysis(pivot.analysis, name, Pivot.PrepareToSave());
                        pivot.Caption = name;
                        pivot.IsChanged = false;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorInfoView.Show(ex);
            }
        }

        /// <summary>
        /// Name check used by SaveView; it returns whatever string
        /// DataService.CanSaveAnalysisWithName produces for the name and analysis id.
        /// </summary>
        private string Validator(string arg, int id)
        {
            return DataService.CanSaveAnalysisWithName(arg, id);
        }

        [DebuggerStepThrough]
        public bool CanSave()
        {
            return Pivot?.CanSave == true;
        }
        #endregion Przycisk Save

        #region Przycisk SaveAs

        /// <summary>
        /// Saves the active analysis under a new name as an unsaved analysis. The name is validated
        /// against id 0, as for a brand-new analysis.
        /// </summary>
        [Command]
        public void SaveAs()
        {
            try
            {
                SaveView saveView = new SaveView((name) => Validator(name, 0), Pivot.analysis.Name, "Zapisz jako");
                saveView.ShowDialog();
                if (saveView.DialogResult == true)
                {
                    string name = saveView.NameToSave;

                    // Resetting Id to 0 puts the analysis in the same state as a never-saved one,
                    // which Save, ChangeName and Delete test for. Users and Teams are cleared so
                    // the copy is saved without the original's assignments.
                    Pivot.analysis.Id = 0;
                    Pivot.analysis.Users = null;
                    Pivot.analysis.Teams = null;
                    DataService.SaveAnalysis(Pivot.analysis, name, Pivot.PrepareToSave());
                    Pivot.Caption = name;
                    Pivot.IsChanged = false;
                }
            }
            catch (Exception ex)
            {
                ErrorInfoView.Show(ex);
            }
        }

        [DebuggerStepThrough]
        public bool CanSaveAs()
        {
            return Pivot != null && PermissionService.CanCreateNewAnalysis();
        }

        #endregion Przycisk SaveAs

        #region Przycisk PrintPreview

        [Command]
        public void PrintPreview()
        {
            try
            {
                // Previews whichever control GetActivePrintableControl returns, titled with the
                // analysis name.
                PrintingConfiguration.ShowPrintPreview(Pivot.Owner,Pivot.GetActivePrintableControl(), Pivot.analysis.Name);
            }
            catch (Exception e)
            {
                ErrorInfoView.Show(e);
            }
        }

        [DebuggerStepThrough]
        public bool CanPrintPreview()
        {
            return Pivot != null;
        }
        #endregion Przycisk PrintPreview

        #region Przycisk Print

        [Command]
        public void Print()
        {
            try
            {
                PrintingConfiguration.GetPrintableControlLink(Pivot.GetActivePrintableControl(), Pivot.analysis.Name).Print();
            }
            catch (Exception e)
            {
                ErrorInfoView.Show(e);
            }
        }

        [DebuggerStepThrough]
        public bool CanPrint()
        {
            return Pivot != null;
        }

        /// <summary>
        /// The format string comes as the command parameter; CanExport disables the command when it
        /// is null or empty.
        /// </summary>
        [Command]
        public void Export(string format)
        {
            SaveFile(Pivot,format);
        }

        [DebuggerStepThrough]
        public bool CanExport(string format)
        {
            return Pivot != null && !string.IsNullOrEmpty(format);
        }

        /// <summary>
        /// Uses the analysis name as the file name, or the data source name when the analysis name
        /// is blank; for example, a new analysis with name "  " is exported under its data source's
        /// name. The main pivot grid goes through ExportAdhoc, and any other active control through
        /// ExportPrintableControl. Errors are shown, not rethrown.
        /// </summary>
        private void SaveFile(IPivotGridUC pivot,string format)
        {
            try
            {
                string nameFile = pivot.analysis.Name;
                if (string.IsNullOrWhiteSpace(nameFile))
                    nameFile = pivot.analysis.DataSource.Name;

                var activePrintable = pivot.GetActivePrintableControl();
                // The pattern match and reference comparison both hold only when the active
                // control is this control's own PivotGrid; any other pivot grid takes the generic
                // branch.
                if (activePrintable is PivotGridControl activePrintablePivot && activePrintablePivot == pivot.PivotGrid)
                    ExportDocumentService.ExportAdhoc(pivot.PivotGrid ,nameFile, format);
                else
                    ExportDocumentService.ExportPrintableControl(activePrintable, nameFile, format);
                
            }
            catch(Exception ex)
            {
                ErrorInfoView.Show(ex);
            }
        }
        #endregion Przycisk Print

        #region Przycisk Properties

        [Command]
        public void Properties()
        {
            // Opens the property dialog for the active analysis; CanProperties guarantees Pivot is
            // non-null here.
            ReportPropertyView view = new ReportPropertyView(Pivot.analysis, DocumentType.Analysis);
            view.ShowDialog();
        }

        [DebuggerStepThrough]
        public bool CanProperties()
        {
            return Pivot != null;
        }


        #endregion Przycisk Properties

        #region Przycisk Refresh

        /// <summary>
        /// Assigning a fresh GetDataSource result to the grid makes it reload; the callback shows
        /// any error.
        /// </summary>
        [Command]
        public void Refresh()
        {
            ShowWaitingRings.Show(() =>
            {
                Pivot.PivotGrid.DataSource = Pivot.GetDataSource();
            },
            (ex) =>
            {
                ErrorInfoView.Show(ex);
            }
            );
        }
        /// <summary>
        /// With no open documents the module closes at once. Otherwise, after confirmation, every
        /// document is removed and the module closes even if removal fails; such failures are only
        /// logged.
        /// </summary>
        [Command]
        public void Close()
        {
            if (documentGroup.Items.Count == 0)
            {
                closeModule?.Invoke();
                return;
            }
            if (ShowQuestion("Czy chcesz zamknąć moduł analiz ad-hoc? Wszystkie nie zapisane zmiany zostaną utracone."))
            {
                try
                {
                    // Items is copied with ToList first, because removing documents while
                    // enumerating the live Items collection would modify it during iteration.
                    var list = documentGroup.Items.ToList();
                    foreach (var item in list)
                    {
                        documentGroup.Remove(item);
                    }
                }
                catch (Exception a)
                {
                    Log.Error(a);
                }
                closeModule?.Invoke();
            }
        }

        public bool CanRefresh()
        {
            return Pivot != null;
        }


        #endregion Przycisk Refresh

        #region Przycisk Clear

        /// <summary>
        /// Errors in Clear, Transposition and ShowDetails are only written to the log, not shown to
        /// the user.
        /// </summary>
        [Command]
        public void Clear()
        {
            try
            {
                Pivot.Clear();
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        [DebuggerStepThrough]
        public bool CanClear()
        {
            return SelectedControlIsPivotOrGrid();
        }
        #endregion Przycisk Clear

        #region Przycisk Transposition

        [Command]
        public void Transposition()
        {
            try
            {
                Pivot.Transposition();
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        [DebuggerStepThrough]
        public bool CanTransposition()
        {
            // Unlike the Clear and field-list commands, transposition needs the selected control
            // to be the pivot grid itself; a plain grid is not enough.
            return Pivot != null && Pivot.SelectedControl is PivotGridControl;
        }
        #endregion Przycisk Transposition

        #region Przycisk ChangeName()

        /// <summary>
        /// Renames a saved analysis in storage, then updates the in-memory name and the caption.
        /// The caption keeps the unsaved marker: for example, renaming to "Sales" while IsChanged
        /// is true gives "Sales*".
        /// </summary>
        [Command]
        public void ChangeName()
        {
            try
            {
                SaveView saveView = new SaveView((name) => Validator(name, Pivot.analysis.Id), Pivot.analysis.Name, "Zmień nazwę");
                saveView.ShowDialog();
                if (saveView.DialogResult == true)
                {
                    string name = saveView.NameToSave;

                    DataService.ChangeNameAnalysis(Pivot.analysis.Id, name);
                    Pivot.analysis.Name = name;
                    Pivot.Caption = name + (Pivot.IsChanged ? "*" : "");
                }
            }
            catch (Exception e)
            {
                ErrorInfoView.Show(e, "Nie udało się zmienić nazwy.");
            }
        }

        [DebuggerStepThrough]
        public bool CanChangeName()
        {
            // Id must be non-zero because only analyses that already exist in storage can be
            // renamed.
            return Pivot != null && Pivot.analysis.Id != 0 && PermissionService.CanChangeName(Pivot.analysis, DocumentType.Analysis);
        }

        #endregion Przycisk ChangeName()

        #region Przycisk Delete()

        /// <summary>
        /// After confirmation the analysis is deleted by Id and its panel is closed through
        /// CloseCurrentPanel; the method has no exception handling of its own.
        /// </summary>
        [Command]
        public void Delete()
        {
            var question = new QuestionView("Czy na pewno usunąć analizę?");
            question.ShowDialog();
            if (question.DialogResult == true)
            {
                DataService.DeleteAnalysis(Pivot.analysis.Id);
                CloseCurrentPanel?.Invoke();
            }
        }

        [DebuggerStepThrough]
        public bool CanDelete()
        {
            return Pivot != null && Pivot.analysis.Id != 0 && PermissionService.CanDelete(Pivot.analysis, DocumentType.Analysis);
        }
        #endregion Przycisk Delete()

        #region Przycisk "Details()"

        [Command]
        public void Details()
        {
            // Checks PivotGrid as well as Pivot; CanDetails only checks Pivot.
            if (Pivot != null && Pivot.PivotGrid != null)
            {
                ShowWaitingRings.Show(ShowDetails);
            }
        }

        [DebuggerStepThrough]
        public bool CanDetails()
        {
            return Pivot != null;
        }
        #endregion Przycisk Details

        #region Przycisk "CalcMesure()"

        [Command]
        public void CalcMesure()
        {
            try
            {
                var view = new CalculatedMeasureView(Pivot);
                if (view.ShowDialog() == true)
                {
                    // The new field is taken from the dialog's view model. FieldName and
                    // UnboundFieldName are both set to its Name, it is put in the "Miary" display
                    // folder and the data area, and it is added to the grid's Fields before being
                    // made visible.
                    PivotGridField field = ((CalculatedMeasureViewModel)view.DataContext).MeasureField;
                    field.FieldName = field.UnboundFieldName = field.Name;
                    field.DisplayFolder = "Miary";
                    field.Area = FieldArea.DataArea;
                    Pivot.PivotGrid.Fields.Add(field);
                    field.Visible = true;
                    Pivot.IsChanged = true;
                }
            }
            catch (Exception exp)
            {
                ErrorInfoView.Show(exp);
            }
        }
        [DebuggerStepThrough]
        public bool CanCalcMesure()
        {
            return Pivot != null;
        }

        #endregion Przycisk CalcMesure

        #region Przycisk Measure()

        [Command]
        public void Measure()
        {
            try
            {
                // Passes the grid and the current FormatFields to the dialog, and applies the
                // edited formats only when the dialog returns true.
                MeasureFormatView measure = new MeasureFormatView(Pivot.PivotGrid, Pivot.FormatFields);

                if (measure.ShowDialog() == true)
                    Pivot.SetFormatFields(measure.MeasuresFormat);
            }
            catch (Exception exp)
            {
                ErrorInfoView.Show(exp);
            }
        }

        public bool CanMeasure()
        {
            return Pivot != null;
        }
        #endregion Przycisk Measure

        #region Przycisk EditChartStyle()

        [Command]
        public void ChartFormat()
        { 
            Pivot?.ChartFormat(); 
        }
        /// <summary>
        /// False when there is no Pivot; otherwise the decision is left to the control's own
        /// CanChartFormat.
        /// </summary>
        public bool CanChartFormat()
        {
            if (Pivot != null)
                return Pivot.CanChartFormat();
            return false;
        }
        #endregion Przycisk EditChartStyle()

        #region Przycisk "Format()"

        public bool ShowEmptyCells { get { return GetProperty(() => ShowEmptyCells); } set { SetProperty(() => ShowEmptyCells, value); } }
        public string CurrentStyle { get { return GetProperty(() => CurrentStyle); } set { SetProperty(() => CurrentStyle, value); } }

        /// <summary>
        /// Shares the dialog and behaviour of the Measure command.
        /// </summary>
        [Command]
        public void Format()
        {
            Measure();
        }
        [DebuggerStepThrough]
        public bool CanFormat()
        {
            return Pivot != null;
        }

        #endregion Przycisk "Format()"

        #endregion Commands

        #region Methods

        private void ShowDetails()
        {
            try
            {
                Pivot.ShowElement(GridsFromPivotUC.Detalis);
                Pivot.FocusDetailsGrid();
            }
            catch (Exception exp)
            {
                Log.Error(exp);
            }
        }

        /// <summary>
        /// For each field, appends the focused cell's value as a string to the list stored under
        /// that field's FieldName, creating the list the first time a name appears. For example,
        /// fields A and B with values 1 and x, on an empty dictionary, give A → ["1"] and B →
        /// ["x"].
        /// </summary>
        private void AddConditions(PivotCellBaseEventArgs focusedCellInfo, PivotGridField[] fields, Dictionary<string, List<string>> conditions)
        {
            foreach (var field in fields)
            {
                string value = focusedCellInfo.GetFieldValue(field).ToString();
                if (conditions.ContainsKey(field.FieldName))
                {
                    conditions[field.FieldName].Add(value);
                }
                else
                {
                    conditions.Add(field.FieldName, new List<string>() { value });
                }

            }
        }

        /// <summary>
        /// Gathers every field whose group caption equals the filter key's group caption, in the
        /// grid's field order. The recursive walk starts at the first of them with parent id 0, so
        /// the key field must belong to a group.
        /// </summary>
        private void SetGroupFilter(PivotGridControl pivot, KeyValuePair<PivotGridField, List<FilterValue>> filterItem, Dictionary<string, List<string>> conditions)
        {
            var fields = new List<PivotGridField>();
            foreach (var field in pivot.Fields)
            {
                if (field.Group != null && field.Group.Caption == filterItem.Key.Group.Caption)
                {
                    fields.Add(field);
                }
            }

            GroupFilterValuesCollection(fields, fields.First(), filterItem.Value, conditions, 0);
        }

        /// <summary>
        /// Derives the condition name from the first dot-separated part of FieldName with brackets
        /// removed: "[Customer].[Name]" becomes "Customer". Only values whose IsChecked is exactly
        /// true are added, appended to any list already stored under that name.
        /// </summary>
        private void SetFilter(KeyValuePair<PivotGridField, List<FilterValue>> filterItem, Dictionary<string, List<string>> conditions)
        {
            var names = filterItem.Key.FieldName.Split('.');
            string name = names[0].Replace("[", "").Replace("]", "");
            var values = new List<string>();
            foreach (var filter in filterItem.Value.Where(x => x.IsChecked == true).ToList())
            {
                values.Add(filter.DisplayValue);
            }

            if (!conditions.ContainsKey(name))
                conditions.Add(name, values);
            else
            {
                conditions[name].AddRange(values);
            }
        }

        /// <summary>
        /// Walks a field group level by level. At each level it records the checked values whose
        /// Parent equals parentId under this field's name, then recurses into the next field of
        /// groupList once for each such value, passing that value's Id as the new parent. For a
        /// Country then City group, parent 0 selects countries, and each country's Id selects its
        /// cities.
        /// </summary>
        private XtraPivotGrid.PivotGroupFilterValuesCollection GroupFilterValuesCollection(List<PivotGridField> groupList, PivotGridField field, List<FilterValue> values, Dictionary<string, List<string>> conditions, long parentId)
        {
            var names = field.FieldName.Split('.');
            string name = names[0].Replace("[", "").Replace("]", "");
            var coll = new List<string>();

            var filterValues = new XtraPivotGrid.PivotGroupFilterValuesCollection(field.Group.FilterValues);

            // The test IsChecked != false also accepts values whose check state is null (partly
            // checked), whereas SetFilter takes only values that are exactly true.
            foreach (var filter in values.Where(x => x.Parent == parentId && x.IsChecked != false))
            {
                coll.Add(filter.DisplayValue);
            }
            if (!conditions.ContainsKey(name))
            {
                conditions.Add(name, coll);
            }
            else
            {
                conditions[name].AddRange(coll);
            }

            // The last field in groupList has no child, which ends the recursion.
            PivotGridField child = null;
            if (groupList.Contains(field))
            {
                int indexOf = groupList.IndexOf(field) + 1;
                if (groupList.Count > indexOf)
                    child = groupList[indexOf];
            }

            if (child != null)
            {
                foreach (var filter in values.Where(x => x.Parent == parentId && x.IsChecked != false))
                {
                    GroupFilterValuesCollection(groupList, child, values, conditions, filter.Id);
                }
            }

            // The returned collection is constructed from field.Group.FilterValues; the collected
            // conditions come back only through the dictionary passed in.
            return filterValues;
        }

        /// <summary>
        /// Returns true only when the dialog result is true; a false or null result, such as
        /// closing the window, counts as no.
        /// </summary>
        public bool ShowQuestion(string question)
        {
            QuestionView view = new QuestionView(question);
            view.ShowDialog();
            if (view.DialogResult == true)
                return true;

            return false;
        }
        #endregion Methods
    }
}
