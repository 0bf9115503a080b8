/*
 * Builds the title, message and advice for the Identity error page from a status code query value
 * and from any exception captured by the exception-handler middleware. OnGet first fills texts for
 * 403 and 404. An ApplicationHandledException can then override them with its own message. A
 * generic text is used when no title was set or any other exception is present. Responses are
 * marked uncacheable, and the page is reachable without sign-in.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.Extensions.Logging;
using Weldemex.Dashboard.Controllers;
using System;
using System.Diagnostics;
using System.Net;

namespace Weldemex.Dashboard.Areas.Identity.Pages {
    [AllowAnonymous]
    [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
    public class ErrorModel : PageModel {
        public string RequestId { get; set; }
        private readonly ILogger<ErrorModel> logger;

        public bool ShowRequestId => !string.IsNullOrEmpty(RequestId);
        public string Title { get; set; }
        public string Message { get; set; }
        public string Advice { get; set; }

        public ErrorModel(ILogger<ErrorModel> logger) {
            this.logger = logger;
        }

        public void OnGet(string code) {
            try {
                logger.LogTrace($"{nameof(ErrorModel)} with code {code}");
                // Prefers the current diagnostic Activity id, so the shown id can be matched with
                // traces, and falls back to the request's trace identifier.
                RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier;

                // A missing or non-numeric code, or any status other than 403 and 404, leaves
                // Title null, which the generic branch below then catches; e.g. code "404" sets
                // the not-found texts, while "500" sets nothing here.
                if (int.TryParse(code, out int statusCode)) {
                    var httpStatusCode = (HttpStatusCode)statusCode;
                    switch (httpStatusCode) {
                        case HttpStatusCode.Forbidden:
                            Title = "Brak dostępu";
                            Message = "Nie masz dostępu do przeglądania wybranego zasobu.";
                            Advice = "Skontaktuj się z administratorem aby uzyskać dostęp lub wybierz inny element.";
                            break;
                        case HttpStatusCode.NotFound:
                            Title = "Nie znaleziono";
                            Message = "Obiekt pod wpisanym adresem nie istnieje.";
                            Advice = "Wybierz inny element.";
                            break;
                    }
                }

                var exceptionHandlerPathFeature = HttpContext.Features.Get<IExceptionHandlerPathFeature>();
                if (exceptionHandlerPathFeature?.Error is ApplicationHandledException ex) {
                    Title = "Przepraszamy";
                    Message = ex.Message;
                    Advice = "Zgłoś zdarzenie administratorowi i wybierz inny element.";
                }
                else if (Title == null || exceptionHandlerPathFeature?.Error != null) {
                    Title = "Przepraszamy";
                    Message = "Wystąpił nieoczekiwany błąd.";
                    Advice = "Wybierz inny element.";
                    logger.LogError(exceptionHandlerPathFeature?.Error, "Identity/Error");
                }
            }
            catch (Exception ex) {
                // Failures while building the texts are only logged, so the page still renders
                // with whatever values were set before the failure.
                logger.LogError(ex, $"{nameof(ErrorModel)}");
            }
        }
    }
}
