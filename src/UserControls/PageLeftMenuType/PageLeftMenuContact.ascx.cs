/*
 * Fills the contact left menu with HTML from ContactClass.GetPageLeftMenuContactHTML. The host
 * page sets UserInfo before the control loads; CheckUserObject is held but not read here. The
 * current ID and the NoMailContactCategory flag are read from client data through GetClientData.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using PublicFunctions;

using CustomizedWCFLogic.ServiceFactory;

namespace MailServer.UserControls.PageLeftMenuType
{
    #region 通讯录
    public class PageLeftMenuContact : UserControl
    {
        #region 控件
        protected System.Web.UI.WebControls.Literal MenuContentLiteral;
        #endregion

        #region 属性
        public CheckUserClass CheckUserObject { get; set; }
        public UserInfoModel UserInfo { get; set; }
        #endregion

        #region 方法
        protected void Page_Load(object sender, EventArgs e)
        {
            // Without a logged-in user no menu HTML is produced and the literal is left as it was.
            if (UserInfo != null && UserInfo.IsLoggin)
            {
                //加载左侧菜单内容
                this.MenuContentLiteral.Text = ContactClass.GetPageLeftMenuContactHTML(this.UserInfo, PublicFunctions.PublicFunctions.GetClientData("ID"), PublicFunctions.ConvertData.ConvertToBool(PublicFunctions.PublicFunctions.GetClientData("NoMailContactCategory")));
            }
        }
        #endregion
    }
    #endregion
}
