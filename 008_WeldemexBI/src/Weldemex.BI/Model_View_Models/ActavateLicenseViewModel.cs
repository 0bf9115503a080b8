/*
 * View model of the license activation dialog. NIP and PIN are posted as JSON to
 * api/License/Activate on the application server while the busy indicator is shown. The dialog
 * closes through the injected callback with true only after a success status. A failure shows the
 * server's message, or a generic one, and keeps the dialog open.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Weldemex.BI.Data.Service;
using Weldemex.BI.Framework;
using Weldemex.BI.UserControls;
using System;
using System.Text;
using System.Net.Http;

namespace Weldemex.BI.ViewModel
{
    /// <summary>
    /// Aktywacja licencji przez serwer aplikacji (api/License/Activate), który pyta serwer licencji.
    /// </summary>
    public class ActavateLicenseViewModel : ViewModelBase
    {
        /// <summary>
        /// Called with true after activation and with false from Close; the view decides what each
        /// means.
        /// </summary>
        private readonly Action<bool> close;

        public ActavateLicenseViewModel(Action<bool> close)
        {
            this.close = close;
        }

        public string NIP
        {
            get { return GetProperty(() => NIP); }
            set { SetProperty(() => NIP, value); }
        }

        public string PIN
        {
            get { return GetProperty(() => PIN); }
            set { SetProperty(() => PIN, value); }
        }

        [Command]
        public void Activate()
        {
            ShowWaitingRings.Show(() =>
            {
                using (var client = PermissionService.GetServerAppClient())
                {
                    var json = JsonConvert.SerializeObject(new { NIP, PIN });
                    // This blocks the UI thread until the answer arrives, since ShowWaitingRings
                    // runs the action on it after drawing the rings.
                    var response = client.PostAsync("api/License/Activate", new StringContent(json, Encoding.UTF8, "application/json")).GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode)
                    {
                        var content = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                        // A body starting with { is read as JSON and its message field is used.
                        // Any other body, or an empty message, falls back to the generic text.
                        string message = content.StartsWith("{") ? (string)JObject.Parse(content)["message"] : null;
                        throw new SmException(string.IsNullOrEmpty(message) ? "Nie udało się aktywować licencji." : message);
                    }
                }
                Log.Trace("Licencja została aktywowana.");
            }, ex =>
            {
                // ShowWaitingRings passes the caught exception or null, so close(true) runs only
                // when the whole action completed.
                if (ex != null)
                    ErrorInfoView.Show(ex);
                else
                    close(true);
            });
        }

        /// <summary>
        /// The DevExpress [Command] convention uses this as the CanExecute of the Activate command:
        /// both fields must hold more than white space.
        /// </summary>
        public bool CanActivate()
        {
            return !string.IsNullOrWhiteSpace(NIP) && !string.IsNullOrWhiteSpace(PIN);
        }

        [Command]
        public void Close()
        {
            close(false);
        }
    }
}
