/*
 * User control with no behaviour in its code; the constructor only loads the layout declared in
 * its XAML.
 */
using DevExpress.Spreadsheet;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using Microsoft.Win32;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;
using System.Windows;
using System.Windows.Controls;

namespace Weldemex.BI.Spreadsheet.View
{
    /// <summary>
    /// Interaction logic for NewAnalysis.xaml
    /// </summary>
    public partial class NewAnalysis: UserControl
    {
       
        public NewAnalysis()
        {
            InitializeComponent();
        }
    }
}
