/*
 * Drives the running program for the tests. It posts forms to its handler, fetches its pages and
 * runs SQL against its database through the sqlite3 command-line tool. TS_ROOT and TS_URL locate
 * the database and the site. The static constructor seeds the departments the tests use. Parallel
 * runs are turned off because every test shares that one database.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TotalScheduleNew.Tests
{
    /// <summary>
    /// Talks to the program that test.sh started (TS_URL) and to its database (under TS_ROOT).
    /// </summary>
    public static class Portal
    {
        public static readonly string Root = Environment.GetEnvironmentVariable("TS_ROOT");
        /// <summary>
        /// If TS_ROOT is unset, Path.Combine throws and the type fails to initialise.
        /// </summary>
        public static readonly string MailFolder = Path.Combine(Root, "src/App_Data/mail");
        private static readonly string Url = Environment.GetEnvironmentVariable("TS_URL");
        /// <summary>
        /// With cookie handling off, each request carries only the Cookie header given to it, so no
        /// sign-in carries over from one call to the next.
        /// </summary>
        private static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false });

        static Portal()
        {
            // OR IGNORE lets repeated runs skip rows already there. The values are positional, so
            // they follow the table's column order.
            Sql("INSERT OR IGNORE INTO EP_DEPT VALUES ('D100','Sales','C1',NULL), ('D110','Sales 1','C1','D100'), ('D200','Plant','C2',NULL);");
        }

        public static string Cookie(string alias, string dept = "D100", string comp = "C1", string roles = "", string lang = "ko")
        {
            // Fills the EPLogin sub-keys that LoginCookieHelper reads. The UUID is "u-" plus the
            // alias, and the values are not URL-encoded, so a role list with commas passes as
            // written.
            return string.Format("EPLogin=EmailAlias={0}&UserName={0}&UUID=u-{0}&CompCode={1}&DeptCode={2}&UserLanguage={3}&UserRoleList={4}", alias, comp, dept, lang, roles);
        }

        /// <summary>
        /// Posts name, value, name, value … to the handler.
        /// </summary>
        public static string Call(string cookie, params string[] pairs)
        {
            var form = new List<KeyValuePair<string, string>>();
            // pairs must have an even length; an odd one fails on the last name.
            for (int i = 0; i < pairs.Length; i += 2)
                form.Add(new KeyValuePair<string, string>(pairs[i], pairs[i + 1]));
            var request = new HttpRequestMessage(HttpMethod.Post, Url + "/Contents_Portal_Train/TotalScheduleNew/AjaxHandler.ashx") { Content = new FormUrlEncodedContent(form) };
            return Send(request, cookie);
        }

        public static JObject CallJson(string cookie, params string[] pairs)
        {
            return JObject.Parse(Call(cookie, pairs));
        }

        public static string Page(string cookie, string page)
        {
            return Send(new HttpRequestMessage(HttpMethod.Get, Url + "/Edu/ExternalApps/_Intent/TotalSchedule_M/" + page), cookie);
        }

        private static string Send(HttpRequestMessage request, string cookie)
        {
            if (cookie != null)
                request.Headers.Add("Cookie", cookie);
            HttpResponseMessage response = client.SendAsync(request).Result;
            // Any status but 200 fails the calling test at this point.
            Assert.Equal(200, (int)response.StatusCode);
            return response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Creates a schedule through mode=schins; more = further p-name, value pairs. Returns its SEQ.
        /// </summary>
        public static string NewSchedule(string cookie, string title, string start, string end, params string[] more)
        {
            // Default fields for a single private schedule: p12 "00" is not a repeat unit and p14
            // "0" is no expiry. Later pairs in more overwrite these entries.
            var form = new Dictionary<string, string> { { "mode", "schins" }, { "p1", "PRIVA" }, { "p2", "2026-12-01" }, { "p3", "1" }, { "p6", "Room 1" }, { "p7", title }, { "p8", "text" },
                                                        { "p9", start }, { "p10", end }, { "p11", "PRIVA" }, { "p12", "00" }, { "p13", "0" }, { "p14", "0" }, { "p19", "Y" }, { "p20", "" },
                                                        { "p21", "N" }, { "p22", "N" }, { "p23", "N" } };
            for (int i = 0; i < more.Length; i += 2)
                form[more[i]] = more[i + 1];
            Assert.Equal("true", (string)CallJson(cookie, form.SelectMany(p => new[] { p.Key, p.Value }).ToArray())["msg"]);
            // The SEQ is found by title, so each test uses its own title. The title goes into the
            // SQL as written and must not contain a quote.
            return Sql(string.Format("SELECT max(SEQ) FROM TOTALSCHEDULE WHERE TITLE = '{0}';", title));
        }

        /// <summary>
        /// The calendar feed (mode=ww) of [start, end] without the company calendar.
        /// </summary>
        public static JToken[] Feed(string cookie, string start, string end, params string[] more)
        {
            var pairs = new[] { "mode", "ww", "start", start, "end", end, "today", start }.Concat(more).ToArray();
            // Drops the company-calendar entries, whose category is "9".
            return JArray.Parse(Call(cookie, pairs)).Where(e => (string)e["category"] != "9").ToArray();
        }

        public static string Sql(string sql)
        {
            var info = new ProcessStartInfo("sqlite3", "\"" + Path.Combine(Root, "src/App_Data/TotalSchedule.db") + "\"")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false
            };
            using (Process process = Process.Start(info))
            {
                // Waits up to 5 seconds for locks held by the running program.
                process.StandardInput.WriteLine(".timeout 5000");
                process.StandardInput.WriteLine(sql);
                process.StandardInput.Close();
                // Reads all output before waiting, so a full pipe cannot stall the child. Several
                // columns come back joined by "|".
                string output = process.StandardOutput.ReadToEnd().Trim();
                process.WaitForExit();
                return output;
            }
        }
    }
}
