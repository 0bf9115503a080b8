/*
 * Builds DevExpress print previews whose page setup comes from printing settings stored as a
 * binary-serialized blob in the application configuration table. GetPrintableControlLink loads
 * those settings, or defaults if there are none, and converts millimetre margins to the hundredths
 * of an inch that Margins uses. It then deserializes the header/footer layout nested in the
 * settings and turns its six cells into top and bottom grid templates. Placeholders for date,
 * hour, title and user are substituted into the cell text only after the templates are built.
 * SavePrintingSettings and LoadPrintingSettings write and read the same blob.
 */
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Printing;
using DevExpress.Xpf.Spreadsheet;
using DevExpress.XtraPrinting;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.DataServices.Excel;
using Weldemex.BI.Framework;
using Weldemex.BI.Framework.Helpers;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Weldemex.BI.Data.Model
{
	[Table("PrintingConfiguration")]
	public class PrintingConfiguration
	{
		/// <summary>
		/// Logs and rethrows if any step fails; a missing or unreadable settings blob is not a
		/// failure here, since it falls back to a default PrintingSettings.
		/// </summary>
		public static PrintableControlLink GetPrintableControlLink(IPrintableControl control, string title)
		{
			try
			{
				PrintableControlLink link = null;
				link = new PrintableControlLink(control);

				var printingSettings = LoadPrintingSettings();
				if (printingSettings == null)
					printingSettings = new PrintingSettings();

				link.Landscape = printingSettings.IsLandscape;
				link.PaperKind = printingSettings.PaperKind;
				link.Margins = new Margins()
				{
					Top = mm2inch001(printingSettings.TopMargin),
					Bottom = mm2inch001(printingSettings.BottomMargin),
					Left = mm2inch001(printingSettings.LeftMargin),
					Right = mm2inch001(printingSettings.RightMargin)
				};

				// The layout must be deserialized before the settings stream is disposed on the
				// next line.
				var headerfooter = GetHeaderFooter(printingSettings);
				printingSettings.HeaderAndFooter?.Dispose();

				// The top margin shows header cells 0–2 and the bottom margin shows cells 3–5,
				// each set laid out in grid columns 0, 1 and 2.
				var topTemplate = CreateHeaderTemplate(headerfooter, 0, 3, 0);
				var botomTemplate = CreateHeaderTemplate(headerfooter, 3, 6, 0);

				// Runs after the templates exist: the templates choose image, page number or text
				// from the unreplaced cell strings, while text cells only hold a binding to
				// Content[i] and so show the substituted value.
				headerfooter.header = ReplaceContent(headerfooter.header, title);

				// Both margins get the whole six-entry array because bottom text cells bind by
				// absolute index 3–5, not 0–2.
				link.TopMarginData = headerfooter.header;
				link.BottomMarginData = headerfooter.header;

				link.TopMarginTemplate = topTemplate;
				link.BottomMarginTemplate = botomTemplate;

				// Scales the content so it fits one page wide.
				link.PrintingSystem.PrintingDocument.AutoFitToPagesWidth = 1;
				link.CreateDocument(true);

				return link;
			}
			catch(Exception ex)
			{
				Log.Error(ex);
				throw ex;
			}
		}

		/// <summary>
		/// Prints the spreadsheet's document through a legacy component link and applies none of
		/// the stored page size, margins or header/footer.
		/// </summary>
		public static void ShowPrintPreview(Window owner, SpreadsheetControl control, string title)
		{
			LegacyPrintableComponentLink comLink = new LegacyPrintableComponentLink(control.Document);

			var window = comLink.ShowCustomPrintPreview(owner, title);
			window.ShowInTaskbar = true;
		}

		public static void ShowPrintPreview(Window owner, IPrintableControl control, string title)
		{
			try
			{
				var link = GetPrintableControlLink(control, title);

				var window = link.ShowCustomPrintPreview(owner, title);
				window.ShowInTaskbar = true;
			}
			catch(Exception ex)
			{
				Log.Error(ex);
				throw ex;
			}
		}


		/// <summary>
		/// Returns null when there is no configuration row, its data is empty, the blob is not a
		/// PrintingSettings, or reading throws; the exception is logged, not rethrown, so callers
		/// must supply defaults.
		/// </summary>
		public static PrintingSettings LoadPrintingSettings()
		{
			try
			{
				var tmp = DataService.GetPrintingSettings();
				if (tmp != null)
					using (Stream stream = new MemoryStream(tmp.Data))
					{
						if (stream.Length == 0)
							return null;
						BinaryFormatter bformatter = new BinaryFormatter();
						// Deserialization goes through ModelSerializationBinder for resolving
						// serialized types, while SavePrintingSettings writes without a binder.
						bformatter.Binder = new ModelSerializationBinder();
						return bformatter.Deserialize(stream) as PrintingSettings;
					}
			}
			catch(Exception ex)
			{
				Log.Error(ex, "Błąd odczytu ustawień wydruku.");
			}
			return null;
		}

		/// <summary>
		/// Overwrites the Data of the existing ApplicationConfiguration row keyed PrintingSettings;
		/// no row is created, so it must already exist.
		/// </summary>
		public static void SavePrintingSettings(PrintingSettings settings)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				BinaryFormatter bformatter = new BinaryFormatter();
				bformatter.Serialize(stream, settings);

				using (var db = ApplicationDbContext.GetInstance())
				{
					var row = db.ApplicationConfiguration.Where(x => x.Key == ApplicationConfiguration.PrintingSettings).FirstOrDefault();
					row.Data = stream.ToArray();
					db.SaveChanges();
				}
			}
		}

		private static HeaderFooter GetHeaderFooter(PrintingSettings settings)
		{
			if (settings.HeaderAndFooter != null && settings.HeaderAndFooter.Length > 0)
			{
				// Rewinds first because the stream position may be left at the end by an earlier
				// read, and Deserialize reads from the current position.
				settings.HeaderAndFooter.Seek(0, SeekOrigin.Begin);
				BinaryFormatter bformatter = new BinaryFormatter();
				bformatter.Binder = new ModelSerializationBinder();

				return (HeaderFooter)bformatter.Deserialize(settings.HeaderAndFooter);
			}
			else
			{
				// An absent or empty stream yields a default HeaderFooter.
				return new HeaderFooter();
			}
		}

		/// <summary>
		/// Builds a three-column grid whose width is bound to UsablePageWidth, with one element per
		/// cell from startIndex up to but excluding endIndex. Each element's column is
		/// columnStartIndex plus its offset, so arguments (3, 6, 0) place cells 3, 4 and 5 in
		/// columns 0, 1 and 2. Both header and headerFormats need at least endIndex entries.
		/// </summary>
		private static DataTemplate CreateHeaderTemplate(HeaderFooter headerfooter, int startIndex, int endIndex, int columnStartIndex)
		{
			var list = headerfooter.header;
			var pictures = headerfooter.pictures;

			var factory = new FrameworkElementFactory(typeof(Grid));
			var factory2 = new FrameworkElementFactory(typeof(ColumnDefinition));
			var factory3 = new FrameworkElementFactory(typeof(ColumnDefinition));
			var factory4 = new FrameworkElementFactory(typeof(ColumnDefinition));
			var binding = new Binding("UsablePageWidth");
			binding.Mode = BindingMode.OneWay;
			factory.SetBinding(Grid.WidthProperty, binding);
			var factory5 = new FrameworkElementFactory(typeof(RowDefinition));
			var factory6 = new FrameworkElementFactory(typeof(RowDefinition));
			factory5.SetValue(RowDefinition.HeightProperty, new GridLength(50));
			factory6.SetValue(RowDefinition.HeightProperty, new GridLength(25));
			factory.AppendChild(factory2);
			factory.AppendChild(factory3);
			factory.AppendChild(factory4);
			factory.AppendChild(factory5);
			factory.AppendChild(factory6);
			FrameworkElementFactory factory7;
			for (int i = startIndex; i < endIndex; i++)
			{
				// A cell such as "[X]" becomes key "X"; if pictures has that key, the cell renders
				// as an image capped at 40 units high.
				string key = list[i].Replace("[", "").Replace("]", "");
				if (pictures.Keys.Contains(key))
				{
					factory7 = new FrameworkElementFactory(typeof(Image));
					factory7.SetValue(ExportSettings.TargetTypeProperty, DevExpress.Xpf.Printing.TargetType.Image);
					factory7.SetValue(Image.MaxHeightProperty, 40d);
					factory7.SetValue(Image.SourceProperty, HeaderFooter.ImageFromByteArray(pictures[key]));
					factory7.SetValue(Grid.ColumnProperty, columnStartIndex);
					factory7.SetValue(FrameworkElement.HorizontalAlignmentProperty, headerfooter.headerFormats[i].horizontal);
					factory7.SetValue(FrameworkElement.VerticalAlignmentProperty, headerfooter.headerFormats[i].vertical);
					factory7.SetValue(FrameworkElement.MarginProperty, new Thickness(2));
					factory.AppendChild(factory7);
				}
				else if (list[i].Contains(EnumHelper<HFElements>.GetDisplayValue(HFElements.PageNumber)))
				{
					// A cell containing the page-number placeholder becomes a live page-number
					// field shown as number-of-total, its format being the placeholder text
					// without brackets.
					var factory4_ = new FrameworkElementFactory(typeof(TextEdit));

					factory4_.SetValue(ExportSettings.TargetTypeProperty, DevExpress.Xpf.Printing.TargetType.PageNumber);
					factory4_.SetValue(PageNumberExportSettings.KindProperty, PageNumberKind.NumberOfTotal);
					factory4_.SetValue(PageNumberExportSettings.FormatProperty, EnumHelper<HFElements>.GetDisplayValue(HFElements.PageNumber).Replace("[", "").Replace("]", ""));

					factory4_.SetValue(Grid.ColumnProperty, columnStartIndex);
					factory4_.SetValue(Control.HorizontalContentAlignmentProperty, headerfooter.headerFormats[i].horizontal);
					factory4_.SetValue(Control.VerticalContentAlignmentProperty, headerfooter.headerFormats[i].vertical);
					factory4_.SetValue(Control.FontFamilyProperty, new FontFamily("Segoe UI"));
					factory4_.SetValue(Control.FontSizeProperty, 8.0);
					factory4_.SetValue(FrameworkElement.MarginProperty, new Thickness(2));
					factory.AppendChild(factory4_);
				}
				else
				{
					factory7 = new FrameworkElementFactory(typeof(TextEdit));
					factory7.SetValue(ExportSettings.TargetTypeProperty, DevExpress.Xpf.Printing.TargetType.Text);
					factory7.SetValue(TextEdit.IsPrintingModeProperty, true);

					// Binds by absolute index i into the margin data, which is how the text
					// substituted by ReplaceContent reaches this cell.
					var binding2 = new Binding($"Content[{i}]");
					binding2.Mode = BindingMode.OneWay;

					factory7.SetBinding(TextEdit.EditValueProperty, binding2);
					factory7.SetValue(Grid.ColumnProperty, columnStartIndex);
					factory7.SetValue(Control.HorizontalContentAlignmentProperty, headerfooter.headerFormats[i].horizontal);
					factory7.SetValue(Control.VerticalContentAlignmentProperty, headerfooter.headerFormats[i].vertical);
					factory7.SetValue(FrameworkElement.MarginProperty, new Thickness(2));

					factory7.SetValue(TextEdit.TextWrappingProperty, TextWrapping.Wrap);

					factory7.SetValue(Control.FontFamilyProperty, new FontFamily("Segoe UI"));
					factory7.SetValue(Control.FontSizeProperty, 8.0);

					// Cells containing the title placeholder are set in bold.
					if (list[i].Contains(EnumHelper<HFElements>.GetDisplayValue(HFElements.Title)))
					{
						factory7.SetValue(Control.FontWeightProperty, FontWeights.Bold);
					}
					factory.AppendChild(factory7);
				}

				columnStartIndex++;
			}
			DataTemplate dataTemplate = new DataTemplate();
			dataTemplate.VisualTree = factory;
			return dataTemplate;
		}

		private static string[] ReplaceContent(string[] content, string title)
		{
			// Mutates and returns the same array that headerfooter holds, and expects at least six
			// entries. Each placeholder's display text is replaced literally wherever it occurs,
			// so one cell can mix several placeholders with fixed text.
			for (int i = 0; i < 6; i++)
			{
				content[i] = content[i].Replace(EnumHelper<HFElements>.GetDisplayValue(HFElements.Date), DateTime.Now.ToShortDateString())
									   .Replace(EnumHelper<HFElements>.GetDisplayValue(HFElements.Hour), DateTime.Now.ToShortTimeString())
									   .Replace(EnumHelper<HFElements>.GetDisplayValue(HFElements.Title), title)
									   .Replace(EnumHelper<HFElements>.GetDisplayValue(HFElements.User), Service.PermissionService.CurentUserName);
			}

			return content;
		}

		private static int mm2inch001(double pWrt)
		{
			// Converts millimetres to hundredths of an inch, rounding up: 10 mm gives 39.37, so
			// 40.
			return (int)Math.Ceiling(pWrt * 3.937f);
		}
	}
}
