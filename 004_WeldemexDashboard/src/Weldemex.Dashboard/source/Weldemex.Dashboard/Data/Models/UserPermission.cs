/*
 * Entity in the UserPermissions table that links a user to a permission for the period from
 * DateFrom to DateTo. The default bounds are the extreme DateTime values.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Weldemex.Dashboard.Data.Models
{
    [Table("UserPermissions")]
    public class UserPermission
    {
        [Key]
        public int Id { get; set; }
        public string UserId { get; set; }
        public int PermissionId { get; set; }
        public Permission Permission { get; set; }
        // bez zakresu dat uprawnienie obowiązuje zawsze
        public DateTime DateFrom { get; set; } = DateTime.MinValue;
        public DateTime DateTo { get; set; } = DateTime.MaxValue;
    }
}
