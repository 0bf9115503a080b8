/*
 * Join entity that links a Notification to a user whose id is a string, with an Edit flag for each
 * link.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.DataAccess.EFExtensionsCore.Utils;
using DevExpress.Xpo;

namespace Weldemex.BI.Data.Model {
    public class NotificationUser {
        public int NotificationId { get; set; }
        public Notification Notification { get; set; }
        public bool Edit { get; set; }

        // identity string
        public string UserId { get; set; }
    }
}
