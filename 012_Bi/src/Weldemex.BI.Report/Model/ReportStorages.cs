/*
 * Connects the DevExpress report designer to the application database, with report ids passed
 * around as numeric strings. ReportStorage does the shared work: Load and GetData read a stored
 * report through DataService, SetData writes the serialized layout back, and Open shows a picker
 * for another report. EditReportStorage overrides Save and Open to work on the designer view
 * model's selected report. Save either inserts a new record carrying copies of that report's data
 * source links, or updates the existing row in place. Both paths serialize through GetBuffer, and
 * Save passes the resulting id to the hosting designer window.
 */
using DevExpress.Xpf.Reports.UserDesigner;
using DevExpress.Xpf.Reports.UserDesigner.Native;
using DevExpress.XtraReports.Native;
using DevExpress.XtraReports.UI;
using Microsoft.EntityFrameworkCore;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Service;
using Weldemex.BI.Data.View;
using Weldemex.BI.Framework;
using Weldemex.BI.UserControls;
using Weldemex.BI.UserControls.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Weldemex.BI.Report.Model
{

	/// <summary>
	///  Zapisuje dane raportu W BAZIE DANYCH, lub tworzy nowy
	/// </summary>
	public class EditReportStorage : ReportStorage
	{
		/// <summary>
		/// Supplies the data source list copied into saved records and the id that Open returns.
		/// </summary>
		View.ReportDesignerViewModel reportDesignerViewModel;

		public EditReportStorage(View.ReportDesignerViewModel reportDesignerViewModel)
		{			
			this.reportDesignerViewModel = reportDesignerViewModel;
		}
		public override string Save(string reportID, IReportProvider reportProvider, bool saveAs, string reportTitle, IReportDesignerUI designer)
		{
			// The layout is read once, before branching, so the new-record and update paths
			// serialize the same report.
			XtraReport xtraReport = reportProvider.GetReport();
			// Stays the incoming id unless a record is inserted, so a cancelled dialog returns
			// null for a never-saved report, or the old id for Save As.
			string recordId = reportID;
			// A null id means the report has never been stored, so it goes through the same dialog
			// as Save As.
			if (saveAs || reportID == null)
			{
				if (ShowSaveAsDialog(ref reportTitle, designer, saveAs))
				{
					var newReport = new Data.Model.Report { Name = reportTitle};
					newReport.ReportDataSource = new List<ReportDataSource>();
					// Each link is rebuilt with only DataSourceId and Name, so the new record gets
					// its own link rows instead of reusing the existing report's entities.
					foreach (var item in reportDesignerViewModel.SelectedReport.ReportDataSource)
					{
						newReport.ReportDataSource.Add(new ReportDataSource() { DataSourceId = item.DataSourceId, Name = item.Name });
					}
					newReport.ReportData = new ReportData { Data = GetBuffer(xtraReport) };
					recordId = DataService.AddReport(newReport);
				}
			}
			else
			{
				using (ApplicationDbContext dbContext = ApplicationDbContext.GetInstance())
				{
					// Here reportID must be numeric, because Int32.Parse throws on anything else.
					int id = Int32.Parse(reportID);
					// The related collections are loaded with the report so the permission check
					// and the added links work on one tracked entity.
					var report = dbContext.Report.Include(x=>x.ReportData).Include(x=>x.ReportDataSource).Include(x=>x.Teams).Include(x=>x.Users).FirstOrDefault(x => x.Id == id);
					if (report != null)
					{
						// When saving is not allowed, null is returned and nothing is written.
						if (!DataPermissionService.CanSave(report))
						{
							InfoView.Show("Nie masz uprawnień do zapisu raportu.");
							return null;
						}
						// Adds only the links whose DataSourceId is not yet stored and never
						// removes any. For example, stored {1,2} and selected {2,3} add only 3,
						// giving {1,2,3}.
						var ds = reportDesignerViewModel.SelectedReport.ReportDataSource.Where(x=>!report.ReportDataSource.Select(y=>y.DataSourceId).ToList().Contains(x.DataSourceId)).ToList();
						foreach (var item in ds)
							report.ReportDataSource.Add(item);
						report.ReportData.Data = GetBuffer(xtraReport);
						
						report.ModificationDate = DateTime.Now;
						report.ModificationAuthorId = PermissionService.CurentUserId;
						dbContext.SaveChanges();
					}
				}
			}
			// The designer window's ReportId is what the caller reads after the modal designer
			// closes, to find which record was saved.
			var window = Window.GetWindow(designer as DependencyObject) as View.ReportDesignerView;
		
			// A null or non-numeric recordId leaves the window's ReportId unchanged.
			if(window!=null && int.TryParse(recordId, out int r))
				window.ReportId = r;

			return recordId;
		}

		void RemoveUnusedDataSources(XtraReport xtraReport, Data.Model.Report report)
		{
			// Collects the names of the data components embedded in the report layout.
			List<string> ds = xtraReport.ComponentStorage.Where(x=>x is DevExpress.DataAccess.DataComponentBase).Select(x=>((DevExpress.DataAccess.DataComponentBase)x).Name).ToList();
			var dsToRemove = report.ReportDataSource.Where(x => !ds.Contains(x.Name)).ToList();
			foreach(var i in dsToRemove)
				reportDesignerViewModel.SelectedReport.ReportDataSource.Remove(i);

		}

		/// <summary>
		/// Returns the selected report's id instead of showing a picker, so the designer opens the
		/// report it was created for.
		/// </summary>
		public override string Open(IReportDesignerUI designer)
		{
			return reportDesignerViewModel.SelectedReport.Id.ToString();
		}
		/// <summary>
		/// Returns true only for a confirmed dialog, with a null DialogResult treated as false.
		/// recordName is overwritten with NameToSave even when the dialog is cancelled.
		/// </summary>
		bool ShowSaveAsDialog(ref string recordName, IReportDesignerUI designer, bool saveAsTitle)
		{
			Func<string, string> v = name => DataService.CanSaveReport(name, 0);
			UserControls.View.SaveView saveFileDialog = new UserControls.View.SaveView(v, "", saveAsTitle ? "Zapisz jako" : "Zapisz");
			saveFileDialog.Owner = Window.GetWindow(designer as DependencyObject);
			saveFileDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			bool? res = saveFileDialog.ShowDialog();
			recordName = saveFileDialog.NameToSave;
			if (res != null) return res.Value; return false;
		}
	}

	public class ReportStorage : IReportStorage, IReportStorageTool
	{
		public string GetErrorMessage(Exception exception)
		{
			return ExceptionHelper.GetInnerErrorMessage(exception);
		}

		public virtual string Open(IReportDesignerUI designer)
		{		
			Window parent = Window.GetWindow(designer as DependencyObject) as BI.Report.View.ReportDesignerView;
			var dialog = new OpenDocumentView(DocumentType.Report, parent) { Owner = OwnerWindow.Current, WindowStartupLocation = WindowStartupLocation.CenterOwner };
			dialog.ShowDialog();
			if (dialog.DialogResult == true)
			{
				if (dialog.ViewModel.SelectedDocument.Id == ((View.ReportDesignerView)parent).ViewModel.SelectedReport.Id)
				{
					ErrorInfoView.Show("Nie można odwołać się do aktualnego raportu.",parent);
					return null;
				}
				return dialog.ViewModel.SelectedDocument.Id.ToString();
			}				
			return null;
		}

		protected byte[] GetBuffer(XtraReport report)
		{
			// The layout is written to XML between these two calls on the report, and the bytes
			// are copied out after both have run.
			report.ReplaceFileNameToPathWithSpreadsheetEnviroment();
			using (var memoryStream = new System.IO.MemoryStream())
			{
				report.SaveLayoutToXml(memoryStream);
				report.ResolveDataSourceIdsEnviroment();
				return memoryStream.ToArray();
			}
		}

		public bool CanCreateNew()
		{
			return true;
		}

		public bool CanOpen()
		{
			return true;
		}

		public XtraReport CreateNew()
		{
			return new XtraReport();
		}

		public XtraReport CreateNewSubreport()
		{
			return new XtraReport();
		}

		public XtraReport Load(string reportID, IReportSerializer designerReportSerializer)
		{
			// A non-numeric id leaves i at 0, and a missing record yields an empty XtraReport
			// rather than an error.
			int i = 0;
			Int32.TryParse(reportID, out i);

			var report = DataService.GetReportWithData(i);
			if (report != null) return report.Document;
			return new XtraReport();
		}

		/// <summary>
		/// The base storage has no save path, and EditReportStorage provides one.
		/// </summary>
		public virtual  string Save(string reportID, IReportProvider reportProvider, bool saveAs, string reportTitle, IReportDesignerUI designer)
		{
			throw new NotSupportedException();
		}

		public byte[] GetData(string url)
		{
			int i = 0;
			// A non-numeric url gives id 0, and a missing record returns null.
			Int32.TryParse(url, out i);

			var report = DataService.GetReportWithData(i);
			if (report != null) return report.ReportData.Data;
			return null;
		}

		public bool CanSetData(string url)
		{
			return true;
		}

		public void SetData(XtraReport report, string url)
		{
			int id = 0;
			Int32.TryParse(url, out id);
			using (ApplicationDbContext dbContext = ApplicationDbContext.GetInstance())
			{
				var stored = dbContext.Report.Include(x => x.ReportData).Include(x => x.Teams).Include(x => x.Users).FirstOrDefault(x => x.Id == id);
				// A missing record or a denied permission skips the write without any message.
				if (stored != null && DataPermissionService.CanSave(stored))
				{
					stored.ReportData.Data = GetBuffer(report);
					dbContext.SaveChanges();
				}
			}
		}

		public void SetData(XtraReport report, System.IO.Stream stream)
		{
		}

		public bool IsValidUrl(string url)
		{
			return DataService.IsValidReportId(url);
		}
	}
}
