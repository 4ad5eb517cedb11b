/*
 * Renders a printable view of one mail without requiring a login. Page_Load reads the folder name,
 * mail GUID and verify code from the query string. It checks the code against one regenerated from
 * the GUID, loads the mail row from the table named by the folder, and passes that row to
 * WebMailEngine.DisplayEmail for rendering. On success it puts a print and close toolbar above the
 * mail HTML and queues a script that opens the print dialog once the DOM is ready; on any failure
 * the content area shows an alert instead. PageSetting runs on Init, before Page_Load, so the
 * master page has its settings first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CustomizedWCFLogic;
using PublicFunctions;
using Button = PublicFunctions.Button;

namespace MailServer
{
    /// <summary>
    /// 打印邮件
    /// </summary>
    public class PrintMail : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.Literal AllJSFunctionLiteral;
        protected System.Web.UI.WebControls.Literal PageLogoLiteral;
        protected System.Web.UI.HtmlControls.HtmlGenericControl MainContentDIV;

        public PrintMail()
        {
            // Hooking Init in the constructor makes PageSetting run ahead of Page_Load, so the
            // blank master page gets its parameters, including the no-login flag, early in the
            // page lifecycle.
            this.Init += delegate { PageSetting(); };
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            PageLogoLiteral.Text = ProjectSetting.GetWebsiteLogoPrint("");

            StringBuilder sb = new StringBuilder();
            string MessageType = PublicFunctions.PublicFunctions.GetClientData("MessageType", FormActionEnum.Get, true);
            string MailGuid = PublicFunctions.PublicFunctions.GetClientData("MailGuid", FormActionEnum.Get, true);
            string VerifyCode = PublicFunctions.PublicFunctions.GetClientData("VerifyCode", FormActionEnum.Get, true);

            // The verify code must equal the one ProjectSetting.BlindLink derives from the mail
            // GUID alone, so the link itself carries the access check. MessageType must consist
            // only of letters, digits or underscores, because it is placed directly into the SQL
            // text as a table name: "Inbox" passes, while "Inbox;x" or an empty value fails.
            if (Check.IsNull(MailGuid) || Check.IsNull(VerifyCode) || ProjectSetting.BlindLink.GenerateViewMailVerifyCodeNotLogin(MailGuid) != VerifyCode
                || !System.Text.RegularExpressions.Regex.IsMatch(MessageType ?? "", "^[A-Za-z0-9_]+$"))
            {
                MainContentDIV.InnerHtml = "<div class='AlertMsgDIVNew'>必要参数缺失！</div>";
            }
            else
            {
                bool IsAllImage = false;

                string BriefHTML = "";
                // The engine parameters use PublicSetting.NullGuid as the user, because this page
                // does not check for a login, and carry the whole query string dictionary; Folder
                // is then set to the validated table name.
                CustomizedWCFLogic.ServiceFactory.WebMailEngine.WebMailEngineParameterClass wmep = new CustomizedWCFLogic.ServiceFactory.WebMailEngine.WebMailEngineParameterClass(PublicSetting.NullGuid, PublicFunctions.PublicFunctions.GetHttpContextRequestDictonary(FormActionEnum.Get));
                wmep.Folder = MessageType;

                // arm starts as a fresh model so that the Script and IsSuccess checks after the
                // using block still have an object when no mail row is found.
                AjaxResultModel arm = new AjaxResultModel();
                using (PublicFunctions.DBHelper.RawDBHelper.SqlDataFactory SqlDataFactoryClient = new PublicFunctions.DBHelper.RawDBHelper.SqlDataFactory(PublicSetting.RawDBHelper_ApplicationSetting_ConnectionStringKey))
                {
                    Dictionary<string, string> MailDictionary = SqlDataFactoryClient.GetCellRowDictionary("select * from " + MessageType + " where MailGuid='" + MailGuid + "'", true);
                    // A row for the GUID comes back as a column-to-value dictionary; a count of
                    // zero is treated as "record does not exist".
                    if (MailDictionary.Count > 0)
                    {
                        // DisplayEmail receives a null user and an empty list along with the row,
                        // and returns the rendered mail in Result and any client code in Script.
                        arm = CustomizedWCFLogic.ServiceFactory.WebMailEngine.DisplayEmail(wmep, null, MailGuid, VerifyCode, MailDictionary, new List<string>(), out BriefHTML, out IsAllImage, true);
                        if (arm.IsSuccess)
                        {
                            Button.RoundButton PrintButtonClient = new PublicFunctions.Button.RoundButton(Button.RoundButtonTypeEnum.Print);
                            PrintButtonClient.Text = "打印邮件";
                            PrintButtonClient.ClickEventSetting = "javascript:window.print()";

                            Button.RoundButton CloseButtonClient = new PublicFunctions.Button.RoundButton(Button.RoundButtonTypeEnum.Cancel);
                            CloseButtonClient.Text = "关闭窗口";
                            CloseButtonClient.ClickEventSetting = "javascript:CloseWindow()";

                            // The two buttons sit in a NoPrint toolbar container, floated side by
                            // side with a ClearFloat div closing the float, and the mail HTML
                            // follows after it.
                            sb.Append("<div class='NoPrint PageDockBottomToolbarAlignLeft'>");
                            sb.Append("<div class='FloatLeft'>" + PrintButtonClient.ToHTML() + "</div>");
                            sb.Append("<div class='FloatLeft'>" + CloseButtonClient.ToHTML() + "</div>");
                            sb.Append("<div class='ClearFloat'></div>");
                            sb.Append("</div>");

                            sb.Append(arm.Result);
                            MainContentDIV.InnerHtml = sb.ToString();
                        }
                        else
                        {
                            MainContentDIV.InnerHtml = "<div class='Padding10'><div class='AlertMsgDIVNew'>" + arm.ErrorMsg + "</div></div>";
                        }
                    }
                    else
                    {
                        arm.ErrorMsg = "对不起，邮件记录不存在！";
                        MainContentDIV.InnerHtml = "<div class='Padding10'><div class='AlertMsgDIVNew'>" + arm.ErrorMsg + "</div></div>";
                    }
                }

                // The engine's script, if any, is written first in its own tag, so it is defined
                // before the DomReady block appended next.
                if (!Check.IsNull(arm.Script))
                {
                    AllJSFunctionLiteral.Text = "<script type=\"text/javascript\">" + arm.Script + "</script>";
                }

                // Appended with += so it follows any engine script. window.print() is included
                // only when rendering succeeded, so a failed or missing mail still gets a DomReady
                // call but no print dialog.
                AllJSFunctionLiteral.Text += "<script type=\"text/javascript\">DomReady(function(){" + (arm.IsSuccess ? "window.print();" : "") + "});</script>";
            }
        }

        #region 页面设置

        /// <summary>
        /// 页面设置
        /// </summary>
        private void PageSetting()
        {
            WebContentMasterPageParameterClass wcmpp = new WebContentMasterPageParameterClass();
            // Login checking is switched off so a print link works without a session. The cast
            // below requires the page's master to be BlankMasterPage, or it throws.
            wcmpp.NeedCheckUserIsLoggin = false;
            wcmpp.MetaContentObject = new MetaContentClass("打印邮件 - 最好用的企业邮箱", "", "");

            MailServer.MasterPage.BlankMasterPage mp = (MailServer.MasterPage.BlankMasterPage)this.Master;
            mp.WebContentMasterPageParameter = wcmpp;
        }
        #endregion
    }
}
