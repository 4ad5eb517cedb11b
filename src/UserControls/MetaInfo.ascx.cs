/*
 * User control with an empty load handler; any meta content it produces comes from its markup, not
 * from this class.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using MailServer.Class;

namespace MailServer.UserControls
{
    /// <summary>
    /// 加载meta中的内容
    /// </summary>
    public class MetaInfo : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
