/*
 * Answers AJAX calls from a schedule calendar page as an ASP.NET IHttpHandler. ProcessRequest
 * builds a LoginCookieHelper over the shared _userInfo and then checks IsLogin. For a logged-in
 * user it picks one handler from the "mode" parameter. Each handler reads its inputs through GRV,
 * calls ProcTrains data methods (and ShareHelper or ProcUser), writes a JSON string or a
 * serialized list or DataSet, and ends the response. Insert and update both end in InsShareList,
 * which records share targets and can send notice mail through SendMail. The detail view adds
 * display and permission columns to the fetched DataSet before it is serialized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text;
using System.Globalization;

using System.Data;

using EP.PA.Contents.TotalSchedule;
using Dev.Web.Base;
using Dev.Web.Common;
using Dev.Web.Localization;
using System.Web.Script.Serialization;
using EP.PA.Portal.EAM;


namespace TotalScheduleNew
{
    /// <summary>
    /// IsReusable returns false, so ASP.NET makes a new instance for each request and the instance
    /// fields _userInfo and ResMsg are never shared between requests.
    /// </summary>
    public class AjaxHandler : IHttpHandler
    {
        /// <summary>
        /// Used only by the List&lt;MyDateList&gt; overload of WriteJsonIframeSafe; the DataSet
        /// overload uses JsonSerializer instead.
        /// </summary>
        private readonly JavaScriptSerializer js = new JavaScriptSerializer();
        /// <summary>
        /// Identity that every handler reads: EmailAlias as owner or writer, DeptCode, CompCode,
        /// UUID for share lists, UserRoleList for rights and IsNative for the language choice.
        /// </summary>
        public WebUserInfo _userInfo = new WebUserInfo();
        /// <summary>
        /// Assigned at the start of ProcessRequest from the current culture; setRepeatType and
        /// SendMail read it, so they work only after that assignment.
        /// </summary>
        public LocalRes ResMsg;

        /// <summary>
        /// Only logged-in users reach a handler; an anonymous request or an unknown mode gets an
        /// empty text/html response.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            // The helper is built over _userInfo before IsLogin is read below; the variable itself
            // is not used again.
            LoginCookieHelper camHelper = new LoginCookieHelper(this._userInfo);
            ResMsg = new LocalRes(CultureInfo.CurrentCulture.Name);
            /* 응답 유형 */
            context.Response.ContentType = "text/html";

            /*
            * 요청 매개변수
            */
            string mode = context.Request["mode"];

            /*
            * 처리 이벤트
            */
            if (_userInfo.IsLogin)
            {  

                // Each handler writes its own body and calls Response.End, so nothing runs after
                // the chosen case.
                switch (mode)
                {
                    case "mini":
                        GetTotalScheduleMini(context);
                        break;
                    // "ww" and "mm" share one handler, which does not read mode again; the visible
                    // range comes from the start and end parameters.
                    case "ww":
                    case "mm":
                        GetTotalSchedule(context);
                        break;
                    case "view":
                        GetTotalScheduleByDetail(context);
                        break;
                    case "ShareUserList":
                        ShareUserList(context);
                        break;
                    case "SharedUserList":
                        SharedUserList(context);
                        break;
                    case "shareins":
                        MyScheduleShareIns(context);
                        break;
                    case "sharedel":
                        MyScheduleShareDel(context);
                        break;
                    case "shareappr":
                        SharedUserApprove(context);
                        break;
                    case "reshareNotify":
                        MyScheduleShareNotify(context);
                        break;
                    case "scheduleMove":
                        MyScheduleMoveDate(context);
                        break;
                    case "schins":
                        InsSchedule(context);
                        break;
                    case "schmod":
                        ModSchedule(context);
                        break;
                    case "schdel":
                        DelTotalSchedule(context);
                        break;
                    default:
                        break;
                }
            }
        }

        #region 미니 캘린더 관련

        /// <summary>
        /// 미니 캘린더 가져오기
        /// </summary>
        /// <param name="context"></param>
        private void GetTotalScheduleMini(HttpContext context)
        {
            DataTable dtCal = null;
            DataTable dtSche = null;
            // The first four characters of dt are parsed as the year for listCompCal, so dt must
            // start with a four-digit year; a shorter or non-numeric value throws and the reply
            // carries "false".
            string currentDate = GRV("dt");
            string[] solarCalendar = null;
            string code = "false";
            // Braces are doubled for string.Format; the "msg" field holds the "true"/"false" flag,
            // html the rendered calendar, and prev/next the dates used for paging.
            string jsonData = "{{\"msg\":\"{0}\", \"html\":\"{1}\", \"prev\":\"{2}\", \"next\":\"{3}\"}}";
            string html = string.Empty;
            string prePage = string.Empty;
            string nextPage = string.Empty;

            try
            {
                // A type other than "ww" or "mm" skips both branches, so solarCalendar, dtSche and
                // dtCal are still null when passed to CalHelper.MakeHtml.
                if (GRV("type") == "ww")
                {
                    // Index 0 of the returned array is the first shown day, used for the query and
                    // the previous link; index 6 is the last day, used for the next link.
                    solarCalendar = common.GetWeekDays(GRV("dt"));

                    using (ProcTrains trainLib = new ProcTrains())
                    {
                        dtCal = trainLib.listCompCal(this._userInfo.CompCode, System.Convert.ToInt32(currentDate.Substring(0, 4)));
                        dtSche = trainLib.listMiniSchedule("W", solarCalendar[0], this._userInfo.EmailAlias, this._userInfo.UserLanguage);
                    }

                    // For a week whose index 0 is day D, prev is D minus one day and next is the
                    // day after index 6, so each click moves exactly one week.
                    prePage = Convert.ToDateTime(solarCalendar[0]).AddDays(-1).ToString("yyyy-MM-dd");
                    nextPage = Convert.ToDateTime(solarCalendar[6]).AddDays(1).ToString("yyyy-MM-dd");
                }
                else if (GRV("type") == "mm")
                {
                    solarCalendar = common.GetMonthDays(GRV("dt"));

                    using (ProcTrains trainLib = new ProcTrains())
                    {
                        dtCal = trainLib.listCompCal(this._userInfo.CompCode, System.Convert.ToInt32(currentDate.Substring(0, 4)));
                        dtSche = trainLib.listMiniSchedule("M", solarCalendar[0], this._userInfo.EmailAlias, this._userInfo.UserLanguage);
                    }

                    DateTime dateVal = Convert.ToDateTime(GRV("dt"));
                    // Pinning to day 1 keeps the paging stable: on the 31st, AddMonths alone would
                    // clamp to 30 or 28, but from day 1 prev and next are always the first days of
                    // the adjacent months.
                    DateTime displayDate = new DateTime(dateVal.Year, dateVal.Month, 1);

                    prePage = displayDate.AddMonths(-1).ToString("yyyy-MM-dd");
                    nextPage = displayDate.AddMonths(1).ToString("yyyy-MM-dd");
                }

                // Set before MakeHtml, so if rendering throws, the catch turns it back to "false"
                // and html stays empty.
                code = "true";
                html = CalHelper.MakeHtml(solarCalendar, dtSche, dtCal);
            }
            catch
            {
                code = "false";
            }

            // Double quotes in the HTML are backslash-escaped so attribute quotes do not end the
            // JSON string value.
            context.Response.Write(string.Format(jsonData, code, html.Replace("\"", "\\\""), prePage, nextPage));
            context.Response.End();
        }
        #endregion

        #region 일정 삭제
        private void DelTotalSchedule(HttpContext context)
        {
            // The "suc" field carries "true"/"false" and "msg" a fixed Korean message.
            string jsonData = "{{\"suc\":\"{0}\", \"msg\":\"{1}\"}}";
            string seq = GRV("p1");
            bool rslt = false;
            string code = "false";
            string returnJson = string.Empty;
            string msg = string.Empty;
            try
            {
                using (ProcTrains trains = new ProcTrains())
                {
                    // Deletes the row named by p1 for the current user, with the third argument
                    // fixed at "0"; a false result leaves code "false" and msg empty.
                    rslt = trains.delSchedule(seq, this._userInfo.EmailAlias, "0");
                }

                if (rslt)
                {
                    code = "true";
                    msg = "삭제 하였습니다.";
                }
            }
            catch
            {
                code = "false";
                msg = "삭제 문제가 발생하였습니다.";
            }

            returnJson = string.Format(jsonData, code, msg);

            context.Response.Write(returnJson);
            context.Response.End();
        }

        #endregion

        #region 일정 변경, 조회
        private void ModSchedule(HttpContext context)
        {
            string jsonData = "{{\"msg\":\"{0}\"}}";
            string returnJson = string.Empty;
            string msg = string.Empty;
            bool rslt = false;
            // Slots follow the same layout as InsSchedule so the same indices feed InsShareList;
            // slot 0 (writer) and 18 (department) come from _userInfo, not from the request.
            string[] pList = new string[24];

            pList[0] = this._userInfo.EmailAlias;
            pList[1] = GRV("p1"); //schedulecategory
            pList[2] = GRV("p2"); //write_date
            pList[3] = GRV("p3"); //schedule_type
            // Here p4, p5, p6 and p20 are URL-decoded through GRV's flag, whereas InsSchedule
            // decodes only p20.
            pList[4] = GRV("p4", true); //,schedule_color
            pList[5] = GRV("p5", true); //holiday_type
            pList[6] = GRV("p6", true); //location
            pList[7] = GRV("p7"); //titile
            pList[8] = GRV("p8"); //contents
            pList[9] = GRV("p9"); //start_date
            pList[10] = GRV("p10"); //end_date
            pList[11] = GRV("p11"); //all_day
            pList[12] = GRV("p12"); //repeat_type
            pList[13] = GRV("p13"); //repeat_value
            pList[14] = GRV("p14"); //schedule_expire
            pList[15] = GRV("p15"); //email_Alert
            pList[16] = GRV("p16"); //remind
            pList[18] = this._userInfo.DeptCode; // dept_code
            pList[19] = GRV("p19"); //url
            pList[20] = GRV("p20", true); //shareurl
            pList[21] = GRV("p21"); //free_share_yn
            pList[22] = GRV("p22"); //share_yn
            pList[23] = GRV("p23");
            string seq = GRV("seq");

            int isAlldayNum = 0;
            if (pList[17] == "Y")
            {
                isAlldayNum = 1;
            }

            try
            {
                using (ProcTrains procTrain = new ProcTrains())
                {
                    // Convert.ToInt32 on p3, p13 and p14 throws on empty or non-numeric text; the
                    // catch then reports "false" and nothing is updated.
                    rslt = procTrain.modSchedule(seq, pList[0], pList[1], pList[2], Convert.ToInt32(pList[3]),
                                                            pList[4], pList[5], pList[6],
                                                            pList[7], pList[8], pList[9], pList[10],
                                                            pList[11], pList[12], Convert.ToInt32(pList[13]),
                                                            Convert.ToInt32(pList[14]), pList[15], pList[16],
                                                            pList[18], pList[19]);
                }

                if (rslt)
                {
                    msg = "true";

                    // After a successful update, the old share rows for seq are deleted and then
                    // rebuilt from the request, so the sent share list replaces the stored one.
                    // Deleting after the rebuild would wipe the new rows.
                    using (ProcTrains procTrain = new ProcTrains())
                    {
                        procTrain.delShareSchedule(seq);

                    }

                    InsShareList(seq, pList[19], pList[9], pList[20], pList[11],pList[21],pList[22],pList[23]);
                }
            }
            catch
            {
                msg = "false";
            }

            returnJson = string.Format(jsonData, msg);

            context.Response.Write(returnJson);
            context.Response.End();
        }

        #endregion

        #region 일정 입력
        private void InsSchedule(HttpContext context)
        {
            string jsonData = "{{\"msg\":\"{0}\"}}";
            string returnJson = string.Empty;
            string msg = string.Empty;
            bool rslt = false;
            // Filled by insSchedule through ref with the key of the new row, which InsShareList
            // needs to attach shares.
            string seq = null;

            string[] pList = new string[25];

            pList[0] = this._userInfo.EmailAlias;
            pList[1] = GRV("p1"); //schedulecategory
            pList[2] = GRV("p2"); //write_date
            pList[3] = GRV("p3"); //schedule_type
            pList[4] = GRV("p4"); //,schedule_color
            pList[5] = GRV("p5"); //holiday_type
            pList[6] = GRV("p6"); //location
            pList[7] = GRV("p7"); //titile
            pList[8] = GRV("p8"); //contents
            pList[9] = GRV("p9"); //start_date
            pList[10] = GRV("p10");//end_date
            pList[11] = GRV("p11"); //all_day
            pList[12] = GRV("p12"); //repeat_type
            pList[13] = GRV("p13"); //repeat_value
            pList[14] = GRV("p14"); //schedule_expire
            pList[15] = GRV("p15"); //email_Alert
            pList[16] = GRV("p16"); //remind
            pList[17] = GRV("p17"); //all day
            pList[18] = this._userInfo.DeptCode; // dept_code
            pList[19] = GRV("p19");
            // The share list arrives URL-encoded because its '|' and ';' separators are part of
            // the value.
            pList[20] = HttpUtility.UrlDecode(GRV("p20")); //share_list
            pList[21] = GRV("p21");
            pList[22] = GRV("p22");
            pList[23] = GRV("p23");

            int isAlldayNum = 0;
            // Only the exact text "Y" in p17 sets the all-day argument to 1; anything else,
            // including a missing value, gives 0.
            if (pList[17] == "Y")
            {
                isAlldayNum = 1;
            }

            try
            {
                using (ProcTrains procTrain = new ProcTrains())
                {
                    // The same numeric conversions as in ModSchedule apply; a bad p3, p13 or p14
                    // throws before any row is written.
                    rslt = procTrain.insSchedule(pList[0], pList[1], pList[2], Convert.ToInt32(pList[3]),
                                                            pList[4], pList[5], pList[6],
                                                            pList[7], pList[8], pList[9], pList[10],
                                                            pList[11], pList[12], Convert.ToInt32(pList[13]),
                                                            Convert.ToInt32(pList[14]), ref seq, pList[15], pList[16],
                                                            isAlldayNum, pList[18], pList[19]);
                }

                if (rslt)
                {
                    msg = "true";

                    // Runs only after a successful insert. An exception while sharing or mailing
                    // falls into the catch below and reports "false", even though insSchedule
                    // already returned true.
                    InsShareList(seq, pList[19], pList[9], pList[20], pList[11],pList[21],pList[22],pList[23]);
                }
            }
            catch
            {
                msg = "false";
            }

            returnJson = string.Format(jsonData, msg);

            context.Response.Write(returnJson);
            context.Response.End();
        }

        #endregion
        #region 공유 등록
        /// <summary>
        /// pShareList holds entries split by '|', each with fields split by ';' and led by a type.
        /// For "U", field 1 is the alias and field 2 the code. For "O", field 3 is the department
        /// code, 4 the alias and 6 the sub-department flag. For "P", field 1 is the alias and field
        /// 2 the code. Mail recipients are gathered in aryTemp while the entries are stored.
        /// </summary>
        private Boolean InsShareList(string pSeq, string pFreeShareYN, string pShareYN, string pShareList, string pCategoryType, string pDeptShareYN, string pSendEmailYN,string pIsSubDept)
        {
            Boolean rslt = false;
            ArrayList aryTemp = new ArrayList();
            string shareTmp = string.Empty;

            StringBuilder stb = new StringBuilder(pShareList);


            // Work happens only when free sharing is "N" and the share flag is not "0", or when
            // department sharing is "Y"; otherwise nothing is stored and no mail is sent.
            if ((pFreeShareYN == "N" && pShareYN != "0") || pDeptShareYN.Equals("Y"))
            {
                if (pDeptShareYN == "Y")
                {
                    // Returns an empty string when the lookup fails or finds no row.
                    string deptShareCode = GetDeptShareCode();

                    // With no other targets, the list becomes just the department code plus the
                    // sub-department flag; for example code K with pIsSubDept "Y" gives "K;1".
                    if (pShareList == "")
                    {
                        if (pIsSubDept == "Y")
                            deptShareCode += ";1";
                        else
                            deptShareCode += ";0";

                        pShareList = deptShareCode;
                    }
                    else
                    {
                        // When the code is already in the list, its old flag is swapped. For
                        // "A|K;0|B" with pIsSubDept "Y", Remove deletes the 4 characters "K;0|"...
                        // more exactly the code plus two more characters, "K;0", and Insert puts
                        // "K;1" in the same place, giving "A|K;1|B".
                        int i = pShareList.IndexOf(deptShareCode);
                        if (i > -1)
                        {
                            stb.Remove(i, deptShareCode.Length + 2);//C; length == 2;
                            if (pIsSubDept == "Y")
                                deptShareCode += ";1";
                            else
                                deptShareCode += ";0";
                            stb.Insert(i, deptShareCode);
                            pShareList = stb.ToString();
                        }
                    }
                }

                // Entries are parsed only when the list is non-empty and has a ';' after its first
                // character.
                if ((pShareList != "") && (pShareList.IndexOf(';') > 0))
                {
                    string[] aryList;

                    aryList = pShareList.Split('|');

                    for (int i = 0; i < aryList.Length; i++)
                    {
                        shareTmp = aryList[i];
                        // Empty segments, such as the one after a trailing '|', are skipped.
                        if (!shareTmp.Equals(""))
                        {
                            string categoryTypeCode = string.Empty;
                            string categoryCode = string.Empty;
                            string subDeptYN = string.Empty;
                            string emailAlias = string.Empty;

                            // Index access assumes enough fields: "U" and "P" need 3 and "O" needs
                            // 7. A shorter entry throws IndexOutOfRangeException, which reaches
                            // the caller's catch.
                            string[] aryListTmp = shareTmp.Split(';');

                            if (aryListTmp[0] != "")
                            {
                                switch (aryListTmp[0])
                                {
                                    // For a user entry, field 2 (the category code), not field 1,
                                    // is what gets added to the mail recipients.
                                    case "U":
                                        categoryTypeCode = "0";
                                        categoryCode = aryListTmp[2]; 
                                        subDeptYN = "0";
                                        emailAlias = aryListTmp[1];
                                        aryTemp.Add(aryListTmp[2]);
                                        break;
                                    case "O":
                                        categoryTypeCode = "2";
                                        categoryCode = aryListTmp[3];
                                        emailAlias = aryListTmp[4];
                                        subDeptYN = aryListTmp[6];

                                        ProcUser procUser = new ProcUser();
                                        // The sub-department flag maps "0" to "N" and any other
                                        // value to "Y". Each member row's EMAIL_ALIAS is added to
                                        // the mail recipients, so one department entry can mail
                                        // many people.
                                        DataTable dtMemberList = procUser.listPhoneManage(aryListTmp[3], "2",
                                            aryListTmp[6].Equals("0") ? "N" : "Y",
                                            "");
                                        if (dtMemberList != null && dtMemberList.Rows.Count > 0)
                                        {
                                            for (int u = 0; u < dtMemberList.Rows.Count; u++)
                                            {
                                                aryTemp.Add(dtMemberList.Rows[u]["EMAIL_ALIAS"].ToString());
                                            }
                                        }

                                        break;
                                    // A "P" entry is stored but adds no mail recipient.
                                    case "P":
                                        categoryTypeCode = "3";
                                        categoryCode = aryListTmp[2];
                                        subDeptYN = "0";
                                        emailAlias = aryListTmp[1];
                                        break;
                                    default:
                                        break;
                                }
                            }

                            // Every non-empty entry gets a share row, including types that match
                            // no case, which are stored with empty type, code and alias. The raw
                            // entry text is passed as loginUser.
                            string scheduleCategoryType = pCategoryType;
                            string loginUser = shareTmp;
                            using (ProcTrains procTrains = new ProcTrains())
                            {
                                procTrains.insShareSchedule(categoryTypeCode, pSeq, categoryCode, scheduleCategoryType, subDeptYN, emailAlias,
                                                               loginUser);
                            }
                        }//if(!shareTmp.Equals(""))
                    }//for
                }     

                // Recipients from all entries are joined with ';' into one target string, so one
                // mail goes to everyone collected.
                if (pSendEmailYN.Equals("Y"))
                {
                    SendMail(string.Join(";",aryTemp.ToArray()));
                }
            }

            return rslt;
        }

        /// <summary>
        /// Reads the first cell of the first row that getDeptShareCode returns for the current
        /// user's department.
        /// </summary>
        private string GetDeptShareCode()
        {
            string rslt = string.Empty;

            DataTable temp = null;

            try
            {
                using (ProcTrains procTrains = new ProcTrains())
                {
                    temp = procTrains.getDeptShareCode(_userInfo.DeptCode);
                }

                if(WebUtilMethod.IsValidDt(temp))
                {
                    rslt = Convert.ToString(temp.Rows[0][0]);
                }
            }
            catch
            {
                // Swallowing errors here lets InsShareList continue with an empty code instead of
                // failing the whole save.
                rslt = "";
            }

            return rslt;
        }
        #endregion

        #region 일정 이동
        /// <summary>
        /// 날짜를 이동한다
        /// </summary>
        /// <param name="context"></param>
        private void MyScheduleMoveDate(HttpContext context)
        {
            // The "data" field is always the empty object "{}"; only rst and msg vary.
            string jsonData = "{{\"rst\":\"{0}\", \"data\": {1}, \"msg\":\"{2}\"}}";
            string seq = GRV("p1");
            string chng_dt = GRV("p2");
            string data = "{}";

            string msg = string.Empty;
            string code = string.Empty;

            try
            {
                using (ProcTrains procSche = new ProcTrains())
                {
                    // p2 is the new date and p1 the schedule key, with the current user's alias as
                    // the owner check. A false result gives "false" with an empty msg; msg is set
                    // only when an exception occurs.
                    bool rst = procSche.MoveSchedule(chng_dt, seq, this._userInfo.EmailAlias);
                    if (rst)
                        code = "true";
                    else
                        code = "false";
                }
            }
            catch
            {
                code = "false";
                msg = "문제가 발생하였습니다.";
            }

            jsonData = string.Format(jsonData, code, data, msg);
            context.Response.Write(jsonData);
            context.Response.End();
        }

        #endregion

        #region 통합일정 조회방법 설정
        /// <summary>
        ///  공유자 승인
        /// </summary>
        /// <param name="context"></param>
        private void SharedUserApprove(HttpContext context)
        {
            string jsonData = "{{\"rst\":\"{0}\", \"data\": {1}, \"msg\":\"{2}\"}}";
            bool approved = true;
            string rst = string.Empty;
            string data = "{}";
            string msg = string.Empty;
            string email = GRV("p1");

            try
            {
                using (ProcTrains proc = new ProcTrains())
                {
                    // p1 names the share partner to approve; the initial true is always
                    // overwritten.
                    approved = proc.approveShareUser(email);
                }

                if (approved)
                {
                    rst = "true";
                    msg = "승인하였습니다.";
                }
                else
                {
                    rst = "false";
                    msg = "승인중 문제가 발생하였습니다.";
                }
            }
            catch
            {
                rst = "false";
                msg = "승인중 문제가 발생하였습니다.";
            }

            // The shared-user list is reloaded with arguments 1 and 5 outside the try, so its
            // errors are not caught here. When it is empty, msg is replaced by the localized
            // "none" text while rst keeps its value.
            DataTable dtResult = ShareHelper.MakeSharedUserList(this._userInfo.UUID, 1, 5);
            if (WebUtilMethod.IsValidDt(dtResult))
            {
                data = JsonSerializer.GetJSONString(dtResult);
            }
            else
                msg = new LocalRes(CultureInfo.CurrentCulture.Name).lng_msg_none_shared_user;

            jsonData = string.Format(jsonData, rst, data, msg);

            context.Response.Write(jsonData);
            context.Response.End();
        }
        /// <summary>
        /// 통합일정 조회방법 입력
        /// 공유할 사람 등록
        /// </summary>
        /// <param name="context"></param>
        private void MyScheduleShareIns(HttpContext context)
        {
            string jsonData = "{{\"rst\":\"{0}\", \"data\": {1} , \"msg\":\"{2}\"}}";
            bool rst = true;
            string code = string.Empty;
            string data = "{}";
            string msg = string.Empty;
            // p1 holds targets split by ';', each with three comma fields: field 1 is mailed and
            // field 2 is passed to insShareUser. For "a,b,c;d,e,f" the keys c and f are inserted
            // and mail goes to "b;e;". Entries with any other field count are ignored.
            string email = GRV("p1");
            string sendEmail = string.Empty;

            try
            {
                using (ProcTrains proc = new ProcTrains())
                {
                    String[] shareTargets, targetFields;
                    shareTargets = email.Split(';');
                    foreach (string emailTmp in shareTargets)
                    {
                        targetFields = emailTmp.Split(',');
                        if (targetFields.Length == 3)
                        {
                            // Once one insert fails, rst stays false and the rest are skipped
                            // without being tried; no mail is sent at all.
                            rst = (rst) ? proc.insShareUser(this._userInfo.UUID, targetFields[2]) : false;
                            if (rst)
                            {
                                sendEmail = sendEmail + targetFields[1] + ";";
                            }
                        }
                    }
                }

                // With no three-field entry, rst stays true and the reply reports success.
                if (rst)
                {
                    code = "true";
                    msg = "저장 하였습니다.";
                    // SendMail runs inside the try, so a mail failure reports "false" even though
                    // the share rows were already inserted.
                    SendMail(sendEmail);
                }
                else
                {
                    code = "false";
                    msg = "저장중 문제가 발생하였습니다.";
                }
            }
            catch
            {
                code = "false";
                msg = "저장중 문제가 발생하였습니다.";
            }

            DataTable dtResult = ShareHelper.MakeShareUserList(this._userInfo.UUID, 1, 5);
            if (WebUtilMethod.IsValidDt(dtResult))
            {
                data = JsonSerializer.GetJSONString(dtResult);
            }
            else
                msg = new LocalRes(CultureInfo.CurrentCulture.Name).lng_msg_none_shared_user;

            jsonData = string.Format(jsonData, code, data, msg);

            context.Response.Write(jsonData);
            context.Response.End();
        }
        /// <summary>
        /// 통합일정 조회방법 재발송
        /// </summary>
        /// <param name="context"></param>
        private void MyScheduleShareNotify(HttpContext context)
        {
            string jsonData = "{{\"rst\":\"{0}\", \"data\": {1} , \"msg\":\"{2}\"}}";
            string code = string.Empty;
            string data = "{}";
            string msg = string.Empty;
            // p1 is passed as-is as the recipient string, so the caller must supply the
            // ';'-separated addresses.
            string sendEmail = GRV("p1");

            try
            {
                // Success is set before sending; an exception from SendMail switches it to "false"
                // with the send-failure message.
                code = "true";
                msg = "재발송 하였습니다.";
                SendMail(sendEmail);
            }
            catch
            {
                code = "false";
                msg = "발송중 문제가 발생하였습니다.";
            }

            DataTable dtResult = ShareHelper.MakeShareUserList(this._userInfo.UUID, 1, 5);
            if (WebUtilMethod.IsValidDt(dtResult))
            {
                data = JsonSerializer.GetJSONString(dtResult);
            }
            else
                msg = new LocalRes(CultureInfo.CurrentCulture.Name).lng_msg_none_shared_user;

            jsonData = string.Format(jsonData, code, data, msg);

            context.Response.Write(jsonData);
            context.Response.End();
        }
        /// <summary>
        /// 통합일정 조회방법 삭제
        /// </summary>
        /// <param name="context"></param>
        private void MyScheduleShareDel(HttpContext context)
        {
            string jsonData = "{{\"rst\":\"{0}\", \"data\": {1} , \"msg\":\"{2}\"}}";
            bool rst = true;
            string code = string.Empty;
            string data = "{}";
            string msg = string.Empty;
            string email_alias = GRV("p1");
            // p2 picks which list the reply carries: "SharedUserList" reloads the shared-user
            // list, and any other value reloads the share-user list, so the caller's current view
            // can refresh.
            string type = GRV("p2");

            try
            {
                using (ProcTrains proc = new ProcTrains())
                {
                    // Removes the share by the alias in p1 alone; the current user is not passed.
                    rst = proc.delShareUser(email_alias);
                }

                if (rst)
                {
                    code = "true";
                    msg = "삭제하였습니다.";
                }
                else
                {
                    code = "false";
                    msg = "저장중 문제가 발생하였습니다.";
                }
            }
            catch
            {
                code = "false";
                msg = "저장중 문제가 발생하였습니다.";
            }

            if (type == "SharedUserList")
            {
                DataTable dtResult = ShareHelper.MakeSharedUserList(this._userInfo.UUID, 1, 5);
                if (WebUtilMethod.IsValidDt(dtResult))
                {
                    data = JsonSerializer.GetJSONString(dtResult);
                }
                else
                    msg = new LocalRes(CultureInfo.CurrentCulture.Name).lng_msg_none_shared_user;
            }
            else
            {
                DataTable dtResult = ShareHelper.MakeShareUserList(this._userInfo.UUID, 1, 5);
                if (WebUtilMethod.IsValidDt(dtResult))
                {
                    data = JsonSerializer.GetJSONString(dtResult);
                }
                else
                    msg = new LocalRes(CultureInfo.CurrentCulture.Name).lng_msg_none_shared_user;
            }


            jsonData = string.Format(jsonData, code, data, msg);

            context.Response.Write(jsonData);
            context.Response.End();
        }

        /// <summary>
        /// 통합일정 조회방법 조회
        /// 공유 받은 사람 리스트 출력
        /// </summary>
        /// <param name="context"></param>
        private void SharedUserList(HttpContext context)
        {
            string jsonData = "{{\"rst\":\"{0}\", \"data\": {1}, \"msg\":\"{2}\"}}";
            string code = string.Empty;
            string data = "{}";
            string msg = string.Empty;

            try
            {
                // An empty result still gives rst "true"; data stays "{}" and msg holds the
                // localized "no shared user" text.
                DataTable dtResult = ShareHelper.MakeSharedUserList(this._userInfo.UUID, 1, 5);
                if (WebUtilMethod.IsValidDt(dtResult))
                {
                    data = JsonSerializer.GetJSONString(dtResult);
                    code = "true";
                    msg = "";
                }
                else
                {
                    code = "true";
                    msg = new LocalRes(CultureInfo.CurrentCulture.Name).lng_msg_none_shared_user;
                }
            }
            catch (Exception ex)
            {
                code = "false";
                msg = "문제가 발생 하였습니다.";
            }

            jsonData = string.Format(jsonData, code, data, msg);

            context.Response.Write(jsonData);
            context.Response.End();
        }

        /// <summary>
        /// 통합일정 조회방법 조회
        /// 공유할 사람 리스트 출력
        /// </summary>
        /// <param name="context"></param>
        private void ShareUserList(HttpContext context)
        {
            string jsonData = "{{\"rst\":\"{0}\", \"data\": {1}, \"msg\":\"{2}\"}}";
            string code = string.Empty;
            string data = "{}";
            string msg = string.Empty;

            try
            {
                // Same shape as SharedUserList, but it reads the list of people the current user
                // shares with.
                DataTable dtResult = ShareHelper.MakeShareUserList(this._userInfo.UUID, 1, 5);
                if (WebUtilMethod.IsValidDt(dtResult))
                {
                    data = JsonSerializer.GetJSONString(dtResult);
                    code = "true";
                    msg = "";
                }
                else
                {
                    code = "true";
                    msg = new LocalRes(CultureInfo.CurrentCulture.Name).lng_msg_none_shared_user;
                }
            }
            catch (Exception ex)
            {
                code = "false";
                msg = "문제가 발생 하였습니다.";
            }

            jsonData = string.Format(jsonData, code, data, msg);

            context.Response.Write(jsonData);
            context.Response.End();
        }

        #endregion

        #region 일정을 이벤트로 출력
        /// <summary>
        /// 선택된 하루의 일정을 가져온다.
        /// </summary>
        /// <param name="context"></param>
        private void GetTotalScheduleByDetail(HttpContext context)
        {
            DataSet dsResult = null;
            string seq = context.Request["id"].ToString();
            try
            {
                using (ProcTrains procSche = new ProcTrains())
                {
                    // The returned DataSet must contain the table USP_CT_TOTALSCHEDULE_GET with at
                    // least one row, because ProcessTotalschedule works on its first row.
                    dsResult = procSche.getSchedule(seq.Trim(), _userInfo.UserLanguage);

                    ProcessTotalschedule(dsResult);

                    // Tables are renamed by position (totalschedule0, totalschedule1, ...) so the
                    // JSON keys are stable. The renaming must follow ProcessTotalschedule, which
                    // finds the table by its original name.
                    foreach (DataTable dt in dsResult.Tables)
                    {
                        dt.TableName = "totalschedule" + dsResult.Tables.IndexOf(dt);
                    }

                    // Any exception in this block, including a missing table or row, is swallowed
                    // and the client gets an empty body.
                    WriteJsonIframeSafe(context, dsResult);
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// 각 언어별 상세보기 설정
        /// </summary>
        /// <param name="ds"></param>
        private void ProcessTotalschedule(DataSet ds)
        {
            // Display and permission values are added as text columns and filled only on row 0.
            // The client gets CSS display values ("block;"/"none;") and Y/N flags.
            string tableName = "USP_CT_TOTALSCHEDULE_GET";

            ds.Tables[tableName].Columns.Add(new DataColumn("TODAY"));
            ds.Tables[tableName].Columns.Add(new DataColumn("SCHEDULE_TERM"));
            ds.Tables[tableName].Columns.Add(new DataColumn("EXPIRE_SCHEDULE"));
            ds.Tables[tableName].Columns.Add(new DataColumn("REPEAT_VIEW"));
            ds.Tables[tableName].Columns.Add(new DataColumn("REPEAT"));
            ds.Tables[tableName].Columns.Add(new DataColumn("IS_MODIFY"));
            ds.Tables[tableName].Columns.Add(new DataColumn("IS_DEL"));

            DataRow drTable0 = ds.Tables[tableName].Rows[0];

            // The first 10 characters of START_DT must be a yyyy-MM-dd date.
            drTable0["TODAY"] = getToday(drTable0["START_DT"].ToString().Substring(0, 10));
            drTable0["SCHEDULE_TERM"] = setScheduleDay(drTable0["START_DT"].ToString()) + " ~ " + setScheduleDay(drTable0["END_DT"].ToString());

            // A REPEAT_TYPE of "00" means a single event: the repeat block is hidden and the
            // expiry mark depends on the event's own start and end.
            if (Convert.ToString(drTable0["REPEAT_TYPE"]) == "00")
            {
                drTable0["REPEAT_VIEW"] = "none;";
                // checkPassedTime is true once the current time is past either the start or the
                // end, so a single event is marked expired as soon as it has started.
                if (checkPassedTime(Convert.ToString(drTable0["START_DT"]), Convert.ToString(drTable0["END_DT"])))
                {
                    drTable0["EXPIRE_SCHEDULE"] = "block;";
                }
                else
                    drTable0["EXPIRE_SCHEDULE"] = "none;";
            }
            else
            {
                drTable0["REPEAT_VIEW"] = "block;";
                // SCHEDULE_EXPIRE must be yyyy-MM-dd. It is compared at midnight, so during the
                // expiry day itself the repeating schedule already shows as expired.
                string[] endday = Convert.ToString(drTable0["SCHEDULE_EXPIRE"]).Split('-');
                DateTime endYMD = new DateTime(Convert.ToInt32(endday[0]), Convert.ToInt32(endday[1]), Convert.ToInt32(endday[2]), 0, 0, 0);
                if (DateTime.Now.CompareTo(endYMD) > 0)
                    drTable0["EXPIRE_SCHEDULE"] = "block;";
                else
                    drTable0["EXPIRE_SCHEDULE"] = "none;";
                // Builds the localized repeat description from the type, interval value and expiry
                // date.
                drTable0["REPEAT"] = setRepeatType(drTable0["REPEAT_TYPE"].ToString(), drTable0["REPEAT_VALUE"].ToString(), drTable0["SCHEDULE_EXPIRE"].ToString());
            }

            // The owner may always edit and delete. Otherwise a group-wide schedule manager may, a
            // company schedule manager may only for rows of the same COMP_CODE, and everyone else
            // gets N/N.
            if (drTable0["EMAIL_ALIAS"].ToString() == _userInfo.EmailAlias)
            {
                drTable0["IS_MODIFY"] = "Y";
                drTable0["IS_DEL"] = "Y";
            }
            else
            {
                if (getGroupAuthority())
                {
                    drTable0["IS_MODIFY"] = "Y";
                    drTable0["IS_DEL"] = "Y";
                }
                else if (getCompanyAuthority() && _userInfo.CompCode == drTable0["COMP_CODE"].ToString())
                {
                    drTable0["IS_MODIFY"] = "Y";
                    drTable0["IS_DEL"] = "Y";
                }
                else
                {
                    drTable0["IS_MODIFY"] = "N";
                    drTable0["IS_DEL"] = "N";
                }
            }
        }
        /// <summary>
        /// Builds a month-and-day display string, without the year, for the day; it uses the first
        /// 'M' pattern of the Korean culture (with user overrides) for native users and of en-US
        /// for others.
        /// </summary>
        private string getToday(string day)
        {
            string[] days = day.Split('-');
            DateTime dt = new DateTime(Convert.ToInt32(days[0]), Convert.ToInt32(days[1]), Convert.ToInt32(days[2]));
            DateTimeFormatInfo dateTimeFormatInfo;
            if (_userInfo.IsNative)
            {
                dateTimeFormatInfo = new CultureInfo("ko-kr", true).DateTimeFormat;
            }
            else
            {
                dateTimeFormatInfo = new CultureInfo("en-US").DateTimeFormat;
            }
            string[] date = dt.GetDateTimeFormats('M', dateTimeFormatInfo);
            return date[0];
        }
        /// <summary>
        /// Expects "yyyy-MM-dd HH:mm..." with a single space. Seconds are dropped, and the "f"
        /// pattern gives a full date with short time in Korean or en-US.
        /// </summary>
        private string setScheduleDay(string date)
        {
            string[] d = date.Split(' ');
            string[] yMd = d[0].Split('-');
            string[] hm = d[1].Split(':');
            DateTime dt = new DateTime(Convert.ToInt32(yMd[0]), Convert.ToInt32(yMd[1]), Convert.ToInt32(yMd[2]), Convert.ToInt32(hm[0]), Convert.ToInt32(hm[1]), 0);

            DateTimeFormatInfo dateTimeFormatInfo;
            if (_userInfo.IsNative)
            {
                dateTimeFormatInfo = new CultureInfo("ko-kr", true).DateTimeFormat;
            }
            else
            {
                dateTimeFormatInfo = new CultureInfo("en-US").DateTimeFormat;
            }
            return dt.ToString("f", dateTimeFormatInfo);
        }
        /// <summary>
        /// Both inputs need the same "date time" form as in setScheduleDay; a value without a space
        /// throws on index 1.
        /// </summary>
        private bool checkPassedTime(string startDateTime, string endDateTime)
        {
            string[] sdateTime = startDateTime.Split(' ');
            string[] sDate = sdateTime[0].Split('-');
            string[] sTime = sdateTime[1].Split(':');

            string[] edateTime = endDateTime.Split(' ');
            string[] eDate = edateTime[0].Split('-');
            string[] eTime = edateTime[1].Split(':');

            DateTime sdt = new DateTime(Convert.ToInt32(sDate[0]), Convert.ToInt32(sDate[1]), Convert.ToInt32(sDate[2]), Convert.ToInt32(sTime[0]), Convert.ToInt32(sTime[1]), 0);
            DateTime edt = new DateTime(Convert.ToInt32(eDate[0]), Convert.ToInt32(eDate[1]), Convert.ToInt32(eDate[2]), Convert.ToInt32(eTime[0]), Convert.ToInt32(eTime[1]), 0);

            if (DateTime.Now.CompareTo(sdt) > 0 || DateTime.Now.CompareTo(edt) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Each resource template gets {0} as the interval value and {1} as the expiry date. An
        /// unknown type gives an empty string, and leading double quotes left by the template are
        /// removed.
        /// </summary>
        private string setRepeatType(string repeatType, string repeatValue, string endDate)
        {
            string returnStr = "";
            switch (repeatType)
            {
                case "dd":
                    returnStr = string.Format(this.ResMsg.lng_msg_TotalSchedule_015, repeatValue, endDate);
                    break;
                case "ww":
                    returnStr = string.Format(this.ResMsg.lng_msg_TotalSchedule_016, repeatValue, endDate);
                    break;
                case "mm":
                    returnStr = string.Format(this.ResMsg.lng_msg_TotalSchedule_017, repeatValue, endDate);
                    break;
                case "yy":
                    returnStr = string.Format(this.ResMsg.lng_msg_TotalSchedule_018, repeatValue, endDate);
                    break;
                default:
                    break;
            }
            return returnStr.TrimStart('"');
        }
        /// <summary>
        /// True when the role list contains the group-wide schedule manager role name; this grants
        /// edit and delete on any schedule.
        /// </summary>
        private bool getGroupAuthority()
        {
            if (_userInfo.UserRoleList.IndexOf("ROLE.MANAGER.SCHEDULEGSUSER") >= 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// True when the role list contains the company schedule manager role name; the caller also
        /// requires the row's company to match the user's.
        /// </summary>
        private bool getCompanyAuthority()
        {
            int headerIdx = this._userInfo.UserRoleList.IndexOf("ROLE.MANAGER.SCHEDULECSUSER");

            if (headerIdx >= 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion

        #region 캘린더 생성하기
        private void GetTotalSchedule(HttpContext context)
        {
            DataTable dtResult = null;
            // "M" is sent to listSchedule for both "ww" and "mm" views; the range comes from start
            // and end instead.
            string mm = "M";
            string statusFilter = "";
            string start_day = GRV("start");
            string end_day = GRV("end");
            string today = GRV("today");
            string category = GRV("category");

            string emailAlias = string.Empty;
            // A non-empty sharedemail shows another user's calendar; without it the current user's
            // own schedules are loaded.
            if(string.IsNullOrEmpty(context.Request["sharedemail"]))
				emailAlias = _userInfo.EmailAlias;
            else
				emailAlias = context.Request["sharedemail"];
				
            List<MyDateList> list = new List<MyDateList>();

            try
            {
                using (ProcTrains procSche = new ProcTrains())
                {
                    //공휴일, 기념일 가져오기
                    dtResult = procSche.listCompCal(_userInfo.CompCode, 0, today.Trim().Substring(0, 7));

                    if (dtResult != null && dtResult.Rows.Count > 0)
                    {
                        foreach (DataRow drRow in dtResult.Rows)
                        {
                            string sday = drRow["CAL_DATE"].ToString();

                            string eday = drRow["CAL_DATE"].ToString();

                            // Each holiday becomes a one-day "background" entry in its own color
                            // with type "9" and white text, so it shades the day instead of
                            // appearing as an event.
                            list.Add(new MyDateList(drRow["CAL_DATE_TITLE"].ToString(), sday, eday, drRow["CAL_DATE_GUBUN_COLOR"].ToString(), "9", "background", "#ffffff"));
                        }
                    }
                    // For the user's own calendar the department code is passed wrapped in single
                    // quotes; for a shared calendar the filter is empty.
                    dtResult = procSche.listSchedule(mm, category, start_day, emailAlias,
                        emailAlias.Equals(_userInfo.EmailAlias) ? "'" + this._userInfo.DeptCode + "'" : statusFilter, this._userInfo.UserLanguage, "", end_day);
                    if (dtResult != null && dtResult.Rows.Count > 0)
                    {
                        foreach (DataRow drRow in dtResult.Rows)
                        {
                            // All-day rows ("1") keep only the date; others keep date and minutes,
                            // so a timed event renders as "yyyy-MM-dd HH:mm".
                            string sday = drRow["ALL_DAY"].ToString().Equals("1") ? Convert.ToDateTime(drRow["START_DT"].ToString()).ToString("yyyy-MM-dd") : Convert.ToDateTime(drRow["START_DT"].ToString()).ToString("yyyy-MM-dd HH:mm");

                            string eday = drRow["ALL_DAY"].ToString().Equals("1") ? Convert.ToDateTime(drRow["END_DT"].ToString()).ToString("yyyy-MM-dd") : Convert.ToDateTime(drRow["END_DT"].ToString()).ToString("yyyy-MM-dd HH:mm");

                            // Rows written by someone else use the overload that also takes the
                            // current user's alias; the user's own rows use the overload without
                            // it.
                            if (!drRow["EMAIL_ALIAS"].ToString().Equals(_userInfo.EmailAlias))
                                list.Add(
                                    new MyDateList(
                                        drRow["SEQ"].ToString(),
                                        drRow["TITLE"].ToString(),
                                        sday,
                                        eday,
                                        "#000000",
                                        getColor(drRow["SCHEDULE_TYPE"].ToString(),
                                                 drRow["SCHEDULE_COLOR"].ToString()),
                                        "#000000",
                                        _userInfo.EmailAlias,
                                        drRow["CATEGORY"].ToString(),
                                        drRow["WRITER"].ToString(),
                                        drRow["LOCATION"].ToString()));
                            else
                                list.Add(
                                     new MyDateList(
                                         drRow["SEQ"].ToString(),
                                         drRow["TITLE"].ToString(),
                                         sday,
                                         eday,
                                         "#000000",
                                         getColor(drRow["SCHEDULE_TYPE"].ToString(),
                                                   drRow["SCHEDULE_COLOR"].ToString()),
                                         "#000000",
                                         drRow["CATEGORY"].ToString(),
                                         drRow["WRITER"].ToString(),
                                         drRow["LOCATION"].ToString()));
                        }
                    }
                }

                // Called inside the try, so any serialization or writing error falls into the
                // empty catch below.
                WriteJsonIframeSafe(context, list);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Maps schedule type codes to fixed background colors. Type "9" uses the row's own
        /// SCHEDULE_COLOR, and "5", "7" or any unknown code falls back to white.
        /// </summary>
        private string getColor(string stype, string etc_color)
        {
            switch (stype)
            {
                case "0":
                    return "#FFFFFF";
                case "1":
                    return "#ffc2be";
                case "2":
                    return "#a8d5ff";
                case "3":
                    return "#c1f49c";
                case "4":
                    return "#f3e4c7";
                case "6":
                    return "#c7f4ff";
                case "8":
                    return "#e0cfe9";
                case "9":
                    return etc_color;
                default:
                    return "#FFFFFF";
            }
        }
        /// <summary>
        /// Builds "'PRIVA','ORGAN','COMPA','CPKN0'": each item is quoted with a trailing comma, and
        /// Trim(',') removes only the final comma.
        /// </summary>
        private string GetCategory()
        {
            string category = string.Empty;

            category += "'PRIVA',";
            category += "'ORGAN',";
            category += "'COMPA',";
            category += "'CPKN0',";


            category = category.Trim(',');

            return category;
        }

        #endregion

        #region Querystring 값을 가져 오는 메서드

        /// <summary>
        /// Request.QueryString으로부터 Query값 가져오기
        /// </summary>
        /// <param name="pQuery">쿼리 스트링 키</param>
        /// <returns></returns>
        protected string GRV(string pQuery, bool pDecodeYN = false)
        {
            // Reads from HttpContext.Current, not from the handler's context argument. A missing
            // key returns an empty string, never null.
            string rtnVal = string.Empty;
            if (HttpContext.Current.Request.QueryString[pQuery] != null)
                rtnVal = HttpContext.Current.Request.QueryString[pQuery];
            // Request[...] searches the query string, form, cookies and server variables in turn,
            // so a form field or cookie with the same name is used when the key is not in the
            // query string.
            if (System.Web.HttpContext.Current.Request[pQuery] != null)
                rtnVal = HttpContext.Current.Request[pQuery];

            // Decoding is applied only when asked for, because values the client encoded twice
            // would otherwise keep their escapes.
            if (pDecodeYN)
                rtnVal = HttpUtility.UrlDecode(rtnVal);

            return rtnVal;
        }

        #endregion

        public bool IsReusable
        {
            get
            {
                // False tells ASP.NET not to pool this instance, which the per-request instance
                // fields need.
                return false;
            }
        }

        private void WriteJsonIframeSafe(HttpContext context, List<MyDateList> statuses)
        {
            // "Vary: Accept" tells caches that the content type below depends on the request's
            // Accept header.
            context.Response.AddHeader("Vary", "Accept");
            try
            {
                // Reads the HTTP_ACCEPT server variable. If it is missing, Contains on null throws
                // and the catch falls back to text/plain, as it does for clients that do not ask
                // for JSON.
                if (context.Request["HTTP_ACCEPT"].Contains("application/json"))
                    context.Response.ContentType = "application/json";
                else
                    context.Response.ContentType = "text/plain";
            }
            catch
            {
                context.Response.ContentType = "text/plain";
            }

            // The list is serialized as a JSON array of MyDateList objects, the form the calendar
            // client reads as its events.
            string jsonString = js.Serialize(statuses.ToArray());

            context.Response.Write(jsonString);
            context.Response.End();
        }
        /// <summary>
        /// 일정 이벤트 출력 JSON
        /// </summary>
        /// <param name="context"></param>
        /// <param name="statuses"></param>
        private void WriteJsonIframeSafe(HttpContext context, DataSet statuses)
        {
            // Same content-type rules as the list overload; the DataSet is serialized through
            // JsonSerializer.GetJSONString, keyed by the renamed table names.
            context.Response.AddHeader("Vary", "Accept");
            try
            {
                if (context.Request["HTTP_ACCEPT"].Contains("application/json"))
                    context.Response.ContentType = "application/json";
                else
                    context.Response.ContentType = "text/plain";
            }
            catch
            {
                context.Response.ContentType = "text/plain";
            }

            string jsonString = JsonSerializer.GetJSONString(statuses);

            context.Response.Write(jsonString);
            context.Response.End();
        }

        private void SendMail(string target)
        {
            // Sends one share notice from the current user to target, a ';'-separated address
            // string.
            using (EpMailHelper mail = new EpMailHelper())
            {
                //ko-kr
                string title = string.Format("{0}({1})님의 일정이 공유되었습니다.", _userInfo.UserName, _userInfo.EmailAlias);

                StringBuilder sbBody = new StringBuilder();
                sbBody.AppendFormat("<p><strong>{0}({1})</strong>님의 일정이 공유되었습니다.<br/>", _userInfo.UserName, _userInfo.EmailAlias);
                sbBody.Append("공유된 일정은 통합일정 서비스에서 확인이 가능합니다.</p>");

                string bodyTx = sbBody.ToString();

                // Non-native users get the localized subject and body from ResMsg templates, which
                // take the user name as {0} and the alias as {1}; native users keep the fixed
                // Korean text above.
                if (!_userInfo.IsNative)
                {
                    //en-us

                    title = string.Format(ResMsg.lng_msg_share_event_mail1, _userInfo.UserName, _userInfo.EmailAlias);

                    sbBody = new StringBuilder();
                    sbBody.AppendFormat(ResMsg.lng_msg_share_event_mail2,
                                        _userInfo.UserName,
                                        _userInfo.EmailAlias);
                    sbBody.Append(ResMsg.lng_msg_share_event_mail3);

                    bodyTx = sbBody.ToString();
                }

                // The sender is the current user's alias, so recipients see the mail as coming
                // from the person who shared.
                mail.setFrom(this._userInfo.EmailAlias);
                mail.setTo(target);
                mail.setSubject(title);
                mail.setHTMLBody(bodyTx);
                mail.send();
            }
        }
    }
}
