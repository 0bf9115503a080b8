using System;

namespace Weldemex.BI.DataServices.Report
{
    /// <summary>
    /// Daty harmonogramu powiadomień; tydzień zaczyna się w poniedziałek.
    /// </summary>
    public static class DateTimeExtensions
    {
        public static DateTime GetFirstDayOfMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        public static DateTime GetFirstDayOfWeek(this DateTime date)
        {
            return date.Date.AddDays(-(((int)date.DayOfWeek + 6) % 7));
        }

        /// <summary> Numer tygodnia w miesiącu (1 - tydzień, w którym jest pierwszy dzień miesiąca). </summary>
        public static int GetWeekOfMonth(this DateTime date)
        {
            return (date.GetFirstDayOfWeek() - date.GetFirstDayOfMonth().GetFirstDayOfWeek()).Days / 7 + 1;
        }
    }
}
