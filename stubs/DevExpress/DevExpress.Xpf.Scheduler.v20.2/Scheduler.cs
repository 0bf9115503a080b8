// Stand-in for DevExpress WPF Scheduler v20.2 (not served here): the recurrence editor the notification window shows; it does nothing.
using System.Windows;
using System.Windows.Controls;
using DevExpress.XtraScheduler;

namespace DevExpress.Xpf.Scheduler.UI
{
    public class MonthlyRecurrenceControl : Control
    {
        public static readonly DependencyProperty RecurrenceInfoProperty = DependencyProperty.Register("RecurrenceInfo", typeof(RecurrenceInfo), typeof(MonthlyRecurrenceControl));
        public RecurrenceInfo RecurrenceInfo { get => (RecurrenceInfo)GetValue(RecurrenceInfoProperty); set => SetValue(RecurrenceInfoProperty, value); }
    }
}
