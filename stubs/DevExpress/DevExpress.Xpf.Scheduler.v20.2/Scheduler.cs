// Stand-in for DevExpress WPF Scheduler v20.2 (not served here): the recurrence editor the notification window shows; it does nothing.
using System.Windows.Controls;

namespace DevExpress.Xpf.Scheduler.UI
{
    public class MonthlyRecurrenceControl : Control { }
}
