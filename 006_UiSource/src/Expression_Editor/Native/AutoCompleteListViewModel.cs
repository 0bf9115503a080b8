/*
 * Drives the expression editor's autocomplete popup as a POCO view model implementing
 * IAutoCompleteWindow, while all queries about the real list control and text editor go through an
 * IAutoCompleteNavigationService taken lazily from the view. The full item set lives in
 * RealItemsSource, ItemsSource is a filtered and sorted projection of it, and EditValue marks the
 * current item. SetItems and ApplySearchString rebuild ItemsSource and select its first item, Show
 * positions and opens the popup, and MoveUp/MoveDown step EditValue through the items the list
 * displays. Commands bound in the view raise the GotFocus and IntelliSenseListClick events seen
 * through the interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DevExpress.Data.Controls.ExpressionEditor;
using DevExpress.DataAccess.Native.ExpressionEditor;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.POCO;
using Point = System.Windows.Point;
using DrawingPoint = System.Drawing.Point;

namespace DevExpress.Xpf.ExpressionEditor.Native
{
	[POCOViewModel]
	public class AutoCompleteListViewModel : ViewModelBase, IAutoCompleteWindow
	{
		/// <summary>
		/// ViewModelSource builds the generated POCO subclass, which makes the virtual properties
		/// raise change notification and exposes the [Command] methods as bindable commands.
		/// </summary>
		public static AutoCompleteListViewModel Create()
		{
			return ViewModelSource.Create(() => new AutoCompleteListViewModel());
		}

		/// <summary>
		/// One tooltip is reused for every selected item, placed to the right of the list and left
		/// open until code closes it.
		/// </summary>
		readonly ToolTip toolTip;
		public AutoCompleteListViewModel()
		{
			toolTip = new ToolTip() { Placement = PlacementMode.Right, StaysOpen = true };
		}

		IAutoCompleteNavigationService autoCompleteNavigationService;
		IAutoCompleteNavigationService AutoCompleteNavigationService
		{
			get
			{
				// Resolved on first use and then cached, so the service must be attached to the
				// view before any member relying on it is called.
				return autoCompleteNavigationService ?? (autoCompleteNavigationService = this.GetService<IAutoCompleteNavigationService>());
			}
		}
		public bool IsKeyboardFocusWithin { get { return AutoCompleteNavigationService.IsKeyboardFocusWithin; } }

		IEnumerable<AutoCompleteItem> RealItemsSource { get; set; }

		public virtual IEnumerable<AutoCompleteItem> ItemsSource { get; set; }
		public virtual object EditValue { get; set; }
		public virtual int SelectedIndex { get; set; }
		public virtual bool PopupIsOpen { get; set; }

		public AutoCompleteItem GetSelectedItem()
		{
			return AutoCompleteNavigationService.GetSelectedItem();
		}
		public string GetText() { return AutoCompleteNavigationService.With(x => x.Text); }
		public int GetCaretPosition()
		{
			return AutoCompleteNavigationService.CaretPosition;
		}
		public void OnItemsHostItemClicked()
		{
			AutoCompleteNavigationService.OnItemsHostItemClicked();
		}
		public IEnumerable<AutoCompleteItem> GetVisibleListBoxItems()
		{
			return AutoCompleteNavigationService.GetVisibleAutoCompleteItems();
		}

		[Command]
		public void ItemsHostMouseUp()
		{
			RaiseMouseClickInner();
		}
		[Command]
		public void ItemsHostGotFocus()
		{
			RaiseGotFocusInner();
		}
		[Command]
		public void SelectedIndexChanged()
		{
			ShowTooltip();
		}
		/// <summary>
		/// With no selection nothing happens, so an already open tooltip keeps its old content;
		/// otherwise the tooltip is retargeted to the list and shows the selected item's
		/// description.
		/// </summary>
		void ShowTooltip()
		{
			var selectedItem = AutoCompleteNavigationService.GetSelectedItem();
			if(selectedItem != null)
			{
				if(toolTip.IsOpen)
					toolTip.IsOpen = false;
				var itemsHost = (FrameworkElement)AutoCompleteNavigationService.GetAutoCompleteItemsHost();
				toolTip.PlacementTarget = itemsHost;
				toolTip.Content = selectedItem.Description;
				toolTip.IsOpen = true;
			}
		}

		event EventHandler GotFocusInner;
		protected virtual void RaiseGotFocusInner()
		{
			if(GotFocusInner != null)
				GotFocusInner(this, EventArgs.Empty);
		}
		event EventHandler IAutoCompleteWindow.GotFocus
		{
			add { GotFocusInner += value; }
			remove { GotFocusInner -= value; }
		}
		event EventHandler MouseClickInner;
		/// <summary>
		/// The list's value is set from the item under the mouse before subscribers run, so
		/// IntelliSenseListClick handlers read the clicked item as the selection.
		/// </summary>
		protected virtual void RaiseMouseClickInner()
		{
			OnItemsHostItemClicked();
			if(MouseClickInner != null)
				MouseClickInner(this, EventArgs.Empty);
		}
		event EventHandler IAutoCompleteWindow.IntelliSenseListClick
		{
			add { MouseClickInner += value; }
			remove { MouseClickInner -= value; }
		}

		bool IAutoCompleteWindow.IsShowing { get { return PopupIsOpen; } }
		bool IAutoCompleteWindow.IsFocused { get { return IsKeyboardFocusWithin; } }

		string IAutoCompleteWindow.SelectedItem { get { var item = GetSelectedItem(); return item == null ? null : Convert.ToString(item.Value); } }
		AutoCompleteItemKind IAutoCompleteWindow.SelectedItemKind { get { var item = GetSelectedItem(); return item == null ? default(AutoCompleteItemKind) : item.ItemKind; } }
		int IAutoCompleteWindow.SelectedIndex { get { return SelectedIndex; } set { SelectedIndex = value; } }

		public virtual double HorizontalOffset { get; set; }
		public virtual double VerticalOffset { get; set; }
		void IAutoCompleteWindow.Show(DrawingPoint screenPosition)
		{
			// Order: clear EditValue, turn the point into popup offsets, open the popup, then
			// select the first visible item (null if none) and show its tooltip.
			EditValue = null;
			var point = AutoCompleteNavigationService.GetPopupOffsetPoint(new Point(screenPosition.X, screenPosition.Y));
			HorizontalOffset = point.X;
			VerticalOffset = point.Y;
			PopupIsOpen = true;
			EditValue = VisibleListBoxItems.FirstOrDefault();
			ShowTooltip();
		}
		void IAutoCompleteWindow.Hide()
		{
			toolTip.IsOpen = false;
			PopupIsOpen = false;
		}

		/// <summary>
		/// Queried from the service on each access, so MoveDown, which reads it up to three times,
		/// always sees the list's current contents.
		/// </summary>
		IEnumerable<AutoCompleteItem> VisibleListBoxItems { get { return GetVisibleListBoxItems(); } }
		int IAutoCompleteWindow.VisibleItemsCount { get { return VisibleListBoxItems.Count(); } }
		/// <summary>
		/// With visible items A, B, C and EditValue B (index 1), A becomes current; on A nothing
		/// changes, and an empty list gives -1 and is left alone.
		/// </summary>
		void IAutoCompleteWindow.MoveUp()
		{
			var currentIndex = GetCurrentEditValueIndex();
			if(currentIndex > 0)
			{
				var value = VisibleListBoxItems.ElementAt(--currentIndex);
				EditValue = value;
			}
		}
		void IAutoCompleteWindow.PageUp()
		{
			AutoCompleteNavigationService.PageUp();
		}
		void IAutoCompleteWindow.MoveDown()
		{
			// With C (index 2) of three items current, 2 < 2 fails and the selection stays; an
			// empty list gives -1 < -1 and also stays.
			var currentIndex = GetCurrentEditValueIndex();
			if(currentIndex < VisibleListBoxItems.Count() - 1)
			{
				var value = VisibleListBoxItems.ElementAt(++currentIndex);
				EditValue = value;
			}
		}
		void IAutoCompleteWindow.PageDown()
		{
			AutoCompleteNavigationService.PageDown();
		}
		/// <summary>
		/// Returns -1 for an empty list, else the position of EditValue by reference; an EditValue
		/// absent from a non-empty list throws InvalidOperationException.
		/// </summary>
		int GetCurrentEditValueIndex()
		{
			var index = 0;
			if(!VisibleListBoxItems.Any())
				return -1;
			foreach(var item in VisibleListBoxItems)
			{
				if(EditValue == item)
					return index;
				index++;
			}
			throw new InvalidOperationException();
		}
		/// <summary>
		/// Last search text, reapplied by SetItems so a new item set keeps the current filter.
		/// </summary>
		string searchString = string.Empty;
		void IAutoCompleteWindow.ApplySearchString(string searchString)
		{
			// Without items the list is emptied and the method returns before the search text is
			// stored.
			if(RealItemsSource == null)
			{
				ItemsSource = Enumerable.Empty<AutoCompleteItem>();
				EditValue = null;
				return;
			}

			if(string.IsNullOrEmpty(this.searchString = searchString))
			{
				ItemsSource = RealItemsSource;
			}
			else
			{
				// Keeps items whose Value contains the text, ignoring case under the current
				// culture, ordered by AutoCompleteComparer; the query is deferred and re-runs on
				// every enumeration of ItemsSource.
				ItemsSource =
					RealItemsSource.Where(x => x.Value.IndexOf(searchString, StringComparison.CurrentCultureIgnoreCase) >= 0)
						.OrderBy(x => x, new AutoCompleteComparer(searchString));
			}
			EditValue = ItemsSource.FirstOrDefault();
			toolTip.IsOpen = EditValue != null;
		}
		void IAutoCompleteWindow.SetItems(IEnumerable<AutoCompleteItem> items)
		{
			RealItemsSource = items;
			// With an empty search every item passes, since IndexOf of an empty string is 0, but
			// the comparer still orders them.
			ItemsSource =
				RealItemsSource.Where(x => x.Value.IndexOf(searchString ?? string.Empty, StringComparison.CurrentCultureIgnoreCase) >= 0)
					.OrderBy(x => x, new AutoCompleteComparer(searchString ?? string.Empty));
			EditValue = ItemsSource.FirstOrDefault();
		}
		void IAutoCompleteWindow.ScrollItemsList(int delta)
		{
		}


		void IAutoCompleteWindow.Dispose()
		{
		}
	}
}
