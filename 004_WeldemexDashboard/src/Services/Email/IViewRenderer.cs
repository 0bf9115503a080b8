/*
 * Declares rendering a named view with a model into a string.
 */
using System.Threading.Tasks;

namespace Weldemex.Dashboard.Services.Email
{
    public interface IViewRenderer
    {
        Task<string> RenderToStringAsync<TModel>(string viewName, TModel model);
    }
}
