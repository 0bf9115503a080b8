/*
 * A tree view that keeps a bindable CurrentItem in step with its selection in both directions. A
 * selection change copies the new item into CurrentItem. A CurrentItem change searches the
 * generated containers and selects the matching one. Containers exist only once generated, so each
 * one also expands its whole subtree on first load and sets its selection from CurrentItem.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Mvvm.UI.Native;
namespace DevExpress.Xpf.ExpressionEditor.Native {
	public class TreeViewEx : TreeView {
		public static readonly DependencyProperty CurrentItemProperty;
		static TreeViewEx() {
			DependencyPropertyRegistrator<TreeViewEx>.New()
				.Register(d => d.CurrentItem, out CurrentItemProperty, null,
					(d, e) => d.OnCurrentItemChanged());
		}
		void OnCurrentItemChanged() {
			var target = GetContainerRecursive(this, CurrentItem) as TreeViewItem;
			if (target != null)
				target.IsSelected = true;
		}
		/// <summary>
		/// Checks the direct items first, then descends through each item's container. A branch
		/// whose containers are not generated yet yields null, so nothing is selected from it.
		/// </summary>
		ItemsControl GetContainerRecursive(ItemsControl parent, object item) {
			if (parent == null || parent.Items.Count == 0)
				return null;
			if (parent.Items.Contains(item))
				return parent.ItemContainerGenerator.ContainerFromItem(item) as ItemsControl;
			foreach (var i in parent.Items) {
				var childParent = parent.ItemContainerGenerator.ContainerFromItem(i) as ItemsControl;
				var result = GetContainerRecursive(childParent, item);
				if (result != null)
					return result;
			}
			return null;
		}
		protected override void PrepareContainerForItemOverride(DependencyObject element, object item) {
			base.PrepareContainerForItemOverride(element, item);
			if (element is TreeViewItem) {
				var node = element as TreeViewItem;
				node.Loaded += OnItemLoaded;
				// Expanded and Collapsed are marked handled so they do not bubble further to
				// ancestor elements.
				node.Collapsed += StopBubbling;
				node.Expanded += StopBubbling;
			}
		}
		protected override void ClearContainerForItemOverride(DependencyObject element, object item) {
			base.ClearContainerForItemOverride(element, item);
			if (element is TreeViewItem) {
				var node = element as TreeViewItem;
				node.Collapsed -= StopBubbling;
				node.Expanded -= StopBubbling;
			}
		}
		void StopBubbling(object sender, RoutedEventArgs e) {
			e.Handled = true;
		}
		/// <summary>
		/// Runs once per container because the handler removes itself. Expanding the subtree
		/// generates the child containers that GetContainerRecursive depends on.
		/// </summary>
		void OnItemLoaded(object sender, RoutedEventArgs e) {
			var node = sender as TreeViewItem;
			node.Loaded -= OnItemLoaded;
			node.ExpandSubtree();
			node.IsSelected = ItemContainerGenerator.ItemFromContainer(node) == CurrentItem;
		}
		public TreeViewEx() {
			SelectedItemChanged += OnSelectedItemChanged;
		}
		void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
			CurrentItem = e.NewValue;
		}
		public object CurrentItem {
			get { return GetValue(CurrentItemProperty); }
			set { SetValue(CurrentItemProperty, value); }
		}
	}
}
