/*
 * Renders one HTML table row per day, with that day's company calendar entry followed by every
 * schedule covering it in one cell.
 */
using System;
using System.Data;
using System.Text;
using System.Web;

namespace EP.PA.Contents.TotalSchedule
{
    /// <summary>
    /// 미니 캘린더 HTML
    /// </summary>
    public static class CalHelper
    {
        /// <summary>
        /// 하루에 한 줄: 기업달력 제목(색상)과 그날에 걸친 일정 [시간]제목
        /// </summary>
        public static string MakeHtml(string[] days, DataTable schedules, DataTable compCal)
        {
            StringBuilder sb = new StringBuilder();

            foreach (string iDay in days)
            {
                sb.AppendFormat("<tr><th>{0}</th>", iDay);
                sb.Append("<td>");
                // An empty result splits to one element, so only a real "title|alt|color" entry
                // passes the length check; a title containing '|' yields more parts and is
                // dropped.
                string[] arrR = common.getCompanyCalendarTitle(compCal, iDay).Split('|');
                if (arrR.Length == 3)
                {
                    sb.AppendFormat("<ul><li style=\"color:{2}\" alt=\"{1}\">{0}</li></ul>", HttpUtility.HtmlEncode(arrR[0]), HttpUtility.HtmlAttributeEncode(arrR[1]), arrR[2]);
                }
                // A multi-day schedule is listed under every day from SDATE to EDATE inclusive.
                foreach (DataRow dr in schedules.Select(string.Format("SDATE <= '{0}' AND EDATE >= '{0}'", iDay)))
                {
                    sb.AppendFormat("<ul><li>[{1}]{0}</li></ul>", HttpUtility.HtmlEncode(Convert.ToString(dr["TITLE"])), dr["SCHEDULT_STR"]);
                }
                sb.Append("</td></tr>");
            }

            return sb.ToString();
        }
    }
}
