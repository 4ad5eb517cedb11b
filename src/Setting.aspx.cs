/*
 * Renders the mail settings page for a logged-in user. It fetches the user's mail account through
 * MailServerInterface, which also returns an initial result model. If an account exists, that
 * model is replaced by the output of SettingClass.LoadSettingPage. Whichever model is current then
 * decides what is shown: its Result on success, its ErrorMsg otherwise, plus any script run on DOM
 * ready.
 */
using System;
using PublicADONET;
using PublicFunctions;
using PublicFunctions.MailServer;
using CustomizedWCFLogic;

namespace MailServer
{
    /// <summary>
    /// Setting 的摘要说明
    /// </summary>
    public class Setting : UserPageBaseClass
    {
        protected System.Web.UI.WebControls.Literal AllJSFunctionLiteral;
        protected System.Web.UI.WebControls.Literal MainContentLiteral;
        protected System.Web.UI.WebControls.Literal PageBottomToolbarLiteral;

        public Setting()
        {
            this.RequiredUserMailServerRole = CustomizedWCFLogic.ProjectSetting.UserMailServerRoleEnum.User;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (UserInfo.IsLoggin)
            {
                PageSetting();

                AjaxResultModel arm = new AjaxResultModel();
                // When no account is found, arm keeps the result from GetAccountClass, and its
                // error message is shown below.
                PublicFunctions.MailServer.Accounts.AccountClass mailAccount = MailServerInterface.GetAccountClass(this.UserInfo.UserGuid, out arm);

                if (mailAccount != null)
                {
                    //加载页面
                    arm = CustomizedWCFLogic.ServiceFactory.SettingClass.LoadSettingPage(mailAccount, this.UserInfo);

                    #region 返回执行结果
                    if (arm.IsSuccess)
                    {
                        MainContentLiteral.Text = arm.Result;
                    }
                    #endregion
                }
                
                #region 返回执行结果
                // This covers both failure paths: a missing account, reported through the
                // GetAccountClass result, and a LoadSettingPage call that did not succeed.
                if (!arm.IsSuccess)
                {
                    MainContentLiteral.Text = arm.ErrorMsg;
                }
                #endregion
                
                if (!Check.IsNull(arm.Script))
                {
                    // The script is wrapped in DomReady so it runs only after the page's elements
                    // exist.
                    AllJSFunctionLiteral.Text = "<script type=\"text/javascript\">DomReady(function(){" + arm.Script + "});</script>";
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
            wcmpp.NeedCheckUserIsLoggin = true;
            wcmpp.MetaContentObject = new MetaContentClass("设置 - 最好用的企业邮箱", "", "");

            MailServer.MasterPage.MasterPage mp = (MasterPage.MasterPage)this.Master;
            mp.WebContentMasterPageParameter = wcmpp;
            mp.PageHeaderMenuCategory = CustomizedWCFLogic.ProjectSetting.PageHeaderMenuCategoryEnum.More;
        }
        #endregion
    }
}
