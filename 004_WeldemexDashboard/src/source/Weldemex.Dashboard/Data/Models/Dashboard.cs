/*
 * Dashboard entity keyed by a string DashboardId, storing its definition as bytes. Users and Teams
 * hold the DashboardUser and DashboardTeam join rows for the dashboard. The author and the last
 * modifier are each kept as an id plus a navigation, with their dates.
 */
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Weldemex.Dashboard.Data.Models
{
    public class Dashboard
    {
        [System.ComponentModel.DataAnnotations.Key]
        public string DashboardId { get; set; }
        public string Name { get; set; }
        public byte[] Data { get; set; }
        public ICollection<DashboardUser> Users { get; set; }
        public ICollection<DashboardTeam> Teams { get; set; }
        public string AuthorId { get; set; }
        public AppUser Author { get; set; }
        public DateTime CreateDate { get; set; }
        public string ModificationAuthorId { get; set; }
        public AppUser ModificationAuthor { get; set; }
        public DateTime ModificationDate { get; set; }
    }
}
