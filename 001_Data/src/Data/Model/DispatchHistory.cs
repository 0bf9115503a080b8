/*
 * One record per notification dispatch event, holding when the event happened, whether delivery
 * was confirmed, any error text and the SendNow flag.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace Weldemex.BI.Data.Model {
    public class DispatchHistory {
        [Key]
        public int Id { get; set; }

        public int NotificationId { get; set; }

        public DateTime EventDateTime { get; set; }

        public bool DispatchConfirmed { get; set; }

        public string DispatchError { get; set; }

        public bool SendNow { get; set; }
    }
}
