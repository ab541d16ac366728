/*
 * An ASP.NET page built on DefaultWebBase with an empty load handler. Whatever it shows comes from
 * its markup and from what the base class does during the page lifecycle.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Dev.Common.Rules;
using Dev.Common.Services;
using Dev.Web.Base;
using Dev.Web.Common.CommonHelper;
using Dev.Web.Common.Rules;
using Dev.Web.Common.Services;
using Dev.Web.Common.Vacation;

using EP.PA.Portal.EAM;

using HR.XmlLocalization;

namespace TotalScheduleNew
{
    public partial class index : DefaultWebBase
    {
        #region [Page_Load]
        protected void Page_Load(object sender, EventArgs e)
        {

        }
        #endregion
    }
}
