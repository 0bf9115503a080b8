/*
 * Team entity in the Teams table holding its member users. AttachedUsersIds mirrors
 * AppUser.CheckedTeamsIds. Reading maps Users to ids. Writing replaces Users with new AppUser
 * objects that carry only Id, or with null when given null.
 */
using Microsoft.AspNetCore.Identity;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Weldemex.Dashboard.Data.Models
{
    [Table("Teams")]
    public class Team
    {
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }

        public ICollection<AppUser> Users { get; set; }

        [NotMapped]
        public ICollection<string> AttachedUsersIds
        {
            get
            {
                return Users?.Select(u => u.Id).ToList();
            }
            set
            {
                this.Users = value?.Select(u => new AppUser() { Id = u }).ToList();
            }
        }
    }
}
