// Stand-ins for the portal's EAM services (EP.PA.Portal.EAM):
// ProcUser is the user directory, read from the tables EP_USER and EP_DEPT of this database;
// EpMailHelper stands in for the mail server: send() writes each message as one file
// into the folder of appSetting "MailDropFolder" (default App_Data/mail).
using System;
using System.Configuration;
using System.Data;
using System.IO;
using EP.PA.Contents.TotalSchedule;

namespace EP.PA.Portal.EAM
{
    public class ProcUser
    {
        /// <summary>
        /// Members of the dept, and of all its sub-depts when subDeptYN is "Y".
        /// </summary>
        public DataTable listPhoneManage(string deptCode, string type, string subDeptYN, string keyword)
        {
            using (ProcTrains proc = new ProcTrains())
            {
                return proc.Fill(@"WITH RECURSIVE DEPT(DEPT_CODE) AS (
                                       SELECT @p0 UNION SELECT d.DEPT_CODE FROM EP_DEPT d JOIN DEPT ON d.PARENT_DEPT_CODE = DEPT.DEPT_CODE WHERE @p1 = 'Y')
                                   SELECT EMAIL_ALIAS, USER_NAME FROM EP_USER WHERE DEPT_CODE IN (SELECT DEPT_CODE FROM DEPT)", deptCode, subDeptYN);
            }
        }
    }

    public class EpMailHelper : IDisposable
    {
        private string from, to, subject, body;

        public void setFrom(string value) { from = value; }
        public void setTo(string value) { to = value; }
        public void setSubject(string value) { subject = value; }
        public void setHTMLBody(string value) { body = value; }

        public void send()
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["MailDropFolder"] ?? "App_Data/mail");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, string.Format("{0:yyyyMMddHHmmssfff}-{1:N}.eml", DateTime.Now, Guid.NewGuid())),
                              string.Format("From: {0}\r\nTo: {1}\r\nSubject: {2}\r\nContent-Type: text/html; charset=utf-8\r\n\r\n{3}\r\n", from, to, subject, body));
        }

        public void Dispose() { }
    }
}
