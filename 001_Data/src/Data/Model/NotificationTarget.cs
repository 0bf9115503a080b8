/*
 * Defines a stored notification recipient: its owning notification, a name and a kind. It adds
 * extension methods so an ObservableCollection of recipients can be checked, added to and removed
 * from by a name-and-kind pair instead of by object reference.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Weldemex.BI.Data.Model
{
    public class NotificationTarget
    {
        public enum Archetype : int
        {
            User    = 0,
            Net     = 1,
            Email   = 2,
            /// <summary>
            /// Lockation has the same value as Net, so the two compare equal and a target stored
            /// with one kind matches lookups made with the other.
            /// </summary>
            Lockation = Net,
        }

        [Key]
        public int Id { get; set; }
        public int NotificationId { get; set; }
        public string Name { get; set; }
        public Archetype Type { get; set; } 
    }

    public static class ObservableCollectionExtensions
    {
        public static bool Contains(this ObservableCollection<NotificationTarget> oc, string name, NotificationTarget.Archetype type)
        {
            return oc.Any(a => a.Name == name && a.Type == type);
        }

        public static void Add(this ObservableCollection<NotificationTarget> oc, string name, NotificationTarget.Archetype type)
        {
            // Id and NotificationId are left at 0, and nothing checks for an existing equal pair,
            // so repeated calls store duplicates.
            oc.Add(new NotificationTarget() { Name = name, Type = type});
        }

        public static bool Remove(this ObservableCollection<NotificationTarget> oc, string name, NotificationTarget.Archetype type)
        {
            NotificationTarget target = oc.FirstOrDefault(t => t.Name == name && t.Type == type);
            // Only the first match is removed; with no match target is null and the call returns
            // false.
            return oc.Remove(target);
        }
    }
}
