/*
 * Contract between the expression editor's autocomplete popup and its host. It covers the text and
 * caret, the selected and visible items, the items host element, the popup offset for a screen
 * point, and paging through the items.
 */
using System.Collections.Generic;
using System.Windows;
using DevExpress.DataAccess.Native.ExpressionEditor;
using Point = System.Windows.Point;

namespace DevExpress.Xpf.ExpressionEditor.Native
{
	public interface IAutoCompleteNavigationService
	{
		bool IsKeyboardFocusWithin { get; }
		string Text { get; }
		int CaretPosition { get; }
		AutoCompleteItem GetSelectedItem();
		IEnumerable<AutoCompleteItem> GetVisibleAutoCompleteItems();
		void OnItemsHostItemClicked();
		UIElement GetAutoCompleteItemsHost();
		Point GetPopupOffsetPoint(Point screenPosition);
		void PageDown();
		void PageUp();
	}
}
