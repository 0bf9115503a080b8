/*
 * Window for the main view. The constructor only loads its XAML content, and the public view model
 * field starts as null and is not assigned here.
 */
using DevExpress.Xpf.Core;
using Weldemex.BI.Report.ViewModel;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;

namespace Weldemex.BI.Report.View
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : DXWindow
    {
        public MainWindowViewModel viewModel = null;

        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
