/*
 * Picks syntax highlight colors for the expression editor based on whether its background looks
 * dark. Each call re-reads the attached editor's background brush and derives a lightness value
 * from it. It then maps the element kind to one of two fixed palettes.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using DevExpress.Data.Controls.ExpressionEditor;
using Color = System.Drawing.Color;

namespace DevExpress.Xpf.ExpressionEditor {
	public class ExpressionEditorColorProvider : IExpressionEditorColorProvider {
		/// <summary>
		/// Holds the last dark or light decision. It stays false, meaning the light palette, until
		/// a solid background brush has been seen, and keeps its old value when no such brush is
		/// found.
		/// </summary>
		bool isDark;
		public ExpressionEditorColorProvider() { }
		internal ExpressionEditorControl ActualExpressionEditor { get; set; }
		public virtual Color GetColorForElement(ExpressionElementKind elementKind) {
			if (ActualExpressionEditor != null) {
				Window wnd = Window.GetWindow(ActualExpressionEditor);
				SolidColorBrush brush = ((ActualExpressionEditor.richEdit.AutoBackground ?? ActualExpressionEditor.Background) ?? wnd.Background) as SolidColorBrush;
				if (brush != null) {
					System.Windows.Media.Color color = brush.Color;
					// Lightness is the midpoint of the largest and smallest channel. For (30, 40,
					// 50) it is (50 + 30) / 2 = 40, which is below 128, so the dark palette is
					// used.
					int max = Math.Max(Math.Max(color.R, color.G), color.B), min = Math.Min(Math.Min(color.R, color.G), color.B), avg = (max + min) / 2;
					isDark = avg < 128;
				}
			}
			switch (elementKind) {
				case ExpressionElementKind.Function:
					return isDark ? Color.FromArgb(255, 228, 124, 2) : Color.FromArgb(255, 228, 124, 2);
				case ExpressionElementKind.Number:
					return isDark ? Color.FromArgb(255, 234, 25, 25) : Color.FromArgb(255, 214, 5, 5);
				case ExpressionElementKind.QuotationString:
					return isDark ? Color.FromArgb(255, 83, 156, 68) : Color.FromArgb(255, 63, 136, 48);
				case ExpressionElementKind.BooleanLiterals:
					return isDark ? Color.FromArgb(255, 117, 163, 255) : Color.FromArgb(255, 27, 73, 165);
				case ExpressionElementKind.Parenthesis:
					return isDark ? Color.FromArgb(255, 164, 164, 164) : Color.FromArgb(255, 64, 64, 64);
				case ExpressionElementKind.Colon:
					return isDark ? Color.FromArgb(255, 164, 164, 164) : Color.FromArgb(255, 64, 64, 64);
				// Any element kind not listed above throws ArgumentOutOfRangeException.
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
