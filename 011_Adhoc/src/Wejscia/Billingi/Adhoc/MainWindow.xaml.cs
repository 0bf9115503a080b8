/*
 * Hosts the main DevExpress window; the constructor only loads the layout defined in XAML.
 */
using DevExpress.Xpf;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using System.Windows;
using Weldemex.BI.Adhoc.ViewModel;

namespace Weldemex.BI.Adhoc
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : DXWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
