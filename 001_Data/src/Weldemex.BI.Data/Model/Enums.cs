/*
 * Enumerations for attachment, document, header/footer element, notification schedule, export
 * format and spreadsheet object kinds. Each alias is set equal to a primary member, so an alias
 * and its primary member have the same value and compare equal. Display and Description attributes
 * hold the Polish labels for each member.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Weldemex.BI.Data.Model {
    public enum AttachmentType {
        Analysis,
        Report,
        Sheet,
        Dashboard,
        // nazwy używane w modułach
        ADHOC = Analysis,
        RAPORT = Report,
        ARKUSZ = Sheet,
        Spreadsheet = Sheet
    }

    public enum AttachmentTypeAnalysis {
        Pivot,
        Table,
        Plain = Table
    }

    /// <summary>
    /// Table Document.TypeDocument !!! Can be updated !!!
    /// </summary>
    public enum DocumentType {
        Analysis = 0,
        Report = 1,
        Sheet = 2,
        Notification = 3,
        Dashboard = 4,
        // nazwy używane w modułach
        ADHOC = Analysis,
        REPORT = Report,
        SPREADSHEET = Sheet,
        Spreadsheet = Sheet,
        /// <summary>
        /// Other has Sheet's value 2, so once a document type is stored as a number, "Other" cannot
        /// be told apart from a sheet.
        /// </summary>
        Other = Sheet
    }

    /// <summary>
    /// HF - header footer
    /// </summary>
    public enum HFElements {
        [Display(Name = "[Tytuł]")]
        Title = 0,

        [Display(Name = "[Użytkownik]")]
        User = 1,

        [Display(Name = "[Data]")]
        Date = 2,

        [Display(Name = "[Godzina]")]
        Hour = 3,

        /// <summary>
        /// This label holds two placeholders, {0} and {1}, so it must be formatted with two
        /// arguments.
        /// </summary>
        [Display(Name = "[Strona {0} z {1}]")]
        PageNumber = 4,
    }

    [Serializable]
    public enum NotificationType {
        Daily,
        Weekly,
        Monthly,
        Once,
        // nazwy używane w modułach (w bazie zapisywana jest nazwa pierwsza)
        DailyRepeat = Daily,
        WeeklyRepeat = Weekly,
        MonthlyRepeat = Monthly,
        MonthlyRecurrence = Monthly
    }

    [Serializable]
    public enum FormatToSend {
        PDF,
        JPG,
        XLS,
        XLSX,
        HTML,
        CSV
    }
    public enum XLObjectType {

        [Description("Tabela")]
        Table = 0,

        [Description("Tabela przestawna")]
        Pivot = 1,

        [Description("Dane")]
        Data = 2,
        [Description("Wykres")]
        Chart = 3,

        // nazwy używane w module arkuszy
        Normal = Table,
        PivotTable = Pivot,
        /// <summary>
        /// CellsOnly is an alias of Data (2), not Chart.
        /// </summary>
        CellsOnly = Data,
    }
}
