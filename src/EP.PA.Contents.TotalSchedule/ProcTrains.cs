/*
 * Reads and writes the company calendar, schedules, their shares and the share-user links in the
 * SQLite database named by the "TotalSchedule" connection string. Each instance opens one
 * connection when it is built and keeps it until Dispose. Every query goes through Fill or
 * Execute, which build their command in Command and bind the given values by position as @p0, @p1
 * and so on. listSchedule turns each repeating schedule into one row per occurrence inside the
 * asked range, and listMiniSchedule reshapes those rows into date, title and time strings. Times
 * are written through Stamp, so the substr comparisons in the SQL compare like dates.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Linq;
using Mono.Data.Sqlite;

namespace EP.PA.Contents.TotalSchedule
{
    /// <summary>
    /// 전사일정 데이터 처리 (connection string "TotalSchedule")
    /// 날짜는 yyyy-MM-dd, 일시는 yyyy-MM-dd HH:mm 문자열
    /// </summary>
    public class ProcTrains : IDisposable
    {
        // p1 ~ p16 of the handler, in their order (CATEGORY_TYPE is p11)
        private const string EditColumns = "SCHEDULE_CATEGORY, WRITE_DATE, SCHEDULE_TYPE, SCHEDULE_COLOR, HOLIDAY_TYPE, LOCATION, TITLE, CONTENTS, "
                                         + "START_DT, END_DT, CATEGORY_TYPE, REPEAT_TYPE, REPEAT_VALUE, SCHEDULE_EXPIRE, EMAIL_ALERT, REMIND";
        /// <summary>
        /// The index in this array is the repeat unit listSchedule uses: 0 days, 1 weeks, 2 months,
        /// 3 years. Any other REPEAT_TYPE, such as "00", gives -1 and the schedule does not repeat.
        /// </summary>
        private static readonly string[] RepeatTypes = { "dd", "ww", "mm", "yy" };

        /// <summary>
        /// Every Fill and Execute of this instance runs on this one connection, so callers wrap the
        /// instance in using, as ShareHelper does.
        /// </summary>
        private readonly SqliteConnection conn;

        public ProcTrains()
        {
            // If there is no "TotalSchedule" entry, the indexer returns null and this line throws.
            conn = new SqliteConnection(ConfigurationManager.ConnectionStrings["TotalSchedule"].ConnectionString);
            conn.Open();
        }

        public void Dispose()
        {
            conn.Dispose();
        }

        #region 기업달력, 일정 조회
        /// <summary>
        /// 기업달력 (공휴일, 기념일): year가 0이면 month(yyyy-MM)
        /// </summary>
        public DataTable listCompCal(string compCode, int year, string month = null)
        {
            // With a year, the first 4 characters of CAL_DATE are compared: 2026 matches "2026-…".
            // With year 0, the first 7 are compared to month, e.g. "2026-05". If month is also
            // null, it is bound as NULL and no row matches.
            return Fill("SELECT CAL_DATE, CAL_DATE_TITLE, CAL_DATE_GUBUN_COLOR FROM COMPANY_CALENDAR WHERE COMP_CODE = @p0 AND substr(CAL_DATE, 1, @p1) = @p2 ORDER BY CAL_DATE",
                        compCode, year > 0 ? 4 : 7, year > 0 ? year.ToString() : month);
        }

        /// <summary>
        /// 미니 캘린더 일정: startDay부터 7일("W") 또는 한 달("M")
        /// </summary>
        public DataTable listMiniSchedule(string type, string startDay, string emailAlias, string lang)
        {
            DateTime start = Convert.ToDateTime(startDay);
            // Any type other than "W" counts as a month. The range is inclusive, e.g. 2026-03-01
            // gives 2026-03-31, and 2026-03-04 gives 2026-04-03.
            DateTime end = type == "W" ? start.AddDays(6) : start.AddMonths(1).AddDays(-1);

            DataTable dt = new DataTable();
            // Rows are added by position below, so this column order must match the Rows.Add
            // arguments.
            foreach (string column in new[] { "SDATE", "EDATE", "TITLE", "SCHEDULT_STR" })
                dt.Columns.Add(column);

            // A null lang is treated as empty and gets the English text.
            string allDay = (lang ?? "").StartsWith("ko") ? "종일" : "All day";
            // Asks for all categories (empty category) and no department shares (empty
            // deptFilter), up to the date part of the computed end.
            foreach (DataRow row in listSchedule("M", "", startDay, emailAlias, "", lang, "", Stamp(end).Substring(0, 10)).Rows)
            {
                string sdt = row["START_DT"].ToString();
                // The start and end are "yyyy-MM-dd HH:mm" from listSchedule, so Substring(11) is
                // the time, e.g. "09:30". An ALL_DAY of "1" shows the all-day word instead.
                dt.Rows.Add(sdt.Substring(0, 10), row["END_DT"].ToString().Substring(0, 10), row["TITLE"],
                            row["ALL_DAY"].ToString() == "1" ? allDay : sdt.Substring(11));
            }
            return dt;
        }

        /// <summary>
        /// 캘린더 일정: emailAlias의 일정, 그에게 공유된 일정, deptFilter('D100',…) 부서에 공유된 일정
        /// category('PRIVA','ORGAN',… 비면 전체), 반복 일정은 [start, end] 안의 회차마다 한 줄
        /// </summary>
        public DataTable listSchedule(string mm, string category, string start, string emailAlias, string deptFilter, string lang, string x, string end)
        {
            // @p0 is the user, @p1 the last day and @p2 a flag that is 1 when category is empty,
            // so the SQL skips the category filter. InList then appends the department codes from
            // @p3 on and after them the categories. That order fixes their parameter numbers.
            List<object> values = new List<object> { emailAlias, end.Substring(0, 10), string.IsNullOrEmpty(category) ? 1 : 0 };
            string depts = InList(values, deptFilter);
            string categories = InList(values, category);

            // UPPER_DEPT collects the parent, grandparent and so on of each filtered department;
            // UNION drops repeats, so a loop in the tree ends. A type '0' share matches the user.
            // A type '2' share matches a filtered department itself, or an ancestor of one when
            // SUB_DEPT_YN is '1'. Only the start is bounded here, because a repeat of an older
            // schedule can still fall inside the range.
            DataTable found = Fill(string.Format(@"
                WITH RECURSIVE UPPER_DEPT(DEPT_CODE) AS (
                    SELECT PARENT_DEPT_CODE FROM EP_DEPT WHERE DEPT_CODE IN ({0})
                    UNION SELECT d.PARENT_DEPT_CODE FROM EP_DEPT d JOIN UPPER_DEPT u ON d.DEPT_CODE = u.DEPT_CODE)
                SELECT s.SEQ, s.TITLE, s.START_DT, s.END_DT, s.ALL_DAY, s.EMAIL_ALIAS, s.SCHEDULE_TYPE, s.SCHEDULE_COLOR,
                       s.SCHEDULE_CATEGORY AS CATEGORY, IFNULL(u.USER_NAME, s.EMAIL_ALIAS) AS WRITER, s.LOCATION,
                       s.REPEAT_TYPE, s.REPEAT_VALUE, s.SCHEDULE_EXPIRE
                FROM TOTALSCHEDULE s LEFT JOIN EP_USER u ON u.EMAIL_ALIAS = s.EMAIL_ALIAS
                WHERE (s.EMAIL_ALIAS = @p0 OR s.SEQ IN (
                        SELECT SEQ FROM TOTALSCHEDULE_SHARE
                        WHERE CATEGORY_TYPE_CODE = '0' AND EMAIL_ALIAS = @p0
                           OR CATEGORY_TYPE_CODE = '2' AND (CATEGORY_CODE IN ({0}) OR SUB_DEPT_YN = '1' AND CATEGORY_CODE IN (SELECT DEPT_CODE FROM UPPER_DEPT))))
                  AND (@p2 = 1 OR s.SCHEDULE_CATEGORY IN ({1}))
                  AND substr(s.START_DT, 1, 10) <= @p1
                ORDER BY s.START_DT", depts, categories), values.ToArray());

            DataTable result = found.Clone();
            // Only the date parts are used, so the range covers whole days from start to end.
            DateTime from = Convert.ToDateTime(start.Substring(0, 10));
            DateTime to = Convert.ToDateTime(end.Substring(0, 10));

            foreach (DataRow row in found.Rows)
            {
                DateTime sdt = Convert.ToDateTime(row["START_DT"]);
                // The length of the first occurrence, reused for every repeat.
                TimeSpan term = Convert.ToDateTime(row["END_DT"]) - sdt;
                int unit = Array.IndexOf(RepeatTypes, row["REPEAT_TYPE"].ToString());
                int every = Convert.ToInt32(row["REPEAT_VALUE"]);
                DateTime until;
                // insSchedule stores the expiry as "yyyy-MM-dd", e.g. 20260831 becomes
                // "2026-08-31". An expiry of 0 becomes "0000-00-00", which does not parse, so that
                // schedule does not repeat.
                bool repeats = DateTime.TryParseExact(row["SCHEDULE_EXPIRE"].ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out until)
                    && unit >= 0 && every > 0;
                // A single schedule gets its own start date as its limit, so it passes the date
                // check below.
                if (!repeats)
                    until = sdt.Date;

                // The first pass always runs. Without a repeat, the condition is false at k = 1,
                // so that schedule yields at most one row.
                for (int k = 0; k == 0 || repeats; k++)
                {
                    int n = k * every;
                    // Each occurrence is offset from the first start, not from the previous
                    // occurrence, so months do not drift. For example, 2026-01-31 monthly gives
                    // 02-28, 03-31 and 04-30.
                    DateTime occurrence = unit == 0 ? sdt.AddDays(n) : unit == 1 ? sdt.AddDays(7 * n) : unit == 2 ? sdt.AddMonths(n) : sdt.AddYears(n);
                    // Occurrences only grow, so the first one past the expiry or past the range's
                    // last day ends the loop.
                    if (occurrence.Date > until || occurrence.Date > to)
                        break;
                    // Keeps an occurrence that ends on or after the first day, even if it started
                    // earlier. For example, fortnightly from 2026-08-03 with the range starting
                    // 08-10: 08-03 is skipped, then 08-17 and 08-31 are added, and 09-14 passes
                    // the expiry.
                    if ((occurrence + term).Date >= from)
                    {
                        // Copies every column, then replaces the times. Rows come out grouped by
                        // source schedule in START_DT order, not sorted by occurrence.
                        DataRow added = result.Rows.Add(row.ItemArray);
                        added["START_DT"] = Stamp(occurrence);
                        added["END_DT"] = Stamp(occurrence + term);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 일정 상세 (USP_CT_TOTALSCHEDULE_GET), COMP_CODE는 작성자 부서의 회사
        /// </summary>
        public DataSet getSchedule(string seq, string lang)
        {
            // COMP_CODE comes from the department stored on the schedule; it is null when no
            // EP_DEPT row matches.
            DataTable dt = Fill("SELECT s.*, d.COMP_CODE FROM TOTALSCHEDULE s LEFT JOIN EP_DEPT d ON d.DEPT_CODE = s.DEPT_CODE WHERE s.SEQ = @p0", seq);
            dt.TableName = "USP_CT_TOTALSCHEDULE_GET";

            DataSet ds = new DataSet();
            ds.Tables.Add(dt);
            return ds;
        }
        #endregion

        #region 일정 입력, 변경, 삭제, 이동
        public bool insSchedule(string emailAlias, string category, string writeDate, int scheduleType, string scheduleColor, string holidayType, string location,
                                string title, string contents, string startDate, string endDate, string categoryType, string repeatType, int repeatValue,
                                int scheduleExpire, ref string seq, string emailAlert, string remind, int allDay, string deptCode, string freeShareYN)
        {
            // @p0 is the writer, @p1–@p16 follow EditColumns, and @p17–@p19 are ALL_DAY, DEPT_CODE
            // and FREE_SHARE_YN. Dates are parsed and rewritten by Stamp, e.g. "2026-03-04"
            // becomes "2026-03-04 00:00". A date that will not parse throws.
            object[] values = { emailAlias, category, writeDate, scheduleType, scheduleColor, holidayType, location, title, contents,
                                Stamp(Convert.ToDateTime(startDate)), Stamp(Convert.ToDateTime(endDate)), categoryType, repeatType, repeatValue,
                                scheduleExpire.ToString("0000-00-00"), emailAlert, remind, allDay, deptCode, freeShareYN };
            // The trailing SELECT last_insert_rowid() is what ExecuteScalar reads, giving the new
            // SEQ.
            string sql = string.Format("INSERT INTO TOTALSCHEDULE (EMAIL_ALIAS, {0}, ALL_DAY, DEPT_CODE, FREE_SHARE_YN) VALUES ({1}); SELECT last_insert_rowid();",
                                       EditColumns, string.Join(", ", values.Select((v, i) => "@p" + i)));

            using (SqliteCommand cmd = Command(sql, values))
            {
                seq = Convert.ToString(cmd.ExecuteScalar());
            }
            // A null scalar converts to "", which reports failure.
            return !string.IsNullOrEmpty(seq);
        }

        /// <summary>
        /// 작성자 본인의 일정 변경: 작성자와 작성 부서는 그대로 둔다
        /// </summary>
        public bool modSchedule(string seq, string emailAlias, string category, string writeDate, int scheduleType, string scheduleColor, string holidayType,
                                string location, string title, string contents, string startDate, string endDate, string categoryType, string repeatType,
                                int repeatValue, int scheduleExpire, string emailAlert, string remind, string deptCode, string freeShareYN)
        {
            // @p0 is the SEQ, @p1–@p16 follow EditColumns, @p17 is FREE_SHARE_YN and the last one
            // is the writer. ALL_DAY is not updated.
            object[] values = { seq, category, writeDate, scheduleType, scheduleColor, holidayType, location, title, contents,
                                Stamp(Convert.ToDateTime(startDate)), Stamp(Convert.ToDateTime(endDate)), categoryType, repeatType, repeatValue,
                                scheduleExpire.ToString("0000-00-00"), emailAlert, remind, freeShareYN, emailAlias };
            // Builds "SCHEDULE_CATEGORY = @p1, …, FREE_SHARE_YN = @p17", numbering from 1 because
            // @p0 is the SEQ. A column added to EditColumns needs its value at the same place in
            // both arrays.
            string set = string.Join(", ", (EditColumns + ", FREE_SHARE_YN").Split(',').Select((column, i) => column.Trim() + " = @p" + (i + 1)));

            // The writer check uses the last parameter, so another user's call updates no row and
            // returns false.
            return Execute("UPDATE TOTALSCHEDULE SET " + set + " WHERE SEQ = @p0 AND EMAIL_ALIAS = @p" + (values.Length - 1), values) > 0;
        }

        /// <summary>
        /// 작성자 본인의 일정과 그 공유 삭제
        /// </summary>
        public bool delSchedule(string seq, string emailAlias, string flag)
        {
            // When no row belongs to this writer, the shares are left untouched.
            if (Execute("DELETE FROM TOTALSCHEDULE WHERE SEQ = @p0 AND EMAIL_ALIAS = @p1", seq, emailAlias) == 0)
                return false;

            delShareSchedule(seq);
            return true;
        }

        /// <summary>
        /// 작성자 본인의 일정 시작을 chng_dt(날짜면 시각은 그대로)로 옮기고 기간은 유지
        /// </summary>
        public bool MoveSchedule(string chng_dt, string seq, string emailAlias)
        {
            // This SELECT is the writer check; the UPDATE below filters by SEQ alone.
            DataTable dt = Fill("SELECT START_DT, END_DT FROM TOTALSCHEDULE WHERE SEQ = @p0 AND EMAIL_ALIAS = @p1", seq, emailAlias);
            if (dt.Rows.Count == 0)
                return false;

            DateTime sdt = Convert.ToDateTime(dt.Rows[0]["START_DT"]);
            DateTime moved = Convert.ToDateTime(chng_dt);
            // A date of 10 characters or fewer, e.g. "2026-07-03", parses to midnight and gets the
            // old time added, giving 2026-07-03 09:00. A longer value such as "2026-07-04 23:00"
            // keeps its own time.
            if (chng_dt.Trim().Length <= 10)
                moved = moved.Add(sdt.TimeOfDay);

            // The end is the new start plus the old length. For example, 1:30 from 2026-07-04
            // 23:00 ends at 2026-07-05 00:30.
            return Execute("UPDATE TOTALSCHEDULE SET START_DT = @p1, END_DT = @p2 WHERE SEQ = @p0",
                           seq, Stamp(moved), Stamp(moved + (Convert.ToDateTime(dt.Rows[0]["END_DT"]) - sdt))) > 0;
        }
        #endregion

        #region 일정 공유
        /// <summary>
        /// 일정 공유 대상 (CATEGORY_TYPE_CODE 0 사용자, 2 부서, 3 P)
        /// </summary>
        public void insShareSchedule(string categoryTypeCode, string seq, string categoryCode, string scheduleCategoryType, string subDeptYN, string emailAlias, string loginUser)
        {
            // listSchedule reads only the codes '0' and '2'.
            Execute("INSERT INTO TOTALSCHEDULE_SHARE (CATEGORY_TYPE_CODE, SEQ, CATEGORY_CODE, SCHEDULE_CATEGORY_TYPE, SUB_DEPT_YN, EMAIL_ALIAS, LOGIN_USER) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                    categoryTypeCode, seq, categoryCode, scheduleCategoryType, subDeptYN, emailAlias, loginUser);
        }

        public void delShareSchedule(string seq)
        {
            Execute("DELETE FROM TOTALSCHEDULE_SHARE WHERE SEQ = @p0", seq);
        }

        /// <summary>
        /// 부서 공유 항목 "O;부서명;회사;부서코드;부서 alias;"
        /// </summary>
        public DataTable getDeptShareCode(string deptCode)
        {
            // DEPT_CODE is written twice, filling both the code and alias places of the item. An
            // unknown department gives an empty table.
            return Fill("SELECT 'O;' || DEPT_NAME || ';' || COMP_CODE || ';' || DEPT_CODE || ';' || DEPT_CODE || ';' FROM EP_DEPT WHERE DEPT_CODE = @p0", deptCode);
        }
        #endregion

        #region 통합일정 조회방법 (내 일정 전체 공유)
        public bool insShareUser(string ownerUUID, string target)
        {
            // If a unique key on the table matches this pair, the old row is replaced and its
            // approval goes back to 'N'.
            return Execute("INSERT OR REPLACE INTO SCHEDULE_SHARE_USER (OWNER_UUID, TARGET_UUID, APPROVE_YN) VALUES (@p0, @p1, 'N')", ownerUUID, target) > 0;
        }

        public bool delShareUser(string key)
        {
            return Execute("DELETE FROM SCHEDULE_SHARE_USER WHERE SHARE_KEY = @p0", key) > 0;
        }

        public bool approveShareUser(string key)
        {
            return Execute("UPDATE SCHEDULE_SHARE_USER SET APPROVE_YN = 'Y' WHERE SHARE_KEY = @p0", key) > 0;
        }

        /// <summary>
        /// shared가 false면 uuid가 공유한 사람, true면 uuid에게 공유한 사람 (page번째 size건)
        /// </summary>
        public DataTable listShareUser(string uuid, bool shared, int page, int size)
        {
            // With shared false, this lists rows the uuid owns, named by their target user; with
            // shared true, rows targeting the uuid, named by their owner. The page is 1-based:
            // page 2 with size 10 skips 10 rows. The two formatted names come only from these
            // fixed literals.
            return Fill(string.Format("SELECT h.SHARE_KEY, u.EMAIL_ALIAS, u.USER_NAME, h.APPROVE_YN FROM SCHEDULE_SHARE_USER h LEFT JOIN EP_USER u ON u.UUID = h.{0} "
                                      + "WHERE h.{1} = @p0 ORDER BY h.SHARE_KEY LIMIT @p1 OFFSET @p2",
                                      shared ? "OWNER_UUID" : "TARGET_UUID", shared ? "TARGET_UUID" : "OWNER_UUID"),
                        uuid, size, (page - 1) * size);
        }
        #endregion

        #region SQL
        /// <summary>
        /// Internal so that ProcUser can run its own query on this connection.
        /// </summary>
        internal DataTable Fill(string sql, params object[] values)
        {
            DataTable dt = new DataTable();
            using (SqliteCommand cmd = Command(sql, values))
            using (SqliteDataAdapter adapter = new SqliteDataAdapter(cmd))
            {
                adapter.Fill(dt);
            }
            return dt;
        }

        private int Execute(string sql, params object[] values)
        {
            using (SqliteCommand cmd = Command(sql, values))
            {
                // Returns the number of affected rows; the callers treat more than 0 as success.
                return cmd.ExecuteNonQuery();
            }
        }

        private SqliteCommand Command(string sql, object[] values)
        {
            SqliteCommand cmd = new SqliteCommand(sql, conn);
            for (int i = 0; i < values.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            return cmd;
        }

        /// <summary>
        /// 'A','B' 목록을 매개변수로 넣고 "@p3, @p4"를 돌려준다
        /// </summary>
        private static string InList(List<object> values, string quotedList)
        {
            // For example, with 3 values already present, "'D100', 'D110'" adds D100 and D110 and
            // returns "@p3, @p4". Null or empty text adds nothing and returns "".
            List<string> marks = new List<string>();
            foreach (string item in (quotedList ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                marks.Add("@p" + values.Count);
                values.Add(item.Trim().Trim('\''));
            }
            return string.Join(", ", marks);
        }

        private static string Stamp(DateTime value)
        {
            // The invariant culture keeps the text fixed-width, so string order equals time order.
            return value.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
        }
        #endregion
    }
}
