/*
 * Specializes the rich text control for expression entry and adapts it to IIntelliSenseRichEdit,
 * the interface the autocomplete logic uses for caret, text, document, DPI and coordinate
 * conversions. The PopupIsOpen dependency property couples it to the autocomplete popup: while it
 * is true the base popup-closing logic is skipped. Its inner control is an
 * ExpressionInnerRichEditControl built with the control's DPI.
 */
using System;
using System.Windows;
using System.Windows.Input;
using DevExpress.DataAccess.Native.ExpressionEditor;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.RichEdit;
using DevExpress.XtraRichEdit;
using DrawingPoint = System.Drawing.Point;
using DrawingRectangle = System.Drawing.Rectangle;
using Document = DevExpress.XtraRichEdit.API.Native.Document;
using DocumentPosition = DevExpress.XtraRichEdit.API.Native.DocumentPosition;
using DocumentModelAccessor = DevExpress.XtraRichEdit.Model.DocumentModelAccessor;
using RichEditBrush = DevExpress.Xpf.RichEdit.RichEditBrush;

namespace DevExpress.Xpf.ExpressionEditor.Native
{
	public class IntelliSenseRichEdit : RichEditControl, IIntelliSenseRichEdit
	{
		static IntelliSenseRichEdit()
		{
			DependencyPropertyRegistrator<IntelliSenseRichEdit>.New()
				.Register("PopupIsOpen", out PopupIsOpenProperty, false)
				;
		}

		public static readonly DependencyProperty PopupIsOpenProperty;
		public bool PopupIsOpen
		{
			get { return (bool)GetValue(PopupIsOpenProperty); }
			set { SetValue(PopupIsOpenProperty, value); }
		}
		protected override void OnActiveViewChanged(object sender, EventArgs e)
		{
			base.OnActiveViewChanged(sender, e);
			// Applied after the base handling on every view change, so each new active view
			// adjusts its colors to the skin.
			ActiveView.AdjustColorsToSkins = true;
		}
		protected override XtraRichEdit.Internal.InnerRichEditControl CreateInnerControl()
		{
			return new ExpressionInnerRichEditControl(this, ((IIntelliSenseRichEdit)this).DpiX, ((IIntelliSenseRichEdit)this).DpiY);
		}
		protected override void ClosePopups()
		{
			if(PopupIsOpen)
				return;
			base.ClosePopups();
		}

		#region IIntellisenseRichEdit
		int IIntelliSenseRichEdit.CaretPosition
		{
			get { return Document.CaretPosition.ToInt(); }
			set
			{
				// Moves the caret only to a new, non-negative position; setting -1, or the current
				// position, leaves the document untouched.
				if(((IIntelliSenseRichEdit)this).CaretPosition != value && value >= 0)
					Document.CaretPosition = Document.CreatePosition(value);
			}
		}
		Document IIntelliSenseRichEdit.Document { get { return Document; } }
		float IIntelliSenseRichEdit.DpiX { get { return DpiX; } }
		float IIntelliSenseRichEdit.DpiY { get { return DpiY; } }
		bool IIntelliSenseRichEdit.Focused { get { return IsFocused; } }
		DocumentModelAccessor IIntelliSenseRichEdit.Model { get { return Model; } }
		string IIntelliSenseRichEdit.Text { get { return Text; } set { Text = value; } }

		void IIntelliSenseRichEdit.BeginUpdate() { }
		void IIntelliSenseRichEdit.EndUpdate() { }

		RichEditBrushBase IIntelliSenseRichEdit.CreateBrush(System.Drawing.Color color)
		{
			// Maps a System.Drawing color to a WPF color channel by channel, keeping alpha.
			return new RichEditBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B));
		}
		bool IIntelliSenseRichEdit.Focus()
		{
			// Keyboard focus is set explicitly before the base Focus call, whose result is
			// returned.
			Keyboard.Focus(this);
			return base.Focus();
		}
		/// <summary>
		/// These members pass straight through to the RichEditControl methods of the same name.
		/// </summary>
		DrawingRectangle IIntelliSenseRichEdit.GetBoundsFromPosition(DocumentPosition caretPosition)
		{
			return GetBoundsFromPosition(caretPosition);
		}
		DrawingRectangle IIntelliSenseRichEdit.GetLayoutLogicalBoundsFromPosition(DocumentPosition position)
		{
			return GetLayoutLogicalBoundsFromPosition(position);
		}
		DocumentPosition IIntelliSenseRichEdit.GetPositionFromPoint(System.Drawing.PointF clientPoint)
		{
			return GetPositionFromPoint(clientPoint);
		}
		DrawingPoint IIntelliSenseRichEdit.PointToScreen(DrawingPoint clientPoint)
		{
			return PointToScreen(clientPoint);
		}
		void IIntelliSenseRichEdit.Invalidate()
		{
		}
		#endregion
	}
}
