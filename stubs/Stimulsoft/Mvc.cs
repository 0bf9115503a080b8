// Stand-in for Stimulsoft's ASP.NET Core viewer and designer (not served here): the viewer and designer answer a plain page
// naming the report; a report posted by the designer (form fields "report" and "reportName") is read back; exports return the stored bytes.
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

        public static IActionResult ViewerEventResult(Controller controller) => new OkResult();
    }

    public static class StiNetCoreDesigner
    {
        public static IActionResult GetReportResult(Controller controller, StiReport report) => StiNetCorePage.Show("sti-designer", report);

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
            var report = new StiReport { ReportName = all["reportName"] as string };
            return report.Load(Encoding.UTF8.GetBytes(all["report"] as string ?? ""));
        }

        public static IActionResult SaveReportResult(Controller controller) => new OkResult();

        public static IActionResult DesignerEventResult(Controller controller) => new OkResult();
    }

    public static class StiNetCoreReportResponse
    {
        public static IActionResult ResponseAsPdf(StiReport report) => File(report, "application/pdf", ".pdf");

        public static IActionResult ResponseAsExcel2007(StiReport report) => File(report, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", ".xlsx");

        public static IActionResult ResponseAsPng(StiReport report) => File(report, "image/png", ".png");

        private static IActionResult File(StiReport report, string contentType, string extension)
            => new FileContentResult(report.Content, contentType) { FileDownloadName = report.ReportName + extension };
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
