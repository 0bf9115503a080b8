/*
 * License record keyed by LicenseKey, with Required on every other field except StartOn, which may
 * be null. Pin is limited to four characters.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Weldemex.Dashboard.Data.Models
{
    public class License
    {
        [Key]
        public string LicenseKey { get; set; }
        [Required]
        public string Nip { get; set; }
        [Required]
        public string Type { get; set; }
        [Required]
        [MaxLength(4)]
        public string Pin { get; set; }
        [Required]
        public string Version { get; set; }
        [Required]
        public int Seats { get; set; }
        public DateTime? StartOn { get; set; }
        [Required]
        public DateTime Expiration { get; set; }
        [Required]
        public DateTime ActivationDate { get; set; }
        [Required]
        public bool IsActivated { get; set; }
    }
}
