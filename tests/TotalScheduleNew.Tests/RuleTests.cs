/*
 * Checks the rules the jobs rest on through shared helpers and the running program. Weeks start on
 * Sunday and month day lists are built from the date. Repeating schedules are expanded until their
 * expiry, detail rows flag past and expired schedules, and the edit rights depend on roles and
 * company.
 */
using System.Linq;
using EP.PA.Contents.TotalSchedule;
using Xunit;

namespace TotalScheduleNew.Tests
{
    /// <summary>
    /// The rules the jobs rest on: the mini calendar's days, repeats, expiry, who may modify.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void WeekRunsFromSundayAndMonthFromTheFirst()
        {
            // 2026-12-31 is a Thursday, so its week runs from Sunday 12-27 into the next year.
            Assert.Equal(new[] { "2026-12-27", "2026-12-28", "2026-12-29", "2026-12-30", "2026-12-31", "2027-01-01", "2027-01-02" }, common.GetWeekDays("2026-12-31"));
            // A day that is itself a Sunday starts its own week.
            Assert.Equal("2026-03-01", common.GetWeekDays("2026-03-01")[0]);

            string[] february = common.GetMonthDays("2028-02-15");
            // 2028 is a leap year, so February has 29 days, from the 1st to the 29th.
            Assert.Equal(new[] { 29, 1, 29 }, new[] { february.Length, int.Parse(february[0].Substring(8)), int.Parse(february[28].Substring(8)) });
        }

        [Fact]
        public void RepeatsGiveEachOccurrenceInTheRangeUntilTheExpiry()
        {
            string cookie = Portal.Cookie("repeater");
            // Traced in listSchedule: 08-03 ends before 08-10, then 08-17 and 08-31 are shown, and
            // 09-14 passes the 08-31 expiry.
            Portal.NewSchedule(cookie, "Fortnightly", "2026-08-03 10:00", "2026-08-03 11:00", "p12", "ww", "p13", "2", "p14", "20260831");
            // Each month is offset from January 31, so shorter months clamp to their last day.
            Portal.NewSchedule(cookie, "Month end", "2026-01-31 18:00", "2026-01-31 19:00", "p12", "mm", "p13", "1", "p14", "20260430");

            Assert.Equal(new[] { "2026-08-17 10:00", "2026-08-31 10:00" },
                         Portal.Feed(cookie, "2026-08-10", "2026-09-30").Select(e => (string)e["start"]));
            Assert.Equal(new[] { "2026-02-28 18:00", "2026-03-31 18:00", "2026-04-30 18:00" },
                         Portal.Feed(cookie, "2026-02-01", "2026-05-31").Select(e => (string)e["start"]));
        }

        [Fact]
        public void DetailMarksPassedAndExpiredSchedules()
        {
            string cookie = Portal.Cookie("expirer");
            string expired = Portal.NewSchedule(cookie, "Expired repeat", "2019-01-01 10:00", "2019-01-01 11:00", "p12", "dd", "p13", "1", "p14", "20200101");
            string passed = Portal.NewSchedule(cookie, "Passed", "2020-01-01 10:00", "2020-01-01 11:00");
            string coming = Portal.NewSchedule(cookie, "Coming", "2099-01-01 10:00", "2099-01-01 11:00");

            // A repeat whose expiry has passed and a single schedule in the past both give
            // "block;"; one in the future gives "none;".
            Assert.Equal(new[] { "block;", "block;", "none;" },
                         new[] { expired, passed, coming }.Select(seq => (string)Portal.CallJson(cookie, "mode", "view", "id", seq)["totalschedule0"][0]["EXPIRE_SCHEDULE"]));
        }

        [Fact]
        public void OnlyTheWriterAndScheduleManagersMayModifyOrDelete()
        {
            string seq = Portal.NewSchedule(Portal.Cookie("author"), "Authority", "2026-10-01 10:00", "2026-10-01 11:00");
            string[] viewers =
            {
                Portal.Cookie("group_manager", "D200", "C2", "ROLE.USER,ROLE.MANAGER.SCHEDULEGSUSER"),
                Portal.Cookie("company_manager", roles: "ROLE.MANAGER.SCHEDULECSUSER"),
                Portal.Cookie("other_company_manager", "D200", "C2", "ROLE.MANAGER.SCHEDULECSUSER"),
                Portal.Cookie("colleague")
            };

            // A group manager of another company and a company manager of the writer's company C1
            // get "YY". A company manager of C2 and a plain colleague get "NN".
            Assert.Equal(new[] { "YY", "YY", "NN", "NN" }, viewers.Select(cookie =>
            {
                var row = Portal.CallJson(cookie, "mode", "view", "id", seq)["totalschedule0"][0];
                return (string)row["IS_MODIFY"] + (string)row["IS_DEL"];
            }));
        }
    }
}
