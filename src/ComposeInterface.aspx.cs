/*
 * Builds the compose screen for a caller that names the sender in the query string instead of a
 * login session, so the blank master is told not to require login. Page_Load checks that
 * TimeStamp, VerifyCode, SenderUserGuid and SenderName are present and validates the timestamp and
 * code with SystemSettingClass.IsValidRequest. It then asks ComposeClass.LoadComposePage for the
 * body, toolbar and script. Every outcome is gathered in one StringBuilder and written to
 * MainContentLiteral, while the toolbar and script literals are filled only on the paths that
 * produce them.
 */
using System;
using System.Linq;
using System.Text;
using CustomizedWCFLogic;
using CustomizedWCFLogic.ServiceFactory;
using PublicFunctions;
using System.Web.Script.Serialization;
using MailServer.Class;
using MailServer.MasterPage;

namespace MailServer
{
    /// <summary>
    /// 写信界面
    /// </summary>
    public partial class ComposeInterface : System.Web.UI.Page
    {
        /// <summary>
        /// 页面初始化处理
        /// </summary>
        public ComposeInterface()
        {
            //控件初始化时，设置页面配置相关信息
            Init += (sender, e) =>
                        {
                            // Assigns the master parameters during Init, ahead of both this page's
                            // and the master's Load handlers.
                            PageSetting();
                        };
        }


        /// <summary>
        /// 页面加载时指定的动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            StringBuilder allContent = new StringBuilder();

            // All four query values are required; if Check.IsNull flags any of them, the page
            // shows a missing-parameter notice and emits no script.
            string strTimeStamp = Request.QueryString["TimeStamp"];
            string strVerifyCode = Request.QueryString["VerifyCode"];
            string strSenderUserGuid = Request.QueryString["SenderUserGuid"];
            string strSenderName = Request.QueryString["SenderName"];
            AjaxResultModel tmpAjaxResult = new AjaxResultModel();
            //判断参数是否完整
            if (Check.IsNull(strTimeStamp) || Check.IsNull(strVerifyCode) || Check.IsNull(strSenderUserGuid) || Check.IsNull(strSenderName))
            {
                allContent.Append("<div class='AlertMsgDIVNew'>必要参数缺失！</div>");
            }
            else if (!SystemSettingClass.IsValidRequest(strTimeStamp, strVerifyCode, out tmpAjaxResult))
            {
                // IsValidRequest reports through its out result, and that result's ErrorMsg is
                // shown when the timestamp and code are rejected.
                allContent.Append("<div class='AlertMsgDIVNew'>" + tmpAjaxResult.ErrorMsg + "</div>");
            }
            else
            {
                //构造身份对象
                UserInfoModel tmpSenderUserInfo = new UserInfoModel();
                // Guid.Parse throws FormatException when SenderUserGuid is not a GUID. Otherwise
                // the value is normalized to lowercase hyphenated form, e.g. "{ABC…}" becomes
                // "abc…".
                tmpSenderUserInfo.UserGuid = Guid.Parse(strSenderUserGuid).ToString();
                tmpSenderUserInfo.Realname = strSenderName;

                //以客户端的形式请求时
                WebMailEngine.WebMailEngineParameterClass tmpWebMailEngineParameter = new WebMailEngine.WebMailEngineParameterClass(tmpSenderUserInfo.UserGuid, PublicFunctions.PublicFunctions.GetHttpContextRequestDictonary(FormActionEnum.搜索));
                // The engine parameter is built from the sender guid and the request's 搜索-mode
                // values, with Folder cleared; here it is only used to publish
                // WebMailEngineParameter to script.
                tmpWebMailEngineParameter.Folder = "";

                string tmpToolBarHTML = "";
                // LoadComposePage returns the compose body in Result, the toolbar HTML through the
                // out value, and an optional script; the raw query values are passed on unchanged.
                tmpAjaxResult = ComposeClass.LoadComposePage(tmpSenderUserInfo, out tmpToolBarHTML, true, strTimeStamp, strVerifyCode, strSenderUserGuid, strSenderName);
                if (tmpAjaxResult.IsSuccess)
                {
                    PageTopToolbarLiteral.Text = tmpToolBarHTML;
                    allContent.Append(tmpAjaxResult.Result);
                }
                else
                {
                    allContent.Append("<div class='AlertMsgDIVNew'>" + tmpAjaxResult.ErrorMsg + "</div>");
                }
                // Script is emitted even when loading failed, as long as the result carries some.
                // WebMailEngineParameter is declared first so the returned script can read it, and
                // the resize binding with 155 waits for DomReady.
                if (!Check.IsNull(tmpAjaxResult.Script))
                {
                    AllJSFunctionLiteral.Text = "<script type=\"text/javascript\">var WebMailEngineParameter=" + Serializer.SerializeJSON(tmpWebMailEngineParameter) + ";" + tmpAjaxResult.Script + "DomReady(function(){WebMailClass.BlindWindowResizeEvent(155);});</script>";
                }
            }

            // Every branch ends here, so the main literal gets either the compose body or an alert
            // block.
            MainContentLiteral.Text = allContent.ToString();
        }

        /// <summary>
        /// 页面设置事件处理
        /// </summary>
        private void PageSetting()
        {
            //页面主母板设置
            WebContentMasterPageParameterClass  tmpWebContentMasterPageParameterClass = new WebContentMasterPageParameterClass() { 
                NeedCheckUserIsLoggin = false, 
                MetaContentObject = new MetaContentClass("写信 - 最好用的企业邮箱", "", ""),                
            };

            BlankMasterPage tmpMasterPage = (BlankMasterPage)this.Master;
            tmpMasterPage.WebContentMasterPageParameter = tmpWebContentMasterPageParameterClass;
        }
    }
}
