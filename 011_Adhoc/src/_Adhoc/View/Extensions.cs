/*
 * Extension helpers that turn a DateTime into Polish period labels for half-years, quarters and
 * months, plus a RemoveAll for ObservableCollection. The methods share no state and can be called
 * in any order.
 */
using System;
using System.Collections.ObjectModel;

namespace Weldemex.BI.Adhoc.View
{
    public static class Extensions
    {
        /// <summary>
        /// Months 1 to 6 give the first-half label and months 7 to 12 give the second.
        /// </summary>
        public static string GetHalfYear(this DateTime dateTime) => dateTime.Month <= 6 ? "1 półrocze" : "2 półrocze";
        /// <summary>
        /// The nested checks pick the quarter from the month. For example, May (month 5) fails the
        /// &lt;= 3 test and passes the &lt;= 6 test, so it gives "2 kwartał".
        /// </summary>
        public static string GetQuarter(this DateTime dateTime) => dateTime.Month <= 3 ? "1 kwartał" : dateTime.Month <= 6 ? "2 kwartał" : dateTime.Month <= 9 ? "3 kwartał" : "4 kwartał";
        /// <summary>
        /// The two-digit prefix makes the labels sort by month order when sorted as text, so "02
        /// luty" comes before "10 październik".
        /// </summary>
        public static string GetMonthName(this DateTime dateTime)
        {
            switch (dateTime.Month)
            {
                case 1:
                    return "01 styczeń";
                case 2:
                    return "02 luty";
                case 3:
                    return "03 marzec";
                case 4:
                    return "04 kwiecień";
                case 5:
                    return "05 maj";
                case 6:
                    return "06 czerwiec";
                case 7:
                    return "07 lipiec";
                case 8:
                    return "08 sierpień";
                case 9:
                    return "09 wrzesień";
                case 10:
                    return "10 październik";
                case 11:
                    return "11 listopad";
                case 12:
                    return "12 grudzień";
                default:
                    return "";
            }
        }
        /// <summary>
        /// Walks from the last index down to zero and tests each element once with func. Each match
        /// is removed separately, so the collection raises one change notification per removal.
        /// </summary>
        public static void RemoveAll<T>(this ObservableCollection<T> collection, Func<T, bool> func)
        {
            if (collection.Count > 0)
            {
                for (int i = collection.Count - 1; i >= 0; i--)
                {

                    if (func(collection[i]))
                        collection.Remove(collection[i]);
                }   
            }
        }
    }


}
