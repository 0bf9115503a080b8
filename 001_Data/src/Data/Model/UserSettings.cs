/*
 * Settings row keyed by its own Id, holding the ActiveModel and SortUsers flags for one UserId.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace Weldemex.BI.Data.Model {
    public class UserSettings {
        
        public int Id { get; set; }

        public string UserId { get; set; }

        public bool ActiveModel { get; set; }

        public bool SortUsers { get; set; }
    }
}
