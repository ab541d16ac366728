/*
 * Runs the jobs end to end over HTTP against the started program. Each test signs in with its own
 * alias, and often its own company code, so its rows stay apart from those of other tests in the
 * shared database. It creates schedules through the handler and checks the feeds, pages and JSON
 * answers. Where the answer alone does not show the stored state, it reads TOTALSCHEDULE directly.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using EP.PA.Contents.TotalSchedule;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TotalScheduleNew.Tests
{
    /// <summary>
    /// J1–J8, J15–J17 over HTTP through the started program.
    /// </summary>
    public class ScheduleJobTests
    {
        [Fact]
        public void MiniPageShowsThisWeekAndMonthWithCompanyCalendarAndSchedules()
        {
            // Uses the real current date because the mini page opens on today.
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            string cookie = Portal.Cookie("mini", comp: "CM");
            Portal.Sql(string.Format("INSERT INTO COMPANY_CALENDAR VALUES ('CM', '{0}', 'Foundation day', '#ff0000');", today));
            Portal.NewSchedule(cookie, "Mini meeting", today + " 09:30", today + " 10:00");

            string html = Portal.Page(cookie, "TotalSchedule_Mini.aspx");

            string row = string.Format("<tr><th>{0}</th><td><ul><li style=\"color:#ff0000\" alt=\"Foundation day\">Foundation day</li></ul><ul><li>[09:30]Mini meeting</li></ul></td></tr>", today);
            // The same day row appears twice, once in the week list and once in the month list,
            // with the company entry before the schedule.
            Assert.Equal(2, Regex.Matches(html, Regex.Escape(row)).Count);
            // The next-week link is the day after the week's Saturday.
            Assert.Contains(string.Format("data-dt=\"{0:yyyy-MM-dd}\"", Convert.ToDateTime(common.GetWeekDays(today)[6]).AddDays(1)), html);
            // The previous-month link is the first day of last month.
            Assert.Contains(string.Format("data-dt=\"{0:yyyy-MM}-01\"", DateTime.Now.AddMonths(-1)), html);
        }

        [Fact]
        public void MiniPagingGivesTheRowsOfThatWeekOrMonthAndItsNeighbours()
        {
            string cookie = Portal.Cookie("paging");
            // p17 "Y" makes it all day, so the time is replaced by the Korean all-day word of the
            // ko cookie.
            Portal.NewSchedule(cookie, "Paging day", "2026-03-04", "2026-03-04", "p17", "Y");

            JObject week = Portal.CallJson(cookie, "mode", "mini", "type", "ww", "dt", "2026-03-04");
            Assert.Equal("true", (string)week["msg"]);
            Assert.Equal(7, Regex.Matches((string)week["html"], "<tr>").Count);
            Assert.StartsWith("<tr><th>2026-03-01</th>", (string)week["html"]);
            Assert.Contains("<tr><th>2026-03-04</th><td><ul><li>[종일]Paging day</li></ul></td></tr>", (string)week["html"]);
            // The week is 03-01 to 03-07. prev is the day before it and next the day after.
            Assert.Equal(new[] { "2026-02-28", "2026-03-08" }, new[] { (string)week["prev"], (string)week["next"] });

            JObject month = Portal.CallJson(cookie, "mode", "mini", "type", "mm", "dt", "2026-03-04");
            // March gives one row per day.
            Assert.Equal(31, Regex.Matches((string)month["html"], "<tr>").Count);
            Assert.Equal(new[] { "2026-02-01", "2026-04-01" }, new[] { (string)month["prev"], (string)month["next"] });

            // A date that does not parse gives msg "false".
            Assert.Equal("false", (string)Portal.CallJson(cookie, "mode", "mini", "type", "mm", "dt", "March")["msg"]);
        }

        [Fact]
        public void FeedGivesTheCompanyCalendarThenTheSchedulesColouredByTypeAndFilteredByCategory()
        {
            string cookie = Portal.Cookie("feed", comp: "CF");
            Portal.Sql("INSERT INTO COMPANY_CALENDAR VALUES ('CF', '2026-05-05', 'Children day', '#00ff00');");
            string seq = Portal.NewSchedule(cookie, "Feed trip", "2026-05-06 09:00", "2026-05-07 18:00", "p1", "ORGAN", "p3", "2");
            Portal.NewSchedule(cookie, "Feed private", "2026-05-08 09:00", "2026-05-08 10:00");

            JArray all = JArray.Parse(Portal.Call(cookie, "mode", "mm", "start", "2026-05-01", "end", "2026-05-31", "today", "2026-05-15"));

            // One company-calendar entry and two schedules.
            Assert.Equal(3, all.Count);
            Assert.Equal(new[] { "Children day", "2026-05-05", "#00ff00", "9", "background" },
                         new[] { "title", "start", "textColor", "category", "rendering" }.Select(k => (string)all[0][k]));
            // Type 2 is shown as "#a8d5ff". The start and end come back in "yyyy-MM-dd HH:mm"
            // form.
            Assert.Equal(new[] { seq, "Feed trip", "2026-05-06 09:00", "2026-05-07 18:00", "#a8d5ff", "ORGAN", "feed", "Room 1" },
                         new[] { "id", "title", "start", "end", "backgroundColor", "category", "writer", "location" }.Select(k => (string)all[1][k]));
            // The category filter is a quoted list, which InList unquotes into parameters.
            Assert.Equal(new[] { "Feed trip" }, Portal.Feed(cookie, "2026-05-01", "2026-05-31", "category", "'ORGAN'").Select(e => (string)e["title"]));

            Portal.NewSchedule(Portal.Cookie("feed_peer"), "Peer visit", "2026-05-11 09:00", "2026-05-11 10:00");
            // With sharedemail set, the feed shows that peer's schedule; the constraint holds the
            // viewer's alias.
            JToken peer = Portal.Feed(cookie, "2026-05-01", "2026-05-31", "sharedemail", "feed_peer").Single();
            Assert.Equal(new[] { "Peer visit", "feed" }, new[] { (string)peer["title"], (string)peer["constraint"] });
        }

        [Fact]
        public void DetailGivesTheRowWithItsTermAndRepeatTexts()
        {
            string cookie = Portal.Cookie("detail", lang: "en");
            string seq = Portal.NewSchedule(cookie, "Detail review", "2026-06-01 14:00", "2026-06-01 15:30", "p12", "mm", "p13", "1", "p14", "20991231");

            JToken row = Portal.CallJson(cookie, "mode", "view", "id", seq)["totalschedule0"][0];

            // An en cookie gives the English date texts; a monthly repeat with a future expiry
            // shows the repeat row and no expired mark.
            Assert.Equal(new[] { "Detail review", "June 1", "Monday, June 1, 2026 2:00 PM ~ Monday, June 1, 2026 3:30 PM", "block;", "1개월마다 반복 (2099-12-31까지)", "none;", "Y", "Y" },
                         new[] { "TITLE", "TODAY", "SCHEDULE_TERM", "REPEAT_VIEW", "REPEAT", "EXPIRE_SCHEDULE", "IS_MODIFY", "IS_DEL" }.Select(k => (string)row[k]));
        }

        [Fact]
        public void CreateStoresTheScheduleAndRefusesANonNumberType()
        {
            string cookie = Portal.Cookie("creator");
            // p4 sets the colour, which the feed then returns as backgroundColor.
            string seq = Portal.NewSchedule(cookie, "Created", "2026-04-02 08:00", "2026-04-02 09:00", "p4", "#123456", "p3", "9");

            Assert.Equal("#123456", (string)Portal.Feed(cookie, "2026-04-01", "2026-04-30").Single(e => (string)e["id"] == seq)["backgroundColor"]);
            // A p3 that is not a number makes the handler answer "false", and no row is stored.
            Assert.Equal("false", (string)Portal.CallJson(cookie, "mode", "schins", "p3", "x", "p7", "Not a type", "p9", "2026-04-02", "p10", "2026-04-02", "p13", "0", "p14", "0")["msg"]);
            Assert.Equal("0", Portal.Sql("SELECT count(*) FROM TOTALSCHEDULE WHERE TITLE = 'Not a type';"));
        }

        [Fact]
        public void ModifyChangesTheFieldsAndReplacesTheShares()
        {
            string cookie = Portal.Cookie("modifier");
            // p20 gives one user share, to mod_old.
            string seq = Portal.NewSchedule(cookie, "Before", "2026-04-06 08:00", "2026-04-06 09:00", "p19", "N", "p20", "U;mod_old;old@corp.com");

            Portal.Call(Portal.Cookie("intruder"), "mode", "schmod", "seq", seq, "p3", "1", "p7", "Intruded", "p9", "2026-04-06 08:00", "p10", "2026-04-06 09:00", "p13", "0", "p14", "0");
            // The intruder's modify touches no row, because the update is filtered by the writer.
            Assert.Equal("Before", Portal.Sql("SELECT TITLE FROM TOTALSCHEDULE WHERE SEQ = " + seq + ";"));
            JObject answer = Portal.CallJson(cookie, "mode", "schmod", "seq", seq, "p1", "ORGAN", "p2", "2026-12-01", "p3", "3", "p7", "After", "p9", "2026-04-07 13:00", "p10", "2026-04-07 15:00",
                                             "p11", "ORGAN", "p12", "00", "p13", "0", "p14", "0", "p19", "N", "p20", "U;mod_new;new@corp.com", "p21", "N", "p22", "N", "p23", "N");

            Assert.Equal("true", (string)answer["msg"]);
            // Modifying drops the old share and adds the new one; type 3 is shown as "#c1f49c".
            Assert.Empty(Portal.Feed(Portal.Cookie("mod_old"), "2026-04-01", "2026-04-30"));
            JToken shared = Portal.Feed(Portal.Cookie("mod_new"), "2026-04-01", "2026-04-30").Single();
            Assert.Equal(new[] { "After", "2026-04-07 13:00", "2026-04-07 15:00", "#c1f49c" },
                         new[] { "title", "start", "end", "backgroundColor" }.Select(k => (string)shared[k]));
        }

        [Fact]
        public void DeleteRemovesOnlyTheWritersOwnSchedule()
        {
            string cookie = Portal.Cookie("deleter");
            string seq = Portal.NewSchedule(cookie, "To delete", "2026-04-08 08:00", "2026-04-08 09:00");

            Assert.Equal("false", (string)Portal.CallJson(Portal.Cookie("intruder"), "mode", "schdel", "p1", seq)["suc"]);
            JObject answer = Portal.CallJson(cookie, "mode", "schdel", "p1", seq);
            Assert.Equal(new[] { "true", "삭제 하였습니다." }, new[] { (string)answer["suc"], (string)answer["msg"] });
            // A second delete finds no row and answers "false".
            Assert.Equal("false", (string)Portal.CallJson(cookie, "mode", "schdel", "p1", seq)["suc"]);
            Assert.Empty(Portal.Feed(cookie, "2026-04-01", "2026-04-30"));
        }

        [Fact]
        public void MoveShiftsTheStartAndKeepsTheDuration()
        {
            string cookie = Portal.Cookie("mover");
            string seq = Portal.NewSchedule(cookie, "Moving", "2026-07-01 09:00", "2026-07-01 10:30");

            Assert.Equal("false", (string)Portal.CallJson(Portal.Cookie("intruder"), "mode", "scheduleMove", "p1", seq, "p2", "2026-07-02")["rst"]);
            Assert.Equal("true", (string)Portal.CallJson(cookie, "mode", "scheduleMove", "p1", seq, "p2", "2026-07-03")["rst"]);
            // A date-only move keeps 09:00 and the 1:30 length.
            Assert.Equal("2026-07-03 09:00|2026-07-03 10:30", Portal.Sql("SELECT START_DT, END_DT FROM TOTALSCHEDULE WHERE SEQ = " + seq + ";"));
            Assert.Equal("true", (string)Portal.CallJson(cookie, "mode", "scheduleMove", "p1", seq, "p2", "2026-07-04 23:00")["rst"]);
            // A move with a time keeps the length across midnight.
            Assert.Equal("2026-07-04 23:00|2026-07-05 00:30", Portal.Sql("SELECT START_DT, END_DT FROM TOTALSCHEDULE WHERE SEQ = " + seq + ";"));
        }

        [Fact]
        public void WithoutSignInTheHandlerAnswersNothingAndChangesNothing()
        {
            // Without a cookie, the handler still answers 200 but with an empty body, and nothing
            // is stored.
            Assert.Equal("", Portal.Call(null, "mode", "schins", "p3", "1", "p7", "Anonymous", "p9", "2026-04-02", "p10", "2026-04-02", "p13", "0", "p14", "0"));
            Assert.Equal("0", Portal.Sql("SELECT count(*) FROM TOTALSCHEDULE WHERE TITLE = 'Anonymous';"));
        }

        [Fact]
        public void IndexPageShowsTheMiniCalendar()
        {
            Assert.Contains("<iframe src=\"TotalSchedule_Mini.aspx\"", Portal.Page(Portal.Cookie("viewer"), "index.aspx"));
        }

        [Fact]
        public void WebForm1IsAnEmptyFormPage()
        {
            Assert.Contains("<form method=\"post\" action=\"WebForm1.aspx\" id=\"form1\">", Portal.Page(null, "WebForm1.aspx"));
        }
    }
}
