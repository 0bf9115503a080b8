/*
 * Shows expression documentation as a category tree beside a list of the operators in the selected
 * category. Initialize builds the item lookup and the two-level tree, then selects the first root.
 * Each SelectedItem change rebuilds OperatorsInfo from the lookup and selects its first entry. The
 * host editor can select a specific item through the interface. A double-click raises
 * ElementSelected with that item's display name. The control registers itself with the expression
 * editor when its template is applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Data.Controls.ExpressionEditor;
using DevExpress.Data.Filtering;
using DevExpress.DataAccess.Native.ExpressionEditor;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.Core;
namespace DevExpress.Xpf.ExpressionEditor.Native {
	public class DocumentationControl : Control, IExpressionDocumentationControl {
		public static readonly DependencyProperty ItemsProperty;
		public static readonly DependencyProperty DescriptionBlockTemplateProperty;
		public static readonly DependencyProperty SelectedItemProperty;
		public static readonly DependencyProperty OperatorsInfoProperty;
		static readonly DependencyPropertyKey OperatorsInfoPropertyKey;
		public static readonly DependencyProperty SelectedOperatorInfoProperty;
		public static readonly DependencyProperty EditorProperty;
		static readonly DependencyPropertyKey EditorPropertyKey;
		/// <summary>
		/// SelectedItem and SelectedOperatorInfo bind two-way by default. Only a change of
		/// SelectedItem has a callback, and that callback rebuilds OperatorsInfo.
		/// </summary>
		static DocumentationControl() {
			DependencyPropertyRegistrator<DocumentationControl>.New()
				.Register(d => d.Items, out ItemsProperty, null)
					.Register(d => d.DescriptionBlockTemplate, out DescriptionBlockTemplateProperty, null)
				.Register(d => d.SelectedItem, out SelectedItemProperty, null, d => d.OnSelectedItemChanged(), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
				.RegisterReadOnly(d => d.OperatorsInfo, out OperatorsInfoPropertyKey, out OperatorsInfoProperty, null)
				.Register(d => d.SelectedOperatorInfo, out SelectedOperatorInfoProperty, null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
			.RegisterAttachedReadOnly<DependencyObject, DocumentationControl>("GetEditor", out EditorPropertyKey, out EditorProperty, null, FrameworkPropertyMetadataOptions.Inherits)
			.OverrideDefaultStyleKey();
		}
		readonly ICommand itemMouseDoubleClickCommand;
		public ICommand ItemMouseDoubleClickCommand {
			get { return itemMouseDoubleClickCommand; }
		}
		/// <summary>
		/// This is a deferred Select, so every enumeration creates fresh CategoryNodeEx copies.
		/// Those copies match the tree nodes only through the ID-based Equals.
		/// </summary>
		IEnumerable<CategoryNodeEx> categoryNodes;
		ILookup<string, ItemInfoBase> items;
		public DocumentationControl() {
			// Setting the inherited attached Editor property on itself lets any element inside the
			// template reach this control through GetEditor.
			SetEditor(this, this);
			itemMouseDoubleClickCommand = DelegateCommandFactory.Create(ItemsMouseDoubleClickCommand);
		}
		public static DocumentationControl GetEditor(DependencyObject d) {
			return (DocumentationControl)d.GetValue(EditorProperty);
		}
		static void SetEditor(DependencyObject d, DocumentationControl value) {
			d.SetValue(EditorPropertyKey, value);
		}

		public IEnumerable<CategoryNodeEx> Items {
			get { return (IEnumerable<CategoryNodeEx>)GetValue(ItemsProperty); }
			set { SetValue(ItemsProperty, value); }
		}
		public CategoryNode SelectedItem {
			get { return (CategoryNode)GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}
		public IEnumerable<ItemInfoBase> OperatorsInfo {
			get { return (IEnumerable<ItemInfoBase>)GetValue(OperatorsInfoProperty); }
			private set { SetValue(OperatorsInfoPropertyKey, value); }
		}
		public ItemInfoBase SelectedOperatorInfo {
			get { return (ItemInfoBase)GetValue(SelectedOperatorInfoProperty); }
			set { SetValue(SelectedOperatorInfoProperty, value); }
		}
		public DataTemplate DescriptionBlockTemplate {
			get { return (DataTemplate)GetValue(DescriptionBlockTemplateProperty); }
			set { SetValue(DescriptionBlockTemplateProperty, value); }
		}
		event EventHandler<IntelliElementSelectedEventArgs> ElementSelectedInner;
		protected virtual void RaiseElementSelected(IntelliElementSelectedEventArgs e) {
			if (ElementSelectedInner != null)
				ElementSelectedInner(this, e);
		}
		event EventHandler<IntelliElementSelectedEventArgs> IExpressionDocumentationControl.ElementSelected {
			add { ElementSelectedInner += value; }
			remove { ElementSelectedInner -= value; }
		}
		public virtual void Initialize(IEnumerable<FunctionInfo> functions, ILookup<string, ItemInfoBase> items) {
			this.items = DocumentationControlHelper.BuildItems(functions, items);
			categoryNodes = DocumentationControlHelper.BuildRootNodes(functions, items).Select(p => new CategoryNodeEx(p));
			// Sorting by Category before splitting keeps both the roots and each root's children
			// in category order.
			var sortedCategories = categoryNodes.OrderBy(node => node.Category).ToList();
			var rootNodes = new List<CategoryNodeEx>();
			// Nodes with a negative ParentID are roots. Every other node is attached to the root
			// whose ID equals its ParentID, so the hierarchy is two levels deep. A node whose
			// parent is not a root makes First throw.
			foreach(var x in sortedCategories.Where(x => x.ParentID < 0))
				rootNodes.Add(x);
			foreach(var node in sortedCategories.Where(x => x.ParentID >= 0))
				rootNodes.Where(x => x.ID == node.ParentID).First().Children.Add(node);
			// SetCurrentValue changes these values without replacing any binding set on them.
			// Selecting the first root fires OnSelectedItemChanged when the value actually
			// changes, which fills the operator list.
			this.SetCurrentValue(ItemsProperty, rootNodes);
			this.SetCurrentValue(SelectedItemProperty, rootNodes.FirstOrDefault());
		}
		void IExpressionDocumentationControl.SetSelectedItem(ItemInfoBase item) {
			FunctionInfo function = item as FunctionInfo;
			// Functions are matched by FunctionCategory and other items by Category. First throws
			// when no node has that category.
			SelectedItem = categoryNodes.Where(x => x.Category == (function != null ? function.FunctionCategory : item.Category)).First();
			UpdateLayout();
			// Setting SelectedItem above has already selected the first operator of the category.
			// The requested item is therefore assigned afterwards so that it replaces that choice.
			SetSelectedOperator(item);
		}
		protected virtual void SetSelectedOperator(ItemInfoBase item) {
			SelectedOperatorInfo = item;
		}
		/// <summary>
		/// Handles a double-click on an operator. It raises ElementSelected with the operator's
		/// display name and does nothing when no operator is selected.
		/// </summary>
		void ItemsMouseDoubleClickCommand() {
			if (SelectedOperatorInfo == null)
				return;
			IntelliElementSelectedEventArgs e = new IntelliElementSelectedEventArgs(GetDisplayName(SelectedOperatorInfo));
			RaiseElementSelected(e);
		}
		void PopulateItemsList() {
			if (SelectedItem == null)
				return;
			// A root category lists every item under its own key. A subcategory lists the items
			// under its parent's key whose FunctionCategory equals its Category, so those items
			// must be FunctionInfo. Both lists are ordered by name, and a missing key yields an
			// empty list.
			OperatorsInfo = SelectedItem.ParentCategory == null ? items[SelectedItem.Category].OrderBy(i => i.Name) : items[SelectedItem.ParentCategory].Where(i => ((FunctionInfo)i).FunctionCategory == SelectedItem.Category).OrderBy(i => i.Name);
		}
		void OnSelectedItemChanged() {
			PopulateItemsList();
			SetSelectedOperator(OperatorsInfo.FirstOrDefault());
		}
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();
			// Hands this control to the expression editor found through
			// ExpressionEditorControl.GetEditor, if there is one.
			ExpressionEditorControl editor = ExpressionEditorControl.GetEditor(this);
			if(editor != null) {
				editor.AttachDocumentationControl(this);
			};
		}
		/// <summary>
		/// Functions use DisplayName, columns use their full name, and anything else uses its Name.
		/// </summary>
		static string GetDisplayName(ItemInfoBase currentIntelliElement){
			FunctionInfo function = currentIntelliElement as FunctionInfo;
			if (function != null)
				return function.DisplayName;			
			ColumnInfo column = currentIntelliElement as ColumnInfo;
			if (column != null)
				return column.GetFullName();
			return currentIntelliElement.Name;
		}
	}
}
