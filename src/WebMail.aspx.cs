/*
 * Renders the mail center for a logged-in user. It configures the master page, gives the left mail
 * menu the user and a WebMailEngineParameterClass built from the request, and fills the toolbar
 * and mail list with HTML from WebMailEngine. The same parameter object is written into the page
 * as a JavaScript variable, so the client grid starts with the values the server used. Nothing is
 * rendered when the user is not logged in.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using PublicFunctions;
using PublicFunctions.MailServer;
using PublicFunctions.MailServer.Message;

using MailServer.MasterPage;
using MailServer.UserControls.PageLeftMenuType;

using CustomizedWCFLogic.ServiceFactory;



namespace MailServer
{
    #region 邮箱中心
    public class WebMail : UserPageBaseClass
    {
        #region 控件
        protected PageLeftMenuMail PageLeftMenu;

        protected System.Web.UI.WebControls.Literal PageTopToolbarLiteral;
        protected System.Web.UI.WebControls.Literal MainContentLiteral;
        #endregion

        #region 构造函数
        public WebMail()
        {
            // Hands UserPageBaseClass the required mail-server role before any page event runs;
            // this page asks for Normal.
            this.RequiredUserMailServerRole = CustomizedWCFLogic.ProjectSetting.UserMailServerRoleEnum.Normal;
        }
        #endregion

        #region 方法
        protected void Page_Load(object sender, EventArgs e)
        {
            if (UserInfo.IsLoggin)
            {
                StateObjectClass.Set<string>("aa", "aaaaa");


                PageSetting();
                CustomizedWCFLogic.ServiceFactory.WebMailEngine.WebMailEngineParameterClass WebMailEngineParameter = new CustomizedWCFLogic.ServiceFactory.WebMailEngine.WebMailEngineParameterClass(this.UserInfo.UserGuid, PublicFunctions.PublicFunctions.GetHttpContextRequestDictonary());
                // These must be set before the menu's own Page_Load, which ASP.NET runs after this
                // page's Load, or the menu would see nulls and stay empty.
                this.PageLeftMenu.CheckUserObject = this.CheckUserObject;
                this.PageLeftMenu.UserInfo = this.UserInfo;
                this.PageLeftMenu.WebMailEngineParameter = WebMailEngineParameter;
                //右侧工具栏
                string PageTopToolbarHTML = CustomizedWCFLogic.ServiceFactory.WebMailEngine.GetToolBarHTML(WebMailEngineParameter, UserInfo);
                this.PageTopToolbarLiteral.Text = PageTopToolbarHTML;


                //加载邮件列表
                System.Text.StringBuilder resultmsg = new System.Text.StringBuilder();
                string errmsg = "";
                string MainContentLiteralString = "";
                // If GetEmailList throws, its message replaces the list and the grid script is
                // still appended; the errmsg it returns is not shown.
                try
                {
                    MainContentLiteralString = CustomizedWCFLogic.ServiceFactory.WebMailEngine.GetEmailList(WebMailEngineParameter, UserInfo, out errmsg);
                }
                catch (Exception err)
                {
                    MainContentLiteralString = err.Message;
                }
                resultmsg.Append(MainContentLiteralString);
                // DomReady defers InitiateWebMailGrid until the document is ready; the parameter
                // sits in a global variable.
                resultmsg.Append("<script type=\"text/javascript\">var WebMailEngineParameter=" + PublicFunctions.Serializer.SerializeJSON(WebMailEngineParameter) + ";DomReady(function(){WebMailClass.InitiateWebMailGrid();});</script>");
                this.MainContentLiteral.Text = resultmsg.ToString();
            }
        }

        #region 根据参数设置本页
        private void PageSetting()
        {
            //Banner
            WebContentMasterPageParameterClass webMasterParameter = new WebContentMasterPageParameterClass();
            webMasterParameter.NeedCheckUserIsLoggin = true;
            webMasterParameter.MetaContentObject = new MetaContentClass("邮件中心 - 最好用的企业邮箱", "", "");
            // The cast throws InvalidCastException if this page is given a master of another type.
            MailServer.MasterPage.MasterPage PageMaster = (MailServer.MasterPage.MasterPage)this.Master;
            PageMaster.WebContentMasterPageParameter = webMasterParameter;
            //导航条
            PageMaster.PageHeaderMenuCategory = CustomizedWCFLogic.ProjectSetting.PageHeaderMenuCategoryEnum.Mail;
        }
        #endregion
        #endregion
    }
    #endregion
}
