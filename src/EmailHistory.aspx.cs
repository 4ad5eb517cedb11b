/*
 * Shows the record of mail exchanged with one address for the logged-in user. Page_Load sets up
 * the master, checks that the user has a mail account, and calls WebMailEngine.GetEmailHistory
 * with the EmailAddress request value. A single AjaxResultModel carries the outcome through every
 * step. Its IsSuccess, ErrorMsg and Script decide what the main and script literals show.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using MailServer.UserControls;
using PublicFunctions;
using CustomizedWCFLogic;
using PublicFunctions.MailServer;
using PublicFunctions.MailServer.Accounts;
using System.Web.Script.Serialization;
using CustomizedWCFLogic.ServiceFactory;

namespace MailServer
{
    public partial class EmailHistory : UserPageBaseClass
    {
        /// <summary>
        /// 页面初始化处理
        /// </summary>
        public EmailHistory()
        {
            this.RequiredUserMailServerRole = ProjectSetting.UserMailServerRoleEnum.邮件;
        }
        /// <summary>
        /// 页面加载时指定的动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (UserInfo.IsLoggin)
            {
                //页面配置
                PageSetting();

                AjaxResultModel tmpAjaxResult = new AjaxResultModel();
                // The account object is only tested for null; when it is null, the out result from
                // GetAccountClass decides what is shown.
                AccountClass tmpAccountClass = MailServerInterface.GetAccountClass(UserInfo.UserGuid, out tmpAjaxResult);
                if (tmpAccountClass != null)
                {
                    string tmpEmailAddress = PublicFunctions.PublicFunctions.GetClientData("EmailAddress", FormActionEnum.搜索);
                    if (!Check.IsNull(tmpEmailAddress))
                    {
                        // GetEmailHistory replaces the shared result, so its success flag, message
                        // and script drive the rest of the method.
                        tmpAjaxResult = WebMailEngine.GetEmailHistory(UserInfo.UserGuid, tmpEmailAddress);
                        if (tmpAjaxResult.IsSuccess) 
                        {
                            MainContentLiteral.Text = tmpAjaxResult.Result;
                        }
                    }
                    else {
                        tmpAjaxResult.ErrorMsg = "必要参数缺失！";
                    }
                }
                // Any unsuccessful result replaces the main literal with its ErrorMsg inside an
                // alert block.
                if (!tmpAjaxResult.IsSuccess)
                {
                    MainContentLiteral.Text = "<div class='AlertMsgDIVNew'>" + tmpAjaxResult.ErrorMsg + "</div>";
                }
                if (!Check.IsNull(tmpAjaxResult.Script))
                {
                    // The returned script is wrapped in DomReady so it runs after the markup
                    // exists.
                    AllJSFunctionLiteral.Text = "<script type=\"text/javascript\">DomReady(function(){" + tmpAjaxResult.Script + "});</script>";
                }
            }
        }

        /// <summary>
        /// 页面设置
        /// </summary>
        private void PageSetting()
        {
            //页面主母板设置
            WebContentMasterPageParameterClass  tmpWebContentMasterPageParameterClass = new WebContentMasterPageParameterClass() { 
                NeedCheckUserIsLoggin = true, 
                MetaContentObject = new MetaContentClass("邮件来往记录 - 最好用的企业邮箱", "", "")
            };

            MailServer.MasterPage.MasterPage tmpMasterPage = (MailServer.MasterPage.MasterPage)this.Master;
            tmpMasterPage.WebContentMasterPageParameter = tmpWebContentMasterPageParameterClass;
            tmpMasterPage.PageHeaderMenuCategory = ProjectSetting.PageHeaderMenuCategoryEnum.邮件检索;
        }
    }
}
