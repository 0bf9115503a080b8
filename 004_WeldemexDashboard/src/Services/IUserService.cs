using Weldemex.Dashboard.Models;
using Weldemex.Dashboard.Models.ViewModel;
using System.Threading.Tasks;

namespace Weldemex.Dashboard.Services
{
    /// <summary>
    /// No member takes a user, so the target user comes from the current context. ChangeAvatarAsync
    /// takes the image as a string, while the repository's ChangeAvatar takes a byte array.
    /// </summary>
    public interface IUserService
    {
        /// <summary>
        /// Change avatar of the <see cref="Data.Models.AppUser"/>.
        /// </summary>
        /// <param name="image"></param>
        Task ChangeAvatarAsync(string image);

        /// <summary>
        /// Restore default avatar.
        /// </summary>
        Task SetDefaultAvatar();

        /// <summary>
        /// Tries to sign in to the aplication.
        /// </summary>
        /// <param name="userCreds">Username and password of the user.</param>
        /// <returns>Result <see cref="PermissionModel"/> based on the licence.</returns>
        Task<Result<PermissionModel>> TrySignIn(CredentialsModel userCreds);
    }
}
