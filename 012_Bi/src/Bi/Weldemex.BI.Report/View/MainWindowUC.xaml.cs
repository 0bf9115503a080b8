/*
 * Hosts the main report window and creates its view model from the supplied close callback,
 * keeping it both in the public viewModel field and as the DataContext.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Ribbon;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Printing;
using DevExpress.Xpf.Printing.PreviewControl.Bars;
using DevExpress.Xpf.Reports.UserDesigner;
using DevExpress.XtraReports.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Report.Model;
using Weldemex.BI.Report.ViewModel;
using Weldemex.BI.UserControls;
using Weldemex.BI.Framework.Extensions;

namespace Weldemex.BI.Report.View
{
	/// <summary>
	/// Interaction logic for MainWindowUC.xaml
	/// </summary>
	public partial class MainWindowUC : UserControl
	{
		public MainWindowViewModel viewModel = null;
		public MainWindowUC(Action closeRaporty)
		{
			InitializeComponent();
			// The chained assignment makes the field and the DataContext the same instance; the
			// second constructor argument is passed as null.
			this.DataContext = viewModel = new MainWindowViewModel(closeRaporty, null);
		}
	}





}
