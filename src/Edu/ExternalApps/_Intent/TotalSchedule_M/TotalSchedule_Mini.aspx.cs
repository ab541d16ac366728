/*
 * Renders a mini calendar for the signed-in user, covering the current week and the current month,
 * and writes it out as the whole response. SetDataBind works out the week and month day lists with
 * common helpers, then loads the company calendar and the user's week and month schedules through
 * ProcTrains. It passes each schedule with the company table to CalHelper.MakeHtml and merges both
 * results into a resource template. The tables are kept in fields, so MakeMMHtml only works after
 * SetDataBind has filled dtComp and dtMM.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Text;
using EP.PA.Contents.TotalSchedule;

using Dev.Common.Rules;
using Dev.Common.Services;
using Dev.Web.Base;
using Dev.Web.Common.CommonHelper;
using Dev.Web.Common.Rules;
using Dev.Web.Common.Services;
using Dev.Web.Common.Vacation;

using EP.PA.Portal.EAM;

using HR.XmlLocalization;

namespace TotalScheduleNew
{
    /// <summary>
    /// Mini Calerndar 전사일정
    /// </summary>
    public partial class TotalSchedule_Mini : DefaultWebBase
    {        
        /// <summary>
        /// Week markup, month markup and the final page markup, filled by SetDataBind.
        /// </summary>
        public string HTML_CODE_WW = string.Empty;
        public string HTML_CODE_MM = string.Empty;
        public string HTML_CODE = string.Empty;

        private DataTable dtComp = null;
        private DataTable dtMM = null;
        private DataTable dtWW = null;

        /// <summary>
        /// Markup is built on every request, but it is written only on the first load. Response.End
        /// then stops any further page processing, so the page's own markup is never rendered.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            SetDataBind();

            if (!this.Page.IsPostBack)
            {
                Response.Write(HTML_CODE);
                Response.End();
            }
        }

        #region 사원 데이터 읽어오기 및 바인딩 처리
        private void SetDataBind()
        {
            string[] arrWWDay = null;
            string[] arrMMDay = null;

            DateTime now = DateTime.Now;
            // sd is day 1 of the current month, so AddMonths(±1) always lands on day 1 of the
            // neighbouring month and is never clamped to a shorter month's end.
            DateTime sd = new DateTime(now.Year, now.Month, 1);

            string Today, PreMonth, NextMonth, ForDay, EndDay, PreDay, NextDay;
            Today = now.ToString("yyyy-MM-dd");
            PreMonth = sd.AddMonths(-1).ToString("yyyy-MM-dd");
            NextMonth = sd.AddMonths(1).ToString("yyyy-MM-dd");

            ForDay = ""; EndDay = ""; PreDay = ""; NextDay = "";

            arrWWDay = common.GetWeekDays(Today);
            arrMMDay = common.GetMonthDays(Today);

            // ForDay is the day before the first week entry and EndDay is the day after the
            // seventh. This needs arrWWDay to hold at least seven strings that Convert.ToDateTime
            // can parse.
            ForDay = Convert.ToDateTime(arrWWDay[0]).AddDays(-1).ToString("yyyy-MM-dd");
            EndDay = Convert.ToDateTime(arrWWDay[6]).AddDays(1).ToString("yyyy-MM-dd");

            PreDay = PreMonth;
            NextDay = NextMonth;

            try
            {
                // ProcTrains is disposed once the three tables are loaded. The company calendar
                // year is taken from the "yyyy" prefix of Today.
                using (ProcTrains train = new ProcTrains())
                {
                    //기업달력(기격달력 칼라)
                    dtComp = train.listCompCal(_userInfo.CompCode, Convert.ToInt32(Today.Substring(0, 4)));
                    
                    //주일정보
                    dtWW = train.listMiniSchedule("W", arrWWDay[0], _userInfo.EmailAlias, _userInfo.UserLanguage);
                     //월일정보
                    dtMM = train.listMiniSchedule("M", arrMMDay[0], _userInfo.EmailAlias, _userInfo.UserLanguage);
                }

                HTML_CODE_MM = CalHelper.MakeHtml(arrMMDay, dtMM, dtComp);
                HTML_CODE_WW = CalHelper.MakeHtml(arrWWDay, dtWW, dtComp);
            }
            finally
            {
            }
            // Slots 0 and 2 get empty strings, 1 the week markup, 3 the month markup and 4–7 the
            // navigation dates. Any literal brace in the template must be doubled or Format
            // throws.
            HTML_CODE = string.Format(TotalScheduleNew.Properties.Resources.TotalSchedule_Mini, "", HTML_CODE_WW, "", HTML_CODE_MM, ForDay, EndDay, PreDay, NextDay);

        }

        /// <summary>
        /// Call MM Block
        /// </summary>
        public void MakeMMHtml(string[] pArrDays)
        {
            // For each day it starts a row with the day as header, adds the company calendar entry
            // if there is one, then adds each dtMM schedule whose SDATE–EDATE range covers that
            // day.
            StringBuilder sb = new StringBuilder();

            string strHoliVacaChkTitle = string.Empty;
            string strHoliVacaChk = string.Empty;
            string[] arrR;

            foreach (string iDay in pArrDays)
            {
                sb.AppendFormat("<tr><th>{0}</th>", iDay);
                sb.Append("<td>");
                    strHoliVacaChkTitle = common.getCompanyCalendarTitle(dtComp, iDay);
                    if (strHoliVacaChkTitle != "")
                    {
                        // The company calendar title must have at least three '|'-separated parts:
                        // text, alt text and colour. Fewer parts throw IndexOutOfRangeException.
                        arrR = strHoliVacaChkTitle.Split('|');

                        sb.Append(string.Format("<ul><li style=\"color:{2}\" alt=\"{1}\">{0}</li></ul>", arrR[0], arrR[1], arrR[2]));
                    }
                    DataRow[] drR = dtMM.Select(string.Format("SDATE <= {0} AND EDATE >= {0}", iDay));
                    foreach (DataRow dr in drR)
                    {
                        sb.Append("<ul>");
                        sb.Append("<li>");
                            // The schedule type string is shown in brackets ahead of the title.
                            sb.AppendFormat("[{1}]{0}", Convert.ToString(dr["Title"]), Convert.ToString(dr["SCHEDULT_STR"]));
                        sb.Append("</li>");
                        sb.Append("</ul>");
                    }
                    sb.Append("</td>");
                sb.Append("</tr>");
            }
        }
        #endregion
    }
}
