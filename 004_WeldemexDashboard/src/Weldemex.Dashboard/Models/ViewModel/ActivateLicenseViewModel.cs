/*
 * Shapes license data for the view. It holds one chosen license's fields, a list of all given
 * licenses each mapped to LicenseViewModel, and a required Pin array that is posted back.
 */
using Weldemex.Dashboard.Data.Models;
using System.ComponentModel.DataAnnotations;

namespace Weldemex.Dashboard.Models.ViewModel
{
    public class ActivateLicenseViewModel
    {
        public List<LicenseViewModel> List { get; set; }

        /// <summary>
        /// Lets the type be created without a License, for example by model binding, which leaves
        /// List and all fields unset.
        /// </summary>
        public ActivateLicenseViewModel()
        {

        }

        /// <summary>
        /// Both arguments must be non-null, since l is dereferenced and list is enumerated by
        /// Select; Pin is never copied.
        /// </summary>
        public ActivateLicenseViewModel(License l, List<License> list)
        {
            LicenseKey = l.LicenseKey;
            Version = l.Version;
            Type = l.Type;
            Nip = l.Nip;
            StartOn = l.StartOn;
            Expiration = l.Expiration;
            Seats = l.Seats;
            List = list.Select(x => new LicenseViewModel(x)).ToList();
        }

        public string LicenseKey { get; set; }
        public string Nip { get; set; }
        public string Type { get; set; }
        public string Version { get; set; }
        public int Seats { get; set; }
        /// <summary>
        /// RequiredAttribute rejects only null here, so an empty array still passes validation.
        /// </summary>
        [Required]
        public string[] Pin { get; set; }
        public DateTime? StartOn { get; internal set; }
        public DateTime Expiration { get; internal set; }
    }

    public class LicenseViewModel
    {
        public string LicenseKey { get; set; }
        public string Nip { get; set; }
        public string Type { get; set; }
        public string Version { get; set; }
        public int Seats { get; set; }
        [Required]
        public string[] Pin { get; set; }
        public DateTime? StartOn { get; internal set; }
        public DateTime Expiration { get; internal set; }

        /// <summary>
        /// Copies the same seven fields as the outer constructor; l must be non-null and Pin stays
        /// unset.
        /// </summary>
        public LicenseViewModel(License l)
        {
            LicenseKey = l.LicenseKey;
            Version = l.Version;
            Type = l.Type;
            Nip = l.Nip;
            StartOn = l.StartOn;
            Expiration = l.Expiration;
            Seats = l.Seats;
        }
    }
}
