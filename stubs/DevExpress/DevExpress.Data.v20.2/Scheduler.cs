// Stand-in for DevExpress XtraScheduler v20.2 (not served here): the recurrence a notification's monthly schedule is edited in.
namespace DevExpress.XtraScheduler
{
    public enum RecurrenceType { Daily, Weekly, Monthly }
    public enum WeekOfMonth { None, First, Second, Third, Fourth, Last }

    public class RecurrenceInfo
    {
        public RecurrenceType Type { get; set; }
        public int Periodicity { get; set; } = 1;
        public int DayNumber { get; set; } = 1;
        public WeekOfMonth WeekOfMonth { get; set; }
        public WeekDays WeekDays { get; set; }
    }
}
