/*
 * Exposes the autocomplete list control and the expression text editor to the view model through
 * IAutoCompleteNavigationService, so it can read selection, visible items, text and caret and
 * drive paging without holding the controls. Both controls arrive through the ItemsHost and
 * IntelliSenseRichEdit dependency properties, which default to null and must be set in the view
 * before any interface member is used.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Data.Controls.ExpressionEditor;
using DevExpress.DataAccess.Native.ExpressionEditor;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Internal;
using DevExpress.Xpf.Utils;
using Point = System.Windows.Point;

namespace DevExpress.Xpf.ExpressionEditor.Native
{
	public class AutoCompleteNavigationService : DevExpress.Mvvm.UI.ServiceBase, IAutoCompleteNavigationService
	{
		static AutoCompleteNavigationService()
		{
			DependencyPropertyRegistrator<AutoCompleteNavigationService>.New()
				.Register("ItemsHost", out ItemsHostProperty, (ListBoxEdit)null)
				.Register("IntelliSenseRichEdit", out IntelliSenseRichEditProperty, (IntelliSenseRichEdit)null)
				;
		}

		public static readonly DependencyProperty ItemsHostProperty;
		public static readonly DependencyProperty IntelliSenseRichEditProperty;

		public IntelliSenseRichEdit IntelliSenseRichEdit
		{
			get { return (IntelliSenseRichEdit)GetValue(IntelliSenseRichEditProperty); }
			set { SetValue(IntelliSenseRichEditProperty, value); }
		}
		public ListBoxEdit ItemsHost
		{
			get { return (ListBoxEdit)GetValue(ItemsHostProperty); }
			set { SetValue(ItemsHostProperty, value); }
		}

		bool IAutoCompleteNavigationService.IsKeyboardFocusWithin { get { return ((UIElement)ItemsHost).IsKeyboardFocusWithin; } }
		string IAutoCompleteNavigationService.Text { get { return IntelliSenseRichEdit.Text; } }
		int IAutoCompleteNavigationService.CaretPosition { get { return ((IIntelliSenseRichEdit)IntelliSenseRichEdit).CaretPosition; } }

		AutoCompleteItem IAutoCompleteNavigationService.GetSelectedItem()
		{
			return (AutoCompleteItem)ItemsHost.SelectedItem;
		}
		IEnumerable<AutoCompleteItem> IAutoCompleteNavigationService.GetVisibleAutoCompleteItems()
		{
			// Reads the items the list's popup currently shows; the cast to AutoCompleteItem is
			// lazy, so a foreign element fails only when enumeration reaches it.
			var source = ((ISelectorEdit)ItemsHost).GetPopupContentItemsSource();
			return ((IEnumerable<object>)(object)source).Cast<AutoCompleteItem>();
		}
		void IAutoCompleteNavigationService.OnItemsHostItemClicked()
		{
			// Hit-tests at the mouse position relative to the list, walks up to the enclosing
			// ListBoxEditItem and makes its data item the list's value; a click outside any item
			// leaves the value unchanged.
			var itemUnderMouse = ((UIElement)ItemsHost).InputHitTest(Mouse.GetPosition(ItemsHost));
			var listBoxEditItem = LayoutHelper.FindParentObject<ListBoxEditItem>((DependencyObject)itemUnderMouse);
			if(listBoxEditItem != null)
				ItemsHost.EditValue = ((FrameworkElement)listBoxEditItem).DataContext;
		}
		UIElement IAutoCompleteNavigationService.GetAutoCompleteItemsHost()
		{
			return ItemsHost;
		}
		Point IAutoCompleteNavigationService.GetPopupOffsetPoint(Point screenPosition)
		{
			// The point is treated as being in Surface coordinates and translated into the rich
			// edit's own, which the view model uses as popup offsets.
			return IntelliSenseRichEdit.Surface.TranslatePoint(screenPosition, IntelliSenseRichEdit);
		}
		void IAutoCompleteNavigationService.PageDown()
		{
			((UIElement)ItemsHost).RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(ItemsHost), 0, Key.PageDown) { RoutedEvent = Keyboard.KeyDownEvent });
		}
		void IAutoCompleteNavigationService.PageUp()
		{
			((UIElement)ItemsHost).RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(ItemsHost), 0, Key.PageUp) { RoutedEvent = Keyboard.KeyDownEvent });
		}
	}
}
