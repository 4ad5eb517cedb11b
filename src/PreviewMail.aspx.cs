/*
 * Renders a printable preview of a mail whose fields are held in a state object. Page_Load
 * requires UserGuid and StateObjectID, and admits either the matching logged-in user or a request
 * with a valid timestamp and verify code. It loads the stored field dictionary, fills in sender,
 * folder and date, and has WebMailEngine.DisplayEmail render the mail below print and close
 * buttons. Each failure writes an alert into MainContentDIV and stops, and caught exceptions are
 * shown the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using PublicADONET;
using CustomizedWCFLogic;
using PublicFunctions.MailServer;
using PublicFunctions.MailServer.Accounts;
using PublicFunctions;
using System.Web.Script.Serialization;
using CustomizedWCFLogic.ServiceFactory;
using PublicFunctions.Button;

namespace MailServer
{
    /// <summary>
    /// 预览邮件
    /// </summary>
    public partial class PreviewMail : System.Web.UI.Page
    {
        /// <summary>
        /// 界面初始化
        /// </summary>
        public PreviewMail()
        {
            //控件初始化时，设置页面配置相关信息
            Init += (sender, e) =>
            {
                // Set during Init so the blank master has its parameters before Load.
                PageSetting();
            };
        }

        /// <summary>
        /// 页面加载事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The logo is filled before any check, so it appears even beside an error notice.
            PageLogoLiteral.Text = ProjectSetting.GetWebsiteLogoPrint();
            StringBuilder allContent = new StringBuilder();
            try
            {
                string UserGuid = Request.QueryString["UserGuid"];
                string StateObjectID = Request.QueryString["StateObjectID"];

                // Both query values must be present. An early return inside the try still leaves
                // the script literal empty.
                if (Check.IsNull(UserGuid) || Check.IsNull(StateObjectID))
                {
                    MainContentDIV.InnerHtml = "<div class='Padding10'><div class='AlertMsgDIVNew'>必要参数缺失！</div></div>";
                    return;
                }

                //只有本人登录后，或客户端模式带上有效的时间戳与验证码，才能预览
                UserInfoModel tmpUserInfo = new CheckUserClass().UserInfo;
                AjaxResultModel tmpVerifyResult;
                // Access passes when the logged-in user's guid equals UserGuid, and only otherwise
                // is IsValidRequest evaluated. tmpVerifyResult is therefore read only after it has
                // been assigned. For example, a visitor who is not logged in must bring a
                // TimeStamp and VerifyCode that IsValidRequest accepts.
                if ((!tmpUserInfo.IsLoggin || tmpUserInfo.UserGuid != UserGuid) && !SystemSettingClass.IsValidRequest(Request.QueryString["TimeStamp"], Request.QueryString["VerifyCode"], out tmpVerifyResult))
                {
                    MainContentDIV.InnerHtml = "<div class='Padding10'><div class='AlertMsgDIVNew'>" + tmpVerifyResult.ErrorMsg + "</div></div>";
                    return;
                }
                
                // The key combines "PreviewMail" with UserGuid and is passed to
                // StateObjectClass.Get together with the ID after ConvertLong.
                string tmpCacheKeyName = "PreviewMail"+UserGuid;
                Dictionary<string, string> StateObject = StateObjectClass.Get<Dictionary<string, string>>(ConvertData.ConvertLong(StateObjectID), tmpCacheKeyName,false);

                if (StateObject == null)
                {
                    MainContentDIV.InnerHtml = "<div class='Padding10'><div class='AlertMsgDIVNew'>状态对象反序列化失败！</div></div>";
                    return;
                }
                string TheBriefHTML = "";

                // The engine parameter's Folder is Inbox, while the message dictionary's own
                // Folder is set to Sent below; both reach DisplayEmail.
                WebMailEngine.WebMailEngineParameterClass tmpWebMailEngineParameter = new WebMailEngine.WebMailEngineParameterClass(UserGuid,PublicFunctions.PublicFunctions.GetHttpContextRequestDictonary(FormActionEnum.搜索));
                tmpWebMailEngineParameter.Folder = "Inbox";

                // These keys overwrite whatever the stored state held, so the preview shows the
                // user's own address as sender, the Sent folder and the current server time.
                StateObject["FromAddress"] = MailServerInterface.GetEmailAddress(UserGuid);
                StateObject["Folder"] = "Sent";
                StateObject["UserGuid"] =UserGuid;
                StateObject["Date"] = DateTime.Now.ToString();

                //出邮件内容
                bool IsAllImage = false;
                // DisplayEmail gets no message object and an empty list. The rendered HTML comes
                // back in Result, and the brief HTML and all-image flag are not used here.
                AjaxResultModel tmpAjaxResult = WebMailEngine.DisplayEmail(tmpWebMailEngineParameter, null, "", "", StateObject, new List<string>(), out TheBriefHTML, out IsAllImage, true);
                if (tmpAjaxResult.IsSuccess)
                {
                    RoundButton tmpPrintRoundButton = new RoundButton(RoundButtonTypeEnum.打印) { Text = "打印邮件", ClickEventSetting = "javascript:window.print()" };
                    RoundButton tmpCloseRoundButton = new RoundButton(RoundButtonTypeEnum.关闭) { Text = "关闭窗口", ClickEventSetting = "javascript:CloseWindow()" };
                    // The print and close buttons sit in a bar with the NoPrint class, placed
                    // ahead of the mail body.
                    allContent.Append("<div class='NoPrint PageDockBottomToolbarAlignLeft'>");
                    allContent.Append("<div class='FloatLeft'>" + tmpPrintRoundButton.ToHTML() + "</div>");
                    allContent.Append("<div class='FloatLeft'>" + tmpCloseRoundButton.ToHTML() + "</div>");
                    allContent.Append("<div class='ClearFloat'></div>");
                    allContent.Append("</div>");

                    allContent.Append(tmpAjaxResult.Result);

                    MainContentDIV.InnerHtml = allContent.ToString();
                }
                else
                {
                    MainContentDIV.InnerHtml = "<div class='Padding10'><div class='AlertMsgDIVNew'>" + tmpAjaxResult.ErrorMsg + "</div></div>";
                }


                // The script is written whether or not the display succeeded.
                if (!Check.IsNull(tmpAjaxResult.Script))
                {
                    AllJSFunctionLiteral.Text = "<script type=\"text/javascript\">" + tmpAjaxResult.Script + "</script>";
                }
            }
            catch (Exception ex)
            {
                // Any exception, from the cache lookup or from rendering, replaces the main
                // content with its message.
                MainContentDIV.InnerHtml = "<div class='Padding10'><div class='AlertMsgDIVNew'>" + ex.Message + "</div></div>";
            }
        }


        /// <summary>
        /// 页面设置
        /// </summary>
        private void PageSetting()
        {
            //页面主母板设置
            WebContentMasterPageParameterClass  tmpWebContentMasterPageParameterClass = new WebContentMasterPageParameterClass() { 
                NeedCheckUserIsLoggin = false, 
                MetaContentObject = new MetaContentClass("预览邮件 - 最好用的企业邮箱", "", ""),
            };

            // The cast requires this page to use BlankMasterPage.
            MailServer.MasterPage.BlankMasterPage tmpMasterPage = (MailServer.MasterPage.BlankMasterPage)this.Master;
            tmpMasterPage.WebContentMasterPageParameter = tmpWebContentMasterPageParameterClass;
        }
    }
}
