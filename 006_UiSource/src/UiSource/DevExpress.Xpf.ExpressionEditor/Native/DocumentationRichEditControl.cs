/*
 * A rich edit control configured for documentation text. It uses a simple inner control and turns
 * on skin color adjustment on every active view change. It also pads the simple view by 4 once
 * after loading.
 */
using System.Windows;
using DevExpress.DataAccess.Native.ExpressionEditor;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Internal;
using DevExpress.Data.Platform.Compatibility;
using DevExpress.Xpf.RichEdit;
using DevExpress.Portable;
namespace DevExpress.Xpf.ExpressionEditor.Native {
	public class DocumentationRichEditControl : RichEditControl {
		static DocumentationRichEditControl() {
			DesktopBridge.Install();
		}
		protected override void OnActiveViewChanged(object sender, System.EventArgs e) {
			base.OnActiveViewChanged(sender, e);
			ActiveView.AdjustColorsToSkins = true;
		}
		protected override InnerRichEditControl CreateInnerControl() {
			return new SimpleInnerRichEditControl(this, DpiX, DpiY);
		}
		public DocumentationRichEditControl() {
			Loaded += OnLoaded;
		}
		void OnLoaded(object sender, RoutedEventArgs e) {
			// Unsubscribing first makes the padding apply only on the first Loaded event.
			Loaded -= OnLoaded;
			Views.SimpleView.Padding = new PortablePadding(4);
		}
	}
}
