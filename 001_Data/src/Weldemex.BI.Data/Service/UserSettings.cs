/*
 * A plain property bag of per-user settings, holding a numeric Id, a string UserId and two flags,
 * with no behavior or validation of its own.
 */
using MaterialDesignColors;
using MahApps.Metro.Controls.Dialogs;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Presenters;
using Weldemex.BI.UserControls.Forms;
using Weldemex.BI.UserControls.ViewModel;
using Weldemex.BI.Framework.Model;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using MaterialDesignThemes.Wpf;
using Weldemex.BI.Data.Model.Type;
using Weldemex.BI.UserControls.Layouts;
using static Weldemex.BI.UserControls.Utils.WarehouseHelper;
using DevExpress.XtraReports.UI;
using DevExpress.Xpf.Editors;
using GongSolutions.Wpf.DragDrop;
using DevExpress.Xpf.DataAccess;
using Weldemex.BI.Data.Utils;
using DevExpress.Xpo.DB;
using Newtonsoft.Json;
using DevExpress.XtraPivotGrid;
using System.DirectoryServices.AccountManagement;
using System.Windows.Controls;
using DevExpress.Xpf.Printing;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Spreadsheet;
using DevExpress.Spreadsheet;
using DevExpress.Xpf.Core.ServerMode;
using Weldemex.BI.Data.Layouts;
using Weldemex.BI.UserControls;
using Weldemex.BI.UserControls.Wizards;
using DevExpress.XtraPrinting;
using Weldemex.BI.Framework;
using Weldemex.BI.Framework.View;
using Weldemex.BI.Framework.Service;
using Weldemex.BI.Framework.Utils;

namespace Weldemex.BI.Data.Service
{
    public class UserSettings
    {
        /// <summary>
        /// Nothing here enforces uniqueness or a range on Id or UserId, so any value is accepted,
        /// including a null UserId.
        /// </summary>
        public int Id { get; set; }
        public string UserId { get; set; }
        public bool SortUsers { get; set; }
        /// <summary>
        /// ActiveModel starts true on each new instance unless something assigns it, while
        /// SortUsers starts false, the bool default; UserId starts null and Id starts 0.
        /// </summary>
        public bool ActiveModel { get; set; } = true;
    
    }
}
