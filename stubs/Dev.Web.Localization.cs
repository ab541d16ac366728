// Stand-in for the portal's message resources (Dev.Web.Localization): only the messages
// this part uses, Korean for a "ko" culture and English otherwise.
namespace Dev.Web.Localization
{
    public class LocalRes
    {
        private readonly bool ko;

        public LocalRes(string cultureName)
        {
            ko = cultureName != null && cultureName.StartsWith("ko");
        }

        public string lng_msg_TotalSchedule_015 { get { return ko ? "{0}일마다 반복 ({1}까지)" : "Every {0} day(s) until {1}"; } }
        public string lng_msg_TotalSchedule_016 { get { return ko ? "{0}주마다 반복 ({1}까지)" : "Every {0} week(s) until {1}"; } }
        public string lng_msg_TotalSchedule_017 { get { return ko ? "{0}개월마다 반복 ({1}까지)" : "Every {0} month(s) until {1}"; } }
        public string lng_msg_TotalSchedule_018 { get { return ko ? "{0}년마다 반복 ({1}까지)" : "Every {0} year(s) until {1}"; } }
        public string lng_msg_none_shared_user { get { return ko ? "공유된 사용자가 없습니다." : "There is no shared user."; } }
        public string lng_msg_share_event_mail1 { get { return ko ? "{0}({1})님의 일정이 공유되었습니다." : "{0}({1}) shared a schedule with you."; } }
        public string lng_msg_share_event_mail2 { get { return ko ? "<p><strong>{0}({1})</strong>님의 일정이 공유되었습니다.<br/>" : "<p><strong>{0}({1})</strong> shared a schedule with you.<br/>"; } }
        public string lng_msg_share_event_mail3 { get { return ko ? "공유된 일정은 통합일정 서비스에서 확인이 가능합니다.</p>" : "You can see it in the Total Schedule service.</p>"; } }
    }
}
