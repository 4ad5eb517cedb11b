/*
 * Shows one mail to a logged-in user. Page_Load reads the row index, mail GUID and verify code,
 * builds WebMailEngine parameters for the user, shares them with the left menu, and asks ViewMail
 * for the rendered mail. If ViewMail reports that the mail belongs to another folder, the user is
 * redirected to the compose page for that GUID, with a back link to the drafts list. Otherwise the
 * top toolbar and the mail body are filled in, or an alert replaces them. PageSetting configures
 * the main master page with the Mail header category.
 */
using System;
using System.Text;
using Button = PublicFunctions.Button;
using PublicFunctions;
using CustomizedWCFLogic;
using PublicADONET;

namespace MailServer
{
    /// <summary>
    /// ReadMail 的摘要说明
    /// </summary>
    public class ReadMail : UserPageBaseClass
    {
        protected System.Web.UI.WebControls.Literal AllJSFunctionLiteral;
        protected MailServer.UserControls.PageLeftMenuType.PageLeftMenuMail PageLeftMenu;
        protected System.Web.UI.WebControls.Literal PageTopToolbarLiteral;
        protected System.Web.UI.WebControls.Literal MainContentLiteral;

        public ReadMail()
        {
            // The required role is assigned at construction, ahead of every page event.
            this.RequiredUserMailServerRole = CustomizedWCFLogic.ProjectSetting.UserMailServerRoleEnum.User;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (UserInfo.IsLoggin)
            {
                PageSetting();

                long RowIndex = PublicFunctions.ConvertData.ConvertLong(PublicFunctions.PublicFunctions.GetClientData("RowIndex", FormActionEnum.Get, true));
                string MailGuid = PublicFunctions.PublicFunctions.GetClientData("MailGuid", FormActionEnum.Get, true);
                string VerifyCode = PublicFunctions.PublicFunctions.GetClientData("VerifyCode", FormActionEnum.Get, true);

                // A RowIndex below zero counts as missing input, the same as an empty GUID or
                // verify code; zero and above pass.
                if (Check.IsNull(MailGuid) || Check.IsNull(VerifyCode) || RowIndex < 0)
                {
                    MainContentLiteral.Text = "<div class='AlertMsgDIVNew'>必要参数缺失！</div>";
                }
                else
                {
                    bool IsMailOnly = PublicFunctions.ConvertData.ConvertToBool(PublicFunctions.PublicFunctions.GetClientData("IsMailOnly", FormActionEnum.Get, true));

                    CustomizedWCFLogic.ServiceFactory.WebMailEngine.WebMailEngineParameterClass wmep = new CustomizedWCFLogic.ServiceFactory.WebMailEngine.WebMailEngineParameterClass(this.UserInfo.UserGuid, PublicFunctions.PublicFunctions.GetHttpContextRequestDictonary(FormActionEnum.Get));
                    // With IsMailOnly set, Folder is fixed from MessageType: "inbox" in any letter
                    // case gives "Inbox", and anything else, such as "sent" or "junk", gives
                    // "Sent".
                    if (IsMailOnly)
                    {
                        wmep.Folder = (PublicFunctions.PublicFunctions.GetClientData("MessageType", FormActionEnum.Get, true).ToLower() == "inbox" ? "Inbox" : "Sent");
                    }
                    // The left menu receives the page's own user objects and the same parameter
                    // instance, so it works from the folder chosen above.
                    PageLeftMenu.CheckUserObject = this.CheckUserObject;
                    PageLeftMenu.UserInfo = this.UserInfo;
                    PageLeftMenu.WebMailEngineParameter = wmep;

                    bool IsOtherFolderMail = false;
                    string ContactHTML = "";
                    // ViewMail returns the rendered mail and sets IsOtherFolderMail. The
                    // ContactHTML it outputs is replaced by the toolbar call below.
                    AjaxResultModel arm = CustomizedWCFLogic.ServiceFactory.WebMailEngine.ViewMail(wmep, this.UserInfo, MailGuid, VerifyCode, RowIndex, out ContactHTML, out IsOtherFolderMail, false, IsMailOnly);

                    if (IsOtherFolderMail)
                    {
                        // BackURL is URL-encoded because it contains its own query string. The
                        // return that follows stops any further rendering for this request.
                        Response.Redirect(ProjectSetting.WebsiteBaseURL + "Compose.aspx?MailGuid=" + MailGuid + "&BackURL=" + Server.UrlEncode(ProjectSetting.WebsiteBaseURL + "WebMail.aspx?Folder=Draft"));
                        return;
                    }
                    else
                    {
                        StringBuilder ContentBuilder = new StringBuilder();
                        if (arm.IsSuccess)
                        {
                            // The toolbar is built only after a successful view, using the same
                            // parameters, GUID, code and row index.
                            string ToolBarHTML = CustomizedWCFLogic.ServiceFactory.WebMailEngine.GetReadEmailToolBarHTML(wmep, this.UserInfo, MailGuid, VerifyCode, RowIndex, out ContactHTML);
                            PageTopToolbarLiteral.Text = ToolBarHTML;

                            ContentBuilder.Append(arm.Result);


                            // The serialized parameters become a global JavaScript variable for
                            // client code. A resize handler with the value 120 is registered on
                            // DOM ready, and the engine's own script follows in the same tag.
                            ContentBuilder.Append("<script type=\"text/javascript\">var WebMailEngineParameter=" + PublicFunctions.Serializer.SerializeJSON(wmep) + ";DomReady(function(){WebMailClass.BlindWindowResizeEvent(120);});" + arm.Script + "</script>");
                        }
                        else
                        {
                            ContentBuilder.Append("<div class='AlertMsgDIVNew'>" + arm.ErrorMsg + "</div>");
                        }

                        MainContentLiteral.Text = ContentBuilder.ToString();
                    }
                }
            }
        }

        #region 页面设置

        /// <summary>
        /// 页面设置
        /// </summary>
        private void PageSetting()
        {
            WebContentMasterPageParameterClass wcmpp = new WebContentMasterPageParameterClass();
            // Unlike the print page, this page requires a login, and it marks Mail as the active
            // header menu category.
            wcmpp.NeedCheckUserIsLoggin = true;
            wcmpp.MetaContentObject = new MetaContentClass("查看邮件 - 最好用的企业邮箱", "", "");

            MailServer.MasterPage.MasterPage mp = (MasterPage.MasterPage)this.Master;
            mp.WebContentMasterPageParameter = wcmpp;
            mp.PageHeaderMenuCategory = CustomizedWCFLogic.ProjectSetting.PageHeaderMenuCategoryEnum.Mail;
        }
        #endregion
    }
}
