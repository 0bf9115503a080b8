using System.Threading.Tasks;

namespace Weldemex.Dashboard.Services
{
    public interface IAuthService
    {
        /// <summary>
        /// Check if server requared authentication.
        /// </summary>
        /// <returns></returns>
        Task<Models.Dto.CheckConnection> CheckConnectionAsync();
        /// <summary>
        /// Returns a Result, so callers check its outcome, not a token.
        /// </summary>
        Task<Models.Result> RefreshAsync();
    }
}
