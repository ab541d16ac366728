// Stand-in for the portal's common helpers (Dev.Web.Common): JSON through Newtonsoft.Json,
// and the data-table check.
using System.Data;
using Newtonsoft.Json;

namespace Dev.Web.Common
{
    public static class JsonSerializer
    {
        public static string GetJSONString(object data)
        {
            return JsonConvert.SerializeObject(data);
        }
    }

    public static class WebUtilMethod
    {
        public static bool IsValidDt(DataTable dt)
        {
            return dt != null && dt.Rows.Count > 0;
        }
    }
}
