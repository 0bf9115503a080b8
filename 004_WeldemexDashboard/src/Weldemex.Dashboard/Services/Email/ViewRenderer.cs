/*
 * Renders a Razor view to an HTML string outside any real request. It builds a bare action context
 * around a new HttpContext carrying the app's service provider. It then finds the view by path or
 * by name and renders it with the model into a StringWriter. Any failure, including a view that
 * cannot be found, is logged and turns into a null result.
 */
namespace Weldemex.Dashboard.Services.Email
{
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Abstractions;
    using Microsoft.AspNetCore.Mvc.ModelBinding;
    using Microsoft.AspNetCore.Mvc.Razor;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewEngines;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Routing;
    using Microsoft.Extensions.Logging;

    using System;
    using System.Linq;
    using System.Threading.Tasks;

    public class ViewRenderer : IViewRenderer
    {
        private readonly IRazorViewEngine viewEngine;
        private readonly ITempDataProvider tempDataProvider;
        private readonly IServiceProvider serviceProvider;
        private readonly ILogger<ViewRenderer> logger;

        public ViewRenderer(
            IRazorViewEngine viewEngine,
            ITempDataProvider tempDataProvider,
            IServiceProvider serviceProvider,
            ILogger<ViewRenderer> logger)
        {
            this.viewEngine = viewEngine;
            this.tempDataProvider = tempDataProvider;
            this.serviceProvider = serviceProvider;
            this.logger = logger;
        }

        public async Task<string> RenderToStringAsync<TModel>(string viewName, TModel model)
        {
            try
            {
                var actionContext = this.GetActionContext();
                var view = this.FindView(actionContext, viewName);

                using var output = new StringWriter();

                // No model metadata or model state is needed for rendering, so empty ones are
                // supplied around the model.
                var viewDictionary = new ViewDataDictionary<TModel>(
                    new EmptyModelMetadataProvider(),
                    new ModelStateDictionary())
                {
                    Model = model
                };

                // ViewContext needs temp data; it is backed by the synthetic HttpContext and the
                // injected provider.
                var viewContext = new ViewContext(
                    actionContext,
                    view,
                    viewDictionary,
                    new TempDataDictionary(
                        actionContext.HttpContext,
                        this.tempDataProvider),
                    output,
                    new HtmlHelperOptions());

                await view.RenderAsync(viewContext);
                return output.ToString();
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, $"Error occured while executing 'RenderToStringAsync'; message: {ex.Message}");

                // Callers receive null rather than an exception when lookup or rendering fails.
                return null;
            }
        }

        private ActionContext GetActionContext()
        {
            // Setting RequestServices lets the view and its dependencies resolve services as they
            // would in a request.
            var httpContext = new DefaultHttpContext
            {
                RequestServices = this.serviceProvider
            };

            return new ActionContext(httpContext, new RouteData(), new ActionDescriptor());
        }

        private IView FindView(ActionContext actionContext, string viewName)
        {
            // GetView treats viewName as a path, e.g. "/Views/EmailTemplates/AccountLock.cshtml";
            // executingFilePath is null because there is no calling view to resolve relative paths
            // against.
            var getViewResult = this.viewEngine.GetView(
                executingFilePath: null,
                viewPath: viewName,
                isMainPage: true);

            if (getViewResult.Success)
            {
                return getViewResult.View;
            }

            // If the path lookup fails, the engine searches its view locations for the name
            // instead.
            var findViewResult = this.viewEngine.FindView(
                actionContext,
                viewName,
                isMainPage: true);

            if (findViewResult.Success)
            {
                return findViewResult.View;
            }

            // Both lookups' searched locations are listed in the error, one per line, after a
            // heading line.
            var searchedLocations = getViewResult.SearchedLocations.Concat(
                findViewResult.SearchedLocations);

            var errorMessage = string.Join(
                Environment.NewLine,
                (new[] { $"Unable to find view '{viewName}'. The following locations were searched:" })
                .Concat(searchedLocations));

            throw new InvalidOperationException(errorMessage);
        }
    }
}
