/*
 * Renders a contact group page for a logged-in user who holds the 邮件 role. Page_Load configures
 * the master and the left menu, reads the group ID, and resolves view, admin and manage rights. It
 * then either builds the toolbar, the contact grid and its start-up script, or shows a
 * no-permission notice. The rights flags decide what ContactClass puts in the toolbar and grid,
 * and whether the client script receives a verify code.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using PublicADONET;
using CustomizedWCFLogic;
using PublicFunctions.MailServer.Accounts;
using PublicFunctions;
using System.Web.Script.Serialization;
using CustomizedWCFLogic.ServiceFactory;
using MailServer.UserControls.PageLeftMenuType;

namespace MailServer
{
    public partial class Contact : UserPageBaseClass
    {

        /// <summary>
        /// 页面初始化处理
        /// </summary>
        public Contact()
        {
            // Pages derived from UserPageBaseClass declare the role they need; this one asks for
            // 邮件.
            this.RequiredUserMailServerRole = ProjectSetting.UserMailServerRoleEnum.邮件;
        }

        /// <summary>
        /// 页面加载时指定的动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Nothing is rendered for a user who is not logged in; master setup and the left menu
            // are skipped as well.
            if (UserInfo.IsLoggin)
            {
                //页面配置
                PageSetting();

                //左侧菜单
                PageLeftMenu.CheckUserObject = this.CheckUserObject;
                PageLeftMenu.UserInfo = this.UserInfo;

                // ID selects the contact group. NoMailContactCategory is a flag passed through to
                // the list and to the client script.
                long MailContactCategoryID = ConvertData.ConvertLong(PublicFunctions.PublicFunctions.GetClientData("ID", FormActionEnum.搜索));
                bool NoMailContactCategory = ConvertData.ConvertToBool(PublicFunctions.PublicFunctions.GetClientData("NoMailContactCategory", FormActionEnum.搜索));
                bool hasAdminPermission = false;
                // Manage rights start true only for ID 0, and for any other ID HasPermission may
                // raise both flags through ref. With ID 0 the || short-circuits, so HasPermission
                // is never called: view and manage are granted and admin stays false.
                bool hasManagePermission = MailContactCategoryID == 0;
                //验证权限
                bool hasPermissionToView = MailContactCategoryID == 0
                    || ContactClass.MailContactCategoryClass.HasPermission(UserInfo.UserGuid, MailContactCategoryID, ref hasAdminPermission, ref hasManagePermission);
                if (hasPermissionToView)
                {
                    //联系人工具栏
                    string toolBarHTML = ContactClass.GetToolBarHTML(UserInfo, MailContactCategoryID, hasAdminPermission, hasManagePermission);
                    PageTopToolbarLiteral.Text = toolBarHTML;

                    StringBuilder allContent = new StringBuilder();
                    string MailContactGridTitle = "";
                    DataTable MailContactTable = null;
                    //表格内容
                    allContent.Append(ContactClass.GetMailContactList(UserInfo, MailContactCategoryID, NoMailContactCategory, hasAdminPermission, hasManagePermission, out MailContactGridTitle, out MailContactTable, false));

                    // Only users with manage rights get a verify code, made by MD5.MD5Data over
                    // PublicSetting.MD5String, the user guid and the group ID (for ID 42, "42"
                    // follows the guid). Everyone else gets an empty string.
                    string VerifyCode = hasManagePermission ? MD5.MD5Data(PublicSetting.MD5String + UserInfo.UserGuid + MailContactCategoryID) : "";
                    //页面初始化脚本
                    allContent.Append("<script type=\"text/javascript\">" + "DomReady(function(){ContactClass.InitiateMailContactGrid();});" + "var MailContactCategoryID=\"" + MailContactCategoryID + "\";" + "var VerifyCode=\"" + VerifyCode + "\";" + "var NoMailContactCategory=" + NoMailContactCategory.ToString().ToLower() + ";" + "</script>");
                    // The grid markup is followed by a script that declares MailContactCategoryID,
                    // VerifyCode and a lowercase true/false NoMailContactCategory as globals, and
                    // starts ContactClass.InitiateMailContactGrid on DomReady; all of it goes into
                    // one literal.
                    MainContentLiteral.Text = allContent.ToString();
                }
                else
                {
                    // Denied users see only this notice, and the toolbar literal stays empty.
                    MainContentLiteral.Text = "<div class='AlertMsgDIVNew'>对不起，您无权查看此联系组！</div>";
                }
            }
        }

        /// <summary>
        /// 页面设置事件处理
        /// </summary>
        private void PageSetting()
        {
            //页面主母板设置
            WebContentMasterPageParameterClass  tmpWebContentMasterPageParameterClass = new WebContentMasterPageParameterClass() { 
                NeedCheckUserIsLoggin = true, 
                MetaContentObject = new MetaContentClass("通迅录 - 最好用的企业邮箱", "", ""), 
            };

            // The cast requires this page to use MasterPage. The menu category is later handed to
            // PageHeader by the master.
            MailServer.MasterPage.MasterPage tmpMasterPage = (MailServer.MasterPage.MasterPage)this.Master;
            tmpMasterPage.WebContentMasterPageParameter = tmpWebContentMasterPageParameterClass;
            tmpMasterPage.PageHeaderMenuCategory = ProjectSetting.PageHeaderMenuCategoryEnum.通讯录;
        }
    }
}
