/*
 * Declares the contract for a pivot-grid user control: the pivot grid, table and chart views,
 * selection totals, parameters, layout save and restore, formatting, and printing. It also defines
 * FormatType, the formatting choices, whose Display attributes supply the label for each value.
 */
using DevExpress.Data;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.PivotGrid;
using DevExpress.Xpf.Printing;
using DevExpress.XtraPrinting;
using Microsoft.Win32;
using Weldemex.BI.Adhoc.UserControls;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace Weldemex.BI.Adhoc {
    public interface IPivotGridUC : IDisposable, INotifyPropertyChanged {
        bool ShowPointsLabels { get; set; }
        Dictionary<string, ChartControl> Charts { get; set; }

        event ItemClickEventHandler ShowDetailsClick;

        Analysis analysis { get; set; }
        string Caption { get; set; }
        ObservableCollection<CustomFieldFormat> FormatFields { get; set; }
        /// <summary>
        /// Settable flag, so both the control and its callers can mark or clear unsaved changes.
        /// </summary>
        bool IsChanged { get; set; }
        Window Owner { get; set; }
        PivotGridControl PivotGrid { get; }
        string SelectedAvg { get; set; }
        string SelectedCount { get; set; }
        string SelectedSum { get; set; }
        /// <summary>
        /// Read-only; the implementation alone decides whether saving is allowed.
        /// </summary>
        bool CanSave { get; }
        List<IParameter> Parameters { get; set; }
        object SelectedControl { get; }
        DataViewBase TableGrid { get; }

        event EventHandler DocumentGroup_DockItemClosedHandler;

        void Clear();
        void ChartFormat();
        /// <summary>
        /// Pairs with ChartFormat, so callers can check first, for example to enable a command.
        /// </summary>
        bool CanChartFormat();
        void InitDetailsAndTableColumns();
        void HideElement(GridsFromPivotUC grid);
        bool IsElementVisible(GridsFromPivotUC grid);
        void LoadTableFromCubeFormat();
        void RestoreDefaultLayout();
        void RestoreLayout();
        void SaveLayout();
        void ShowElement(GridsFromPivotUC grid);
        void Transposition();
        void FocusDetailsGrid();
        void ShowFilter();
        /// <summary>
        /// Produces the control's state as a byte array, the form in which it is handed over for
        /// saving.
        /// </summary>
        byte[] PrepareToSave();
        object GetDataSource();
        void SetFormatFields(List<CustomFieldFormat> measuresFormat);
        IPrintableControl GetActivePrintableControl();
        void ShowFilterEditor();
        void ShowFieldList();
    }

    /// <summary>
    /// Marked Serializable so FormatType values can be serialized along with any object that holds
    /// them.
    /// </summary>
    [Serializable]
    public enum FormatType {
        [System.ComponentModel.DataAnnotations.Display(Name = "Ogólny")]
        Default,
        [System.ComponentModel.DataAnnotations.Display(Name = "Liczbowy")]
        Number,
        [System.ComponentModel.DataAnnotations.Display(Name = "Walutowy")]
        Currency,
        [System.ComponentModel.DataAnnotations.Display(Name = "Procentowy")]
        Percentage,
    }
}
