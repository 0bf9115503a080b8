/*
 * Extends ReportDesigner so that, while the DataContext's MainWindowViewModel has no selected
 * report, dock items cannot be activated. On a Loaded event that finds a DockLayoutManager among
 * its visual children, it stores the manager and cancels its layout-item and dock-item activation
 * in that state. Until a manager is found, the Loaded handler stays attached.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.Reports.UserDesigner;
using Weldemex.BI.Report.ViewModel;

namespace Weldemex.BI.Report.View
{
	public class SmReportDesigner : ReportDesigner
	{
		/// <summary>
		/// Null until Loaded finds a manager, which is why the mouse handler compares it with a
		/// null-conditional call.
		/// </summary>
		DockLayoutManager dock;
		public SmReportDesigner()
		{
			this.PreviewMouseDown += SmReportDesigner_PreviewMouseDown;

			this.Loaded += SmReportDesigner_Loaded;
		}

		private void SmReportDesigner_Loaded(object sender, RoutedEventArgs e)
		{
			var dock = ReportPreviewUC.GetChildOfType<DockLayoutManager>(this);
			if (dock != null)
			{
				this.Loaded -= SmReportDesigner_Loaded;
				this.dock = dock;
				dock.LayoutItemActivating += Dock_LayoutItemActivating;
				dock.DockItemActivating += Dock_DockItemActivating;
			}
		}

		private void Dock_DockItemActivating(object sender, ItemCancelEventArgs e)
		{
			if (this.DataContext is MainWindowViewModel && (this.DataContext as MainWindowViewModel).SelectedReport == null && e.OriginalSource != null)
			{
				e.Cancel = true;
			}
		}

		private void Dock_LayoutItemActivating(object sender, ItemCancelEventArgs e)
		{
			if (this.DataContext is MainWindowViewModel && (this.DataContext as MainWindowViewModel).SelectedReport == null && e.OriginalSource != null)
			{
				e.Cancel = true;
			}
		}

		private void SmReportDesigner_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (this.DataContext is MainWindowViewModel && (this.DataContext as MainWindowViewModel).SelectedReport == null && e.OriginalSource != null)
			{
				// The handler only ever sets Handled to false, and only when the clicked element's
				// nearest DockLayoutManager ancestor is the stored manager.
				if (dock?.Equals(this.FindParent<DockLayoutManager>(e.OriginalSource as FrameworkElement)) ?? false)
					e.Handled = false;
			}
		}

		/// <summary>
		/// Walks up the visual parents and returns the nearest ancestor of type T, or null at the
		/// root; the starting element itself is not tested.
		/// </summary>
		public T FindParent<T>(DependencyObject child) where T : DependencyObject
		{
			//get parent item

			DependencyObject parentObject = System.Windows.Media.VisualTreeHelper.GetParent(child);

			//we've reached the end of the tree
			if (parentObject == null) return null;

			//check if the parent matches the type we're looking for
			T parent = parentObject as T;
			if (parent != null)
				return parent;
			else
				return FindParent<T>(parentObject);
		}
	}
}
