/*
 * Defines a scheduled notification and the rules that decide when it fires. Notification keeps its
 * schedule (type, date, hour, weekday mask, period number and delay) in the SmEntity property
 * store, with string columns standing in for the type and the mask. Computed properties derive the
 * last confirmed dispatch from DispatchHistory and the next planned dispatch by stepping day by
 * day through ShouldBeSent. ShouldBeSent applies shared guards and then a check specific to each
 * of Once, Daily, Weekly and Monthly. Setting IsActive, IsToSendNow or DispatchHistory raises
 * change notifications for the computed dates.
 */
using DevExpress.Mvvm;
using DevExpress.Xpo.DB;
using DevExpress.XtraReports.UI;
using DevExpress.XtraScheduler;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.DataServices.Report;
using Weldemex.BI.Framework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Weldemex.BI.Data.Model 
{
    public class Notification : SmEntity
    {

		#region DB properties

        [NotMapped]	//Property TypeAsString maps to Type column in database
        public NotificationType Type
        {
            get { return GetValue<NotificationType>();  }
            set { SetValue(value); }
        }

        [Column("Type")]
        public string TypeAsString
        {
            get { return Type.ToString(); }
            // Type is what the rest of the code uses; this string form is what the database
            // stores, as the enum name, parsed back on load.
            set { Type = value.ParseEnum<NotificationType>(); }
        }

        /// <summary>
        /// Measured in months for Monthly schedules and in weeks for Weekly ones; the other types
        /// ignore it.
        /// </summary>
        public short DelayBetweenPeriods {
            get { return GetValue<short>();  }
            set { SetValue(value); }
        }

        /// <summary>
        /// For Monthly schedules, a positive value is a day of the month, −1 to −4 is the week of
        /// the month and −9 is the last week. A value of 0 or any other negative value makes
        /// CheckIsMonthly throw.
        /// </summary>
        public short PeriodNr
        {
            get { return GetValue<short>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// smalldatetime keeps only whole minutes, so seconds are lost when saved.
        /// </summary>
        [Column("Date", TypeName = "smalldatetime")]
        public DateTime Date
        {
            get { return GetValue<DateTime>();  }
            set { SetValue(value); }
        }

        [NotMapped] 
        public bool[] DaysOfWeek
        {
            get { return GetValue<bool[]>();}
            set { SetValue(value); }
        }

        [Column("DaysOfWeek")]
        public string DaysOfWeekAsString
        {
            get { return GetValue<string>();}
            set { SetValue(value); }
        }


        /// <summary>
        /// Time of day of the dispatch; ShouldBeSent and NextPlannedDispatch both compare against
        /// it.
        /// </summary>
        public TimeSpan Hour {
            get { return GetValue<TimeSpan>();  }
            set { SetValue(value); }
        }

        public virtual ObservableCollection<NotificationAttachment> Attachments
        {
            get { return GetValue<ObservableCollection<NotificationAttachment>>();}
            set { SetValue(value); }
        }

        public virtual ObservableCollection<NotificationTarget> Users
        {
            get { return GetValue<ObservableCollection<NotificationTarget>>();}
            set { SetValue(value); }
        }

        public bool IsActive
        {
            get { return GetValue<bool>();}
            set { SetValue(value, () => RaisePropertyChanged(nameof(NextPlannedDispatch))); }
        }

		public string Title {
            get { return GetValue<string>();  }
            set { SetValue(value); }
        }

        public string Content
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public bool IsToSendNow
        {
            get { return GetValue<bool>();}
            set { SetValue(value, () => RaisePropertyChanged(nameof(NextPlannedDispatch))); }
        }

        #endregion

        #region NoN-DB properties

        [NotMapped]
        public DateTime? RecentDispatchDate 
		{
			//there is possibilty that only unsuccessful dispatches are in DB, 
			//so it is better to filter them out instead of Dispatches Collection.First::
			get { return DispatchHistory?.Where(d => d.DispatchConfirmed)?.OrderByDescending(d => d.EventDateTime)?.FirstOrDefault()?.EventDateTime; } 
		}

        [NotMapped]
        public DateTime? NextPlannedDispatch
        {
            get
            {
                // Send-now wins over every other setting, including an inactive notification.
                if (IsToSendNow)
                    return DateTime.Now;

                if(!IsActive)
                    return null;

                // With no day enabled, the day-by-day loop below could not stop for mask-based
                // schedules, so this returns null instead.
                if(DaysOfWeek.All(d=>d==false))
                    return null;

                if (Type==NotificationType.Once)
                {
                    // A one-off schedule has a single candidate, its own Date; there is nothing to
                    // step through.
                    if (this.ShouldBeSent(Date))
                        return Date;
                    else
                        return null;
                }

                var currentDateTime = DateTime.Now;
                // The comparison is strict, so a current time exactly at Hour keeps today.
                // Example: at 14:00 with Hour 09:00 the first candidate is tomorrow at 09:00.
                if (currentDateTime.TimeOfDay > Hour)
                    currentDateTime = currentDateTime.AddDays(1);

                currentDateTime = currentDateTime.Date.Add(Hour);

                // Moves forward one day at a time, always at Hour, until ShouldBeSent accepts the
                // candidate.
                while (!this.ShouldBeSent(currentDateTime))
                    currentDateTime = currentDateTime.AddDays(1);

                return currentDateTime;
            }
        }

        public virtual ObservableCollection<DispatchHistory> DispatchHistory 
		{ 
			get { return GetValue<ObservableCollection<DispatchHistory>>();}
			set { SetValue(value,()=>RaisePropertiesChanged(new string[]{nameof(RecentDispatchDate),nameof(NextPlannedDispatch) })); }
		}

        public virtual ICollection<NotificationUser> NotificationUsers { get; set; }

        public virtual ICollection<NotificationTeam> NotificationTeams { get; set; }

        #endregion

        /// <summary>
        /// New notifications start with all seven days enabled and empty attachment and target
        /// lists; DispatchHistory stays unset, so RecentDispatchDate is null.
        /// </summary>
        public Notification() : base()
        {
            DaysOfWeek = new bool[7];
            for (int i = 0; i < DaysOfWeek.Length; i++)
            {
                DaysOfWeek[i] = true;
            }
            Attachments = new ObservableCollection<NotificationAttachment>();
            Users = new ObservableCollection<NotificationTarget>();
        }
        /// <summary>
        /// A single day enables only that day, WeekendDays enables Saturday and Sunday, WorkDays
        /// enables Monday to Friday and EveryDay enables all. Any other value, including combined
        /// flags, throws.
        /// </summary>
        public void SetMaskByWeekDays(WeekDays weekDays)
        {
            switch (weekDays)
            {
                case WeekDays.Sunday:
                case WeekDays.Monday:
                case WeekDays.Tuesday:
                case WeekDays.Wednesday:
                case WeekDays.Thursday:
                case WeekDays.Friday:
                case WeekDays.Saturday:
                    SetDaysMask(false);
                    SetOneDayInDaysMask(weekDays, true);
                    break;

                case WeekDays.WeekendDays:
                    SetDaysMask(false);
                    SetOneDayInDaysMask(WeekDays.Saturday, true);
                    SetOneDayInDaysMask(WeekDays.Sunday, true);
                    break;
                case WeekDays.WorkDays:
                    SetDaysMask(true);
                    SetOneDayInDaysMask(WeekDays.Saturday, false);
                    SetOneDayInDaysMask(WeekDays.Sunday, false);
                    break;
                case WeekDays.EveryDay:
                    SetDaysMask(true);
                    break;

                default:
                    throw new InvalidEnumArgumentException();
            }
        }

        private void SetDaysMask(bool state)
        {
            // The bound is the number of DayOfWeek values, 7, which matches the mask length set in
            // the constructor.
            for (int i = 0; i < Enum.GetValues(typeof(DayOfWeek)).Length; i++)
            {
                DaysOfWeek[i] = state;
            }
        }

        private void SetOneDayInDaysMask(WeekDays devExDay, bool state)
        {
            // Maps by name, so it only works for the single-day WeekDays values whose names match
            // DayOfWeek.
            var day = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), devExDay.ToString());
            DaysOfWeek[(int)day] = state;
        }
    }

    public static class NotificationExtensions
    {
        /// <summary>
        /// Guards run in order before the per-type check: send-now, a confirmed dispatch later than
        /// the candidate, a MinValue candidate, and an hour not yet reached. For repeating types,
        /// candidates at or before ModificationDate are rejected unless they fall exactly on Hour.
        /// It also rejects a second send on a day already served at or after Hour, or on the day of
        /// creation if the notification was created after Hour.
        /// </summary>
        public static bool ShouldBeSent(this Notification notification, DateTime currentTime)
        {
            if (notification.IsToSendNow)
                return true;

            if (notification.RecentDispatchDate > currentTime) // powiadomienie już wyświetlone trochę w przyszłości
                return false;

            if (currentTime == DateTime.MinValue) //No current dispatch
                return false;

            if (notification.Hour > currentTime.TimeOfDay) //nie bylo jeszcze czasu na tę godzinę
                return false;

            if ((notification.Hour != currentTime.TimeOfDay) && currentTime <= notification.ModificationDate) //było wystąpienie historyczne
            {
                if (notification.Type != NotificationType.Once)
                    return false;
            }

            if (notification.RecentDispatchDate.HasValue)
            {
                if (notification.RecentDispatchDate.Value.Date == currentTime.Date && notification.RecentDispatchDate.Value.TimeOfDay >= notification.Hour) //został już dzisiaj wysłany
                    return false;
            }
            else if (notification.CreateDate.Date == currentTime.Date && notification.CreateDate.TimeOfDay >= notification.Hour) //utworzony dzisiaj po godzinie wysyłki
                return false;

            switch (notification.Type)
            {
                case NotificationType.Once:
                return CheckIsOnce(notification, currentTime); 

                case NotificationType.Daily:
                return CheckIsDaily(notification, currentTime);

                case NotificationType.Monthly:
                return CheckIsMonthly(notification, currentTime);

                case NotificationType.Weekly:
                return CheckIsWeekly(notification, currentTime);
            }

            return false;  //tego nie powinno się nigdy wykonać !
        }

        #region Tests

        private static bool CheckIsOnce(Notification notification, DateTime currentTime)
        {
            // Only the date part matters here; the time of day is left to the Hour guard in
            // ShouldBeSent.
            DateTime? lastSended = notification.RecentDispatchDate?.Date;

            // A null last dispatch compares as false, so a notification that was never sent passes
            // this check.
            if (lastSended >= notification.Date.Date)
                return false; //Notyfikacja została już wysłana co najmniej raz

            if (notification.Date.Date > currentTime.Date)
                return false; //Notyfikacja ma się wyświetlić w przyszłości

            return true;
        }

        private static bool CheckIsDaily(Notification notification, DateTime currentTime)
        {
            return DayBySchema(notification, currentTime);
        }


        /// <summary>
        /// The delay gate compares the values GetFirstDayOfMonth returns. With a prior dispatch,
        /// the gate is that dispatch shifted by DelayBetweenPeriods months; otherwise it is the
        /// creation date shifted by one month less.
        /// </summary>
        private static bool CheckIsMonthly(Notification notification, DateTime currentTime)
        {
            if (notification.RecentDispatchDate.HasValue)
            {
                if (notification.RecentDispatchDate.Value.AddMonths(notification.DelayBetweenPeriods).GetFirstDayOfMonth() > currentTime.GetFirstDayOfMonth())
                    return false;
            }
            else
            {  
                if (notification.CreateDate.AddMonths(notification.DelayBetweenPeriods - 1).GetFirstDayOfMonth() > currentTime.GetFirstDayOfMonth())
                    return false; //Notyfikacja ma się wyświetlić w przyszłości
            }

            if (notification.PeriodNr > 0)
            {
                // A positive PeriodNr ignores the weekday mask. Example: 15 fires only on the
                // 15th, and on any other day control reaches the final return false.
                if (notification.PeriodNr == currentTime.Day)
                    return true;
            }
            else
            {
                if (!DayBySchema(notification, currentTime))
                    return false; //notyfikacja nie ma być wyświetlona danego dnia
                switch (notification.PeriodNr)
                {
                    case -4:
                    case -3:
                    case -2:
                    case -1:
                        // Example: −2 fires on enabled days when GetWeekOfMonth returns 2.
                        return currentTime.GetWeekOfMonth() == -notification.PeriodNr;
                    case -9:
                        return IsLastWeekOfMonth(currentTime);
                    default:
                        throw new ArgumentException(string.Format("The {0}.{1} cant have value \"{2}\"!", nameof(Notification), nameof(notification.PeriodNr), notification.PeriodNr));
                }
            }

            return false;
        }

        private static bool CheckIsWeekly(Notification notification, DateTime currentTime)
        {

            if (notification.RecentDispatchDate.HasValue)
                if (notification.RecentDispatchDate.Value.AddDays(notification.DelayBetweenPeriods * 7).GetFirstDayOfWeek() > currentTime.GetFirstDayOfWeek())
                    return false;

            return DayBySchema(notification, currentTime);
        }

        private static bool DayBySchema(Notification notification, DateTime currentTime)
        {
            // Reads the mask by DayOfWeek number, so Sunday is element 0.
            return notification.DaysOfWeek[(int)currentTime.DayOfWeek];
        }
        #endregion

        #region Utils

        internal static bool IsLastWeekOfMonth(DateTime dateTime)
        {
            // DaysInMonth gives the real last day, including 29 in a leap-year February; the date
            // counts as last-week when its week number equals that day's.
            DateTime lastDayInMothDate = new DateTime(dateTime.Year, dateTime.Month, DateTime.DaysInMonth(dateTime.Year, dateTime.Month));

            return dateTime.GetWeekOfMonth() == lastDayInMothDate.GetWeekOfMonth();
        }

        #endregion
    }

}
