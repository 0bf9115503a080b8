/*
 * Holds the reports opened in the designer and the one tied to the active document. The designer
 * view fills the list and switches the selection.
 */
using Weldemex.BI.Data;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;
using System.Collections.Generic;
using System.Windows;

namespace Weldemex.BI.Report.View
{
    public class ReportDesignerViewModel
    {
        public List<Weldemex.BI.Data.Model.Report> Reports { get; set; } = new List<Weldemex.BI.Data.Model.Report>();

        public ReportDesignerViewModel()
        {
        }

        public Weldemex.BI.Data.Model.Report SelectedReport { get; set; }
    }
}
