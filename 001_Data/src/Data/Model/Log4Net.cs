/*
 * Entity mapped to the LogEntriesDesktop table, one row per log entry with call site, level,
 * logger, machine, message, exception, stack trace, thread and user name.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Weldemex.BI.Data.Model {
    [Table("LogEntriesDesktop")]
    public class LogEntry {
        public int Id { get; set; }

        public string CallSite { get; set; }

        /// <summary>
        /// Date is stored as a string, not as a DateTime.
        /// </summary>
        public string Date { get; set; }

        public string Exception { get; set; }

        public string Level { get; set; }

        public string Logger { get; set; }

        public string MachineName { get; set; }

        public string Message { get; set; }

        public string StackTrace { get; set; }

        public string Thread { get; set; }

        public string Username { get; set; }
    }
}
