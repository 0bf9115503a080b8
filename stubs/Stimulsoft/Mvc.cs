// Stand-in for Stimulsoft's ASP.NET Core viewer and designer (not served here): the viewer answers a plain page naming the
// report; the designer gets the report document and posts it back (form fields "report" and, optionally, "reportName");
// exports return the report's stored document under the export's content type and file name.
using System.Collections;
using System.Net;
using System.Text;
using Microsoft.AspNetCore.Mvc;

namespace Stimulsoft.Report.Mvc
{
    public class StiRequestParams
    {
        public Hashtable All { get; } = new Hashtable();
    }

    public static class StiNetCoreViewer
    {
        public static IActionResult GetReportResult(Controller controller, StiReport report) => StiNetCorePage.Show("sti-viewer", report);

        /// <summary>
        /// Answers 200 with no body and handles no viewer request. Stimulsoft's viewer answers its
        /// paging, export and other events here.
        /// </summary>
        public static IActionResult ViewerEventResult(Controller controller) => new OkResult();
    }

    public static class StiNetCoreDesigner
    {
        public static IActionResult GetReportResult(Controller controller, StiReport report)
            => new FileContentResult(report.SaveToBytes(), "application/json");

        public static StiRequestParams GetRequestParams(Controller controller)
        {
            var result = new StiRequestParams();
            var request = controller.Request;
            foreach (var item in request.Query) result.All[item.Key] = item.Value.ToString();
            if (request.HasFormContentType)
                foreach (var item in request.Form) result.All[item.Key] = item.Value.ToString();
            return result;
        }

        public static StiReport GetReportObject(Controller controller)
        {
            var all = GetRequestParams(controller).All;
            var report = new StiReport().Load(Encoding.UTF8.GetBytes(all["report"] as string ?? ""));
            if (!string.IsNullOrEmpty(all["reportName"] as string)) report.ReportName = (string)all["reportName"];
            return report;
        }

        public static IActionResult SaveReportResult(Controller controller) => new OkResult();

        public static IActionResult DesignerEventResult(Controller controller) => new OkResult();
    }

    public static class StiNetCoreReportResponse
    {
        /// <summary>
        /// Stimulsoft renders the report into PDF, Excel or PNG. Here the bytes are the saved JSON
        /// document whatever the content type.
        /// </summary>
        public static IActionResult ResponseAsPdf(StiReport report) => File(report, "application/pdf", ".pdf");

        public static IActionResult ResponseAsExcel2007(StiReport report) => File(report, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", ".xlsx");

        public static IActionResult ResponseAsPng(StiReport report) => File(report, "image/png", ".png");

        private static IActionResult File(StiReport report, string contentType, string extension)
            => new FileContentResult(report.SaveToBytes(), contentType) { FileDownloadName = report.ReportName + extension };
    }

    internal static class StiNetCorePage
    {
        public static IActionResult Show(string kind, StiReport report) => new ContentResult
        {
            ContentType = "text/html; charset=utf-8",
            Content = $"<div class=\"{kind}\" data-guid=\"{WebUtility.HtmlEncode(report.ReportGuid)}\">{WebUtility.HtmlEncode(report.ReportName)}</div>"
        };
    }
}
