/*
 * Razor page model for the signed-in user's own account settings. GET fills the form with email,
 * display name and the stored avatar as base64. POST either saves the name and a new avatar, or
 * changes the password, depending on ChangePassword and on which individual ModelState entries
 * validate. The "superuser" account and the demo environment get the page back without any edit.
 * Exceptions in either handler are logged and the page is redisplayed.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.Extensions.Logging;
using Weldemex.Dashboard.Data;
using Weldemex.Dashboard.Data.Models;
using Weldemex.Dashboard.Models.ViewModel;
using Weldemex.Dashboard.Repository;

namespace Weldemex.Dashboard.Areas.Identity.Pages.Account
{
    [Authorize]
    public class SettingsModel : PageModel
    {
        private readonly UserManager<AppUser> _userManager;
        private readonly ILogger<LoginModel> logger;
        private readonly ApplicationDbContext dashboardContext;
        private readonly IPermissionRepository permissionRepository;
        private readonly IWebHostEnvironment webHostEnvironment;

        public SettingsModel(
            ILogger<LoginModel> logger, UserManager<AppUser> userManager, ApplicationDbContext dashboardContext,
            IPermissionRepository permissionRepository, IWebHostEnvironment webHostEnvironment)
        {
            this._userManager = userManager;
            this.logger = logger;
            this.dashboardContext = dashboardContext;
            this.permissionRepository = permissionRepository;
            this.webHostEnvironment = webHostEnvironment;
        }

        /// <summary>
        /// Bound from the posted form on POST; on GET it is filled by hand in OnGetAsync.
        /// </summary>
        [BindProperty]
        public InputModel Input { get; set; }

        public async Task<IActionResult> OnGetAsync()
        {
            try
            {
                var user = await _userManager.GetUserAsync(User);

                if (user == null)
                    return LocalRedirect("/Identity/Account/Login");

                // Returns before Input is set, so the superuser sees an empty form.
                if (user.UserName == "superuser")
                    return Page();

                Input = new InputModel
                {
                    Email = user.Email,
                    Name = user.DisplayName
                };

                // Takes the first avatar row for the user; with none, Input.Avatar stays null.
                var avatar = dashboardContext.Avatars.FirstOrDefault(x => x.AppUserId == user.Id);
                if (avatar is not null)
                {
                    Input.Avatar = Convert.ToBase64String(avatar.File);
                }
            }
            catch (Exception ex)
            {
                // After logging, the page is still returned with whatever Input was set before the
                // failure.
                logger.LogError(ex, ex.Message);
            }

            return Page();
        }

        public async Task<IActionResult> OnPostAsync()
        {
            try
            {
                var user = await _userManager.GetUserAsync(User);

                if (user.UserName == "superuser")
                    return Page();

                // In the demo environment an error toast is added and nothing is saved.
                if (webHostEnvironment.IsDemo())
                {
                    this.AddToastr("Edycja użytkownika w wersji demo jest niedostępna.", Models.ViewModel.Toastr.MessageType.Error);
                    return Page();
                }

                // Checks only the Name entry rather than ModelState.IsValid, because the password
                // fields' Required rules fail whenever the profile form is posted without them. If
                // ChangePassword is false but Name is invalid, control falls to the password
                // check, which fails on empty fields, so the page is redisplayed.
                if (!Input.ChangePassword && ModelState["Input.Name"].ValidationState == Microsoft.AspNetCore.Mvc.ModelBinding.ModelValidationState.Valid)
                {
                    await permissionRepository.SaveUserProfileAsync(user.Id, Input.NewAvatar, Input.Name);

                    // The redirect makes the next GET reload the saved name and avatar.
                    return RedirectToPage("Settings");
                }

                // OldPassword is not checked here; ChangePasswordAsync itself rejects a wrong
                // current password.
                if (ModelState["Input.Password"].ValidationState == Microsoft.AspNetCore.Mvc.ModelBinding.ModelValidationState.Valid &&
                    ModelState["Input.ConfirmPassword"].ValidationState == Microsoft.AspNetCore.Mvc.ModelBinding.ModelValidationState.Valid)
                {
                    var changePasswordResult = await _userManager.ChangePasswordAsync(user, Input.OldPassword, Input.Password);

                    // A failed change falls through to return the same page.
                    if (changePasswordResult.Succeeded)
                    {
                        return RedirectToPage("Settings");
                    }
                }

            }
            catch (Exception ex)
            {
                logger.LogError(ex, ex.Message);
            }

            return Page();
        }

        /// <summary>
        /// One model serves both the profile and the password form, so all its validation rules run
        /// on every post.
        /// </summary>
        public class InputModel
        {
            [Required(ErrorMessage = "Nazwa jest wymagana.")]
            public string Name { get; set; }

            [EmailAddress]
            public string Email { get; set; }

            [Required(ErrorMessage = "Stare hasło jest wymagane.")]
            [DataType(DataType.Password)]
            [Display(Name = "State hasło")]
            public string OldPassword { get; set; }

            /// <summary>
            /// Accepts 8 to 100 characters.
            /// </summary>
            [Required(ErrorMessage = "Nowe hasło jest wymagane.")]
            [StringLength(100, ErrorMessage = "Hasło musi składać się przynjamiej z 8 znaków.", MinimumLength = 8)]
            [DataType(DataType.Password)]
            [Display(Name = "Hasło")]
            public string Password { get; set; }

            [Required(ErrorMessage = "Potwierdzenie hasła jest wymagane.")]
            [DataType(DataType.Password)]
            [Display(Name = "Potwierdź hasło")]
            [Compare("Password", ErrorMessage = "Hasła nie pasują do siebie.")]
            public string ConfirmPassword { get; set; }

            public bool ChangePassword { get; set; }

            /// <summary>
            /// Avatar carries the stored image as base64 for display, while NewAvatar carries the
            /// posted replacement passed to SaveUserProfileAsync.
            /// </summary>
            public string Avatar { get; set; }

            public string NewAvatar { get; set; }
        }
    }
}
