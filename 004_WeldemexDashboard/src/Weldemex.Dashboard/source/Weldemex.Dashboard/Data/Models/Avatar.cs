/*
 * User avatar stored as raw bytes in File and linked to its user by AppUserId. Image is NotMapped
 * and returns File as Base64 for display. Writes to Image are ignored.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Weldemex.Dashboard.Data.Models
{
    public class Avatar
    {
        public int AvatarId { get; set; }
        public string AppUserId { get; set; }
        public AppUser AppUser { get; set; }
        [NotMapped]
        public string Image { get { return Convert.ToBase64String(File); } set {; }}
        public byte[] File { get; set; }
    }
}
