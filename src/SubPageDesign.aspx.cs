/*
 * Page with no content logic of its own: for a logged-in user it only gives the master page a
 * title and a login requirement.
 */
using System;
using MailServer;
using CustomizedWCFLogic;

namespace MailServer
{
    /// <summary>
    /// 页面菜单显示方式设置
    /// </summary>
    public class SubPageDesign : UserPageBaseClass
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (UserInfo.IsLoggin)
            {
                // PageSetting runs only inside the login check, so for a request without a login
                // the master page parameters are left unset.
                PageSetting();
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
            wcmpp.MetaContentObject = new MetaContentClass("邮件中心 - 最好用的企业邮箱", "", "");

            ((MailServer.MasterPage.MasterPage)this.Master).WebContentMasterPageParameter = wcmpp;
        }
        #endregion
    }
}
