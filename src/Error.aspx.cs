/*
 * Shows the message passed in the msg query value, or a generic notice, with a button leading back
 * to WebMail.aspx under the site base path.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PublicFunctions;
using PublicFunctions.DBHelper;
using PublicFunctions.MailServer;
using PublicFunctions.MailServer.Accounts;
using PublicFunctions.Button;

namespace MailServer
{
    /// <summary>
    /// 系统页面运行错误时转向的页面
    /// </summary>
    public partial class Error : System.Web.UI.Page
    {
        /// <summary>
        /// 页面加载时指定的动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            string tmpMsg = Request.QueryString["msg"];
            // The message is HTML-encoded before it goes into the div, and a missing or empty msg
            // falls back to the generic text.
            MainContentDIV.InnerHtml = Check.IsNull(tmpMsg) ? "系统遇到了异常，请重试！" : HttpUtility.HtmlEncode(tmpMsg);
            ToolBarDIV.InnerHtml = new RoundButton(RoundButtonTypeEnum.返回) { Text = "返回首页", ClickEventSetting = PublicFunctions.PublicFunctions.GetWebSiteBasePath() + "WebMail.aspx" }.ToHTML();
        }


    }
}
