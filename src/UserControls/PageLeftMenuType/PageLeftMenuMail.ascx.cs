/*
 * Fills the mail left menu with HTML from WebMailEngine.GetPageLeftMenuMailHTML. WebMail sets
 * UserInfo, CheckUserObject and WebMailEngineParameter in its own Page_Load, which ASP.NET runs
 * before this child control's Page_Load, so the values are in place when the menu is built.
 * Without a logged-in user the literal gets no menu HTML.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using PublicFunctions;

using static CustomizedWCFLogic.ProjectSetting;
using CustomizedWCFLogic.ServiceFactory;

namespace MailServer.UserControls.PageLeftMenuType
{
    #region 邮件
    public class PageLeftMenuMail : UserControl
    {
        #region 控件
        protected System.Web.UI.WebControls.Literal MenuContentLiteral;
        #endregion

        #region 属性
        public CheckUserClass CheckUserObject { get; set; }
        public UserInfoModel UserInfo { get; set; }
        public CustomizedWCFLogic.ServiceFactory.WebMailEngine.WebMailEngineParameterClass WebMailEngineParameter { get; set; }
        #endregion

        #region 方法
        protected void Page_Load(object sender, EventArgs e)
        {
            if (UserInfo != null && UserInfo.IsLoggin)
            {
                //邮件左侧菜单
                this.MenuContentLiteral.Text = WebMailEngine.GetPageLeftMenuMailHTML(WebMailEngineParameter, UserInfo);
            }
        }
        #endregion
    }
    #endregion
}
