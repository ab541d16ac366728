using System.Data;

namespace EP.PA.Contents.TotalSchedule
{
    /// <summary>
    /// 통합일정 조회방법(내 일정 공유) 목록
    /// </summary>
    public static class ShareHelper
    {
        /// <summary>
        /// 내가 일정을 공유한 사람 목록 (page번째 size건)
        /// </summary>
        public static DataTable MakeShareUserList(string uuid, int page, int size)
        {
            using (ProcTrains proc = new ProcTrains())
            {
                return proc.listShareUser(uuid, false, page, size);
            }
        }

        /// <summary>
        /// 나에게 일정을 공유한 사람 목록 (page번째 size건)
        /// </summary>
        public static DataTable MakeSharedUserList(string uuid, int page, int size)
        {
            using (ProcTrains proc = new ProcTrains())
            {
                return proc.listShareUser(uuid, true, page, size);
            }
        }
    }
}
