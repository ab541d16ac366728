/*
 * Produces yyyy-MM-dd day lists for a week or a month and looks up a day's company calendar entry
 * as a pipe-joined string that CalHelper splits back apart.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;

namespace EP.PA.Contents.TotalSchedule
{
    /// <summary>
    /// 전사일정 공통 날짜 처리
    /// </summary>
    public static class common
    {
        /// <summary>
        /// day가 속한 주의 7일 (일요일부터), yyyy-MM-dd
        /// </summary>
        public static string[] GetWeekDays(string day)
        {
            DateTime date = Convert.ToDateTime(day);
            // DayOfWeek counts from Sunday as 0, so a Wednesday (3) steps back three days to that
            // week's Sunday.
            return Days(date.AddDays(-(int)date.DayOfWeek), 7);
        }

        /// <summary>
        /// day가 속한 달의 모든 날짜 (1일부터), yyyy-MM-dd
        /// </summary>
        public static string[] GetMonthDays(string day)
        {
            DateTime date = Convert.ToDateTime(day);
            return Days(new DateTime(date.Year, date.Month, 1), DateTime.DaysInMonth(date.Year, date.Month));
        }

        private static string[] Days(DateTime first, int count)
        {
            // Invariant culture keeps the yyyy-MM-dd text independent of the thread culture.
            return Enumerable.Range(0, count).Select(i => first.AddDays(i).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>
        /// 기업달력의 그날 제목: "title|alt|color", 없으면 ""
        /// </summary>
        public static string getCompanyCalendarTitle(DataTable compCal, string day)
        {
            if (compCal == null)
                return "";

            foreach (DataRow dr in compCal.Rows)
            {
                if (Convert.ToString(dr["CAL_DATE"]) == day)
                {
                    string title = Convert.ToString(dr["CAL_DATE_TITLE"]);
                    // The first matching row wins; the title is repeated so it serves as both the
                    // display text and the alt value.
                    return string.Format("{0}|{0}|{1}", title, dr["CAL_DATE_GUBUN_COLOR"]);
                }
            }
            return "";
        }
    }
}
