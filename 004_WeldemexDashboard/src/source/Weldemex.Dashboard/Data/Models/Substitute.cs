/*
 * Substitution record in the Substitutes table linking two users. SubForId points to For and
 * SubById points to By through explicit foreign keys, since both reference AppUser. DateFrom and
 * DateTo are optional and stored as date-only columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Weldemex.Dashboard.Data.Models
{
    [Table("Substitutes")]

    public class Substitute
    {
        [Key]
        public int Id { get; set; }
        public string SubForId { get; set; }
        public string SubById { get; set; }
        [ForeignKey("SubForId")] public AppUser For { get; set; }
        [ForeignKey("SubById")] public AppUser By { get; set; }
        [Column(TypeName = "date")] public DateTime? DateFrom { get; set; }
        [Column(TypeName = "date")] public DateTime? DateTo { get; set; }
    }
}
