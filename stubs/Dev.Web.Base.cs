// Stand-in for the portal framework's sign-in (Dev.Web.Base): the real portal fills the
// signed-in user from its login service. Here the user comes from the cookie "EPLogin",
// sub-keys EmailAlias, UserName, UUID, CompCode, DeptCode, UserLanguage, UserRoleList.
using System;
using System.Web;
using System.Web.UI;

namespace Dev.Web.Base
{
    public class WebUserInfo
    {
        public bool IsLogin { get; set; }
        public bool IsNative { get; set; }
        public string EmailAlias { get; set; }
        public string UserName { get; set; }
        public string UUID { get; set; }
        public string CompCode { get; set; }
        public string DeptCode { get; set; }
        public string UserLanguage { get; set; }
        public string UserRoleList { get; set; }
    }

    public class LoginCookieHelper
    {
        public LoginCookieHelper(WebUserInfo userInfo)
        {
            HttpCookie cookie = HttpContext.Current.Request.Cookies["EPLogin"];
            Func<string, string> value = key => cookie == null ? null : HttpUtility.UrlDecode(cookie.Values[key]);

            userInfo.EmailAlias = value("EmailAlias");
            userInfo.UserName = value("UserName");
            userInfo.UUID = value("UUID");
            userInfo.CompCode = value("CompCode");
            userInfo.DeptCode = value("DeptCode");
            userInfo.UserLanguage = value("UserLanguage");
            userInfo.UserRoleList = value("UserRoleList") ?? string.Empty;
            userInfo.IsLogin = !string.IsNullOrEmpty(userInfo.EmailAlias);
            userInfo.IsNative = userInfo.UserLanguage == "ko";
        }
    }

    public class DefaultWebBase : Page
    {
        protected WebUserInfo _userInfo = new WebUserInfo();

        protected override void OnInit(EventArgs e)
        {
            new LoginCookieHelper(_userInfo);
            base.OnInit(e);
        }
    }
}
