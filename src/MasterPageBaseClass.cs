/*
 * Base master page that loads the current user during Init and enforces login during PreRender.
 * Init first checks the license: if it is valid, Init creates a CheckUserClass and reads UserInfo
 * from the cookie; if not, it redirects to the license page. PreRender redirects to the login page
 * when the page's parameters ask for a login check and the user is either not logged in or has no
 * role dictionary.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace MailServer
{
    public class MasterPageBaseClass : System.Web.UI.MasterPage
    {
        public WebContentMasterPageParameterClass WebContentMasterPageParameter;

        public MasterPageBaseClass()
        {
            // The default requires login. Content pages can replace this object during their load,
            // which runs before PreRender reads it.
            this.WebContentMasterPageParameter = new WebContentMasterPageParameterClass(true);

            //预载处理
            this.Init += delegate(object sender, EventArgs e)
            {
                if (PublicFunctions.CopyRight.Verification.IsValidAuthorization())
                {
                    this.CheckUserObject = new MailServer.CheckUserClass();
                    this.UserInfo = this.CheckUserObject.UserInfo;
                }
                else
                {
                    Response.Redirect(PublicFunctions.PublicSetting.VerifyCopyRightPage);
                }
            };

            //码后加载处理
            this.PreRender += delegate(object sender, EventArgs e)
            {
                //根据请求判断用户是否已经登录
                if (this.WebContentMasterPageParameter.NeedCheckUserIsLoggin)
                {
                    if (!this.UserInfo.IsLoggin || this.UserInfo.RoleCodeDictionary == null)
                    {
                        Response.Redirect("~/LoginAccount.aspx");
                    }
                }
            };
        }



        private CheckUserClass _checkUserObject;
        /// <summary>
        /// CheckUserObject
        /// </summary>
        public CheckUserClass CheckUserObject
        {
            get { return _checkUserObject; }
            set { _checkUserObject = value; }
        }

        private PublicFunctions.UserInfoModel _userinfo;
        /// <summary>
        /// UserInfo
        /// </summary>
        public PublicFunctions.UserInfoModel UserInfo
        {
            get { return _userinfo; }
            set { _userinfo = value; }
        }
    }
}
