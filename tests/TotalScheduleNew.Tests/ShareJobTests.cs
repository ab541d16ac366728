/*
 * Exercises the calendar share modes of the running program over HTTP through the Portal helpers:
 * rows are seeded with SQL, each mode is called with a user's cookie, and the JSON answer and the
 * newest file in the mail folder are checked. Share seeds two directory users and creates a share,
 * and its key feeds the delete and approve tests. Each test uses its own user names, so rows left
 * by one test do not change another's lists. The last test checks which viewers' feeds show a
 * schedule item for a parent and child department.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TotalScheduleNew.Tests
{
    /// <summary>
    /// J9–J14 and the shares of J5 over HTTP through the started program.
    /// </summary>
    public class ShareJobTests
    {
        static ShareJobTests()
        {
            // Seeds department D300 with child D310 and one user in each for the last test; INSERT
            // OR IGNORE lets the rows already exist without failing.
            Portal.Sql("INSERT OR IGNORE INTO EP_DEPT VALUES ('D300','Lab','C1',NULL), ('D310','Lab 1','C1','D300');"
                     + "INSERT OR IGNORE INTO EP_USER VALUES ('lab_head','Head','u-lab_head','D300','C1'), ('lab_one','One','u-lab_one','D310','C1');");
        }

        private static string[] Aliases(JObject answer)
        {
            return answer["data"].Select(row => (string)row["EMAIL_ALIAS"]).ToArray();
        }

        private static string LastMailTo()
        {
            // Takes the file whose name sorts last as the newest mail, so this relies on file
            // names sorting in the order the mails are written.
            string file = new DirectoryInfo(Portal.MailFolder).GetFiles().OrderBy(f => f.Name).Last().FullName;
            // Index 1 is the second line of the mail, which the tests compare as its "To: "
            // header.
            return File.ReadAllLines(file)[1];
        }

        /// <summary>
        /// owner shares the whole calendar with target (both in the directory); returns the share key.
        /// </summary>
        private static string Share(string owner, string target)
        {
            Portal.Sql(string.Format("INSERT OR IGNORE INTO EP_USER VALUES ('{0}','{0} name','u-{0}','D100','C1'), ('{1}','{1} name','u-{1}','D100','C1');", owner, target));
            // p1 holds entries of the form "name,address,id;"; here the target's display name,
            // address and u- id.
            JObject answer = Portal.CallJson(Portal.Cookie(owner), "mode", "shareins", "p1", string.Format("{0} name,{0}@corp.com,u-{0};", target));
            Assert.Equal("true", (string)answer["rst"]);
            // Single throws unless the target appears exactly once in the returned list.
            return (string)answer["data"].Single(row => (string)row["EMAIL_ALIAS"] == target)["SHARE_KEY"];
        }

        [Fact]
        public void ShareUserListGivesThePeopleIShareWithOrTheNoneMessage()
        {
            // A user with no shares still gets rst true, plus the no-shared-users message.
            JObject none = Portal.CallJson(Portal.Cookie("lonely"), "mode", "ShareUserList");
            Assert.Equal(new[] { "true", "공유된 사용자가 없습니다." }, new[] { (string)none["rst"], (string)none["msg"] });

            Share("j9_owner", "j9_target");
            Assert.Equal(new[] { "j9_target" }, Aliases(Portal.CallJson(Portal.Cookie("j9_owner"), "mode", "ShareUserList")));
        }

        [Fact]
        public void SharedUserListGivesThePeopleWhoShareWithMe()
        {
            Share("j10_owner", "j10_target");
            JObject answer = Portal.CallJson(Portal.Cookie("j10_target"), "mode", "SharedUserList");
            Assert.Equal(new[] { "j10_owner" }, Aliases(answer));
            // A new share starts unapproved with N; shareappr turns it to Y.
            Assert.Equal("N", (string)answer["data"][0]["APPROVE_YN"]);
        }

        [Fact]
        public void ShareInsAddsTheWellFormedEntriesAndMailsThem()
        {
            Portal.Sql("INSERT OR IGNORE INTO EP_USER VALUES ('j11_a','A','u-j11_a','D100','C1'), ('j11_b','B','u-j11_b','D100','C1');");
            // The middle entry has only two fields and is expected to be dropped while both
            // three-field entries are saved.
            JObject answer = Portal.CallJson(Portal.Cookie("j11_owner"), "mode", "shareins", "p1", "A,a@corp.com,u-j11_a;broken,entry;B,b@corp.com,u-j11_b");

            Assert.Equal(new[] { "true", "저장 하였습니다." }, new[] { (string)answer["rst"], (string)answer["msg"] });
            Assert.Equal(new[] { "j11_a", "j11_b" }, Aliases(answer));
            // The addresses of the saved entries appear in one header, each followed by a
            // semicolon.
            Assert.Equal("To: a@corp.com;b@corp.com;", LastMailTo());
        }

        [Fact]
        public void ShareDelRemovesTheRowAndGivesTheAskedList()
        {
            string key = Share("j12_owner", "j12_target");
            // p2 names the list to return after deleting; the target's SharedUserList is now
            // empty, so the none message comes back.
            JObject answer = Portal.CallJson(Portal.Cookie("j12_target"), "mode", "sharedel", "p1", key, "p2", "SharedUserList");

            Assert.Equal(new[] { "true", "공유된 사용자가 없습니다." }, new[] { (string)answer["rst"], (string)answer["msg"] });
            Assert.Empty(Aliases(Portal.CallJson(Portal.Cookie("j12_owner"), "mode", "ShareUserList")));
        }

        [Fact]
        public void ShareApprMarksTheShareApproved()
        {
            string key = Share("j13_owner", "j13_target");
            JObject answer = Portal.CallJson(Portal.Cookie("j13_target"), "mode", "shareappr", "p1", key);

            Assert.Equal(new[] { "true", "승인하였습니다." }, new[] { (string)answer["rst"], (string)answer["msg"] });
            Assert.Equal("Y", (string)answer["data"].Single()["APPROVE_YN"]);
        }

        [Fact]
        public void ReshareNotifyMailsAgain()
        {
            Share("j14_owner", "j14_target");
            // p1 is the address list that is mailed again.
            JObject answer = Portal.CallJson(Portal.Cookie("j14_owner"), "mode", "reshareNotify", "p1", "again@corp.com;");
            Assert.Equal(new[] { "true", "재발송 하였습니다." }, new[] { (string)answer["rst"], (string)answer["msg"] });
            Assert.Equal("To: again@corp.com;", LastMailTo());
        }

        [Fact]
        public void ScheduleSharesFollowTheShareList()
        {
            string cookie = Portal.Cookie("lab_writer", dept: "D300");
            string[] viewers = { "lab_user", "lab_head", "lab_one" };
            // Gives each viewer a cookie in their own department (lab_one D310, lab_head D300,
            // lab_user D100) and keeps those whose September feed has an item with the title.
            System.Func<string, string[]> seenBy = title => viewers.Where(v => Portal.Feed(Portal.Cookie(v, dept: v == "lab_one" ? "D310" : v == "lab_head" ? "D300" : "D100"), "2026-09-01", "2026-09-30")
                                                                                 .Any(e => (string)e["title"] == title)).ToArray();

            // a user item, mailed to its address
            Portal.NewSchedule(cookie, "To a user", "2026-09-01 10:00", "2026-09-01 11:00", "p19", "N", "p20", "U;lab_user;user@corp.com", "p22", "Y");
            // With p19=N only the listed user, lab_user, sees the item.
            Assert.Equal(new[] { "lab_user" }, seenBy("To a user"));
            Assert.Equal("To: user@corp.com", LastMailTo());

            // my dept without its sub-depts, the members mailed
            Portal.NewSchedule(cookie, "To my dept", "2026-09-02 10:00", "2026-09-02 11:00", "p21", "Y", "p22", "Y");
            // p21=Y reaches D300 alone, so lab_head sees it but lab_one in child D310 does not.
            Assert.Equal(new[] { "lab_head" }, seenBy("To my dept"));
            Assert.Equal("To: lab_head", LastMailTo());

            // the dept item of the list takes the sub-dept flag p23
            Portal.NewSchedule(cookie, "To my dept and below", "2026-09-03 10:00", "2026-09-03 11:00", "p20", "U;lab_user;user@corp.com|O;Lab;C1;D300;D300;;0", "p21", "Y", "p23", "Y");
            // The user item plus the D300 item with p23=Y reach all three viewers.
            Assert.Equal(viewers, seenBy("To my dept and below"));

            // free to all (p19=Y) and no dept share: no share rows
            string seq = Portal.NewSchedule(cookie, "Not shared", "2026-09-04 10:00", "2026-09-04 11:00", "p20", "U;lab_user;user@corp.com");
            // No p21 and p19 left to its free value, so no share rows are written for the item
            // despite the user item in p20.
            Assert.Equal("0", Portal.Sql("SELECT count(*) FROM TOTALSCHEDULE_SHARE WHERE SEQ = " + seq + ";"));
        }
    }
}
