/*
 * Turns nullable dates into day, month and year text with English month names, either full or
 * three letters long. Date formats one value, and Dates joins a range so that a shared month or
 * year is written only once. Both return an empty string when any input is null.
 */
using System;

namespace LanroZo.Json
{
    internal class DateFormatter
    {
        #region Private Fields

        static string[] monthNames = { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };
        static string[] shortMonthNames = { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };

        #endregion

        #region Public Methods

        /// <summary>
        /// Formats date in universal format. Example 5 January 2018
        /// </summary>
        /// <param name="d"></param>
        /// <param name="shortMonth">Use short month names or full month names</param>
        /// <returns></returns>
        public static string Date(DateTime? d, bool shortMonth = false)
        {
            if (d.HasValue)
            {
                // Month runs from 1 to 12, so the lookup subtracts one; this local array hides the
                // static field of the same name.
                var monthNames = shortMonth ? shortMonthNames : DateFormatter.monthNames;

                return d.Value.Day + " " + monthNames[d.Value.Month - 1] + " " + d.Value.Year;
            }
            else
                return "";
        }

        /// <summary>
        /// Format start and end dates in universal format. Example 1 - 25 January 2018
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="shortMonth"></param>
        /// <returns></returns>
        public static string Dates(DateTime? start, DateTime? end, bool shortMonth = false)
        {
            // A range that crosses years keeps a year on each end, as in 30 December 2017 - 2
            // January 2018.
            if (start.HasValue && end.HasValue)
            {
                var monthNames = shortMonth ? shortMonthNames : DateFormatter.monthNames;

                string res = "";
                // Only the Date parts are compared, so two times on the same day print as one
                // date, such as 5 January 2018.
                if (start.Value.Date.CompareTo(end.Value.Date) == 0)
                    res = start.Value.Day + " " + monthNames[start.Value.Month - 1] + " " + start.Value.Year;
                else if (start.Value.Year == end.Value.Year)
                {
                    // The same month gives 1 - 25 January 2018, and different months give 30
                    // January - 2 February 2018.
                    if (start.Value.Month == end.Value.Month)
                        res = start.Value.Day + " - " + end.Value.Day + " " + monthNames[start.Value.Month - 1] + " " + start.Value.Year;
                    else
                        res = start.Value.Day + " " + monthNames[start.Value.Month - 1] + " - " + end.Value.Day + " " + monthNames[end.Value.Month - 1] + " " + start.Value.Year;
                }
                else
                    res = start.Value.Day + " " + monthNames[start.Value.Month - 1] + " " + start.Value.Year + " - " + end.Value.Day + " " + monthNames[end.Value.Month - 1] + " " + end.Value.Year;

                return res;
            }
            else
                return "";
        }

        #endregion
    }
}
