using static CustomizedWCFLogic.ProjectSetting;
using PublicFunctions;
using PublicFunctions.CopyRight;

namespace MailServer
{
    public class UserPageBaseClass : System.Web.UI.Page
    {
        public UserPageBaseClass()
        {
            this.Init += (sender, e) =>
            {
                if (Verification.IsValidAuthorization())
                {
                    this.CheckUserObject = new CheckUserClass();
                    this.UserInfo = this.CheckUserObject.UserInfo;

                    // A user with no role dictionary is treated like one who is not logged in.
                    // Response.Redirect(string) ends the response, so derived pages never run in
                    // this state.
                    if (!this.UserInfo.IsLoggin || this.UserInfo.RoleCodeDictionary == null)
                    {
                        Response.Redirect("~/LoginAccount.aspx");
                    }
                }
                else
                {
                    Response.Redirect(PublicSetting.VerifyCopyRightPage);
                }
            };
        }

        public CheckUserClass CheckUserObject { get; set; }
        public UserInfoModel UserInfo { get; set; }
        /// <summary>
        /// 要求用户mailServer权限
        /// </summary>
        public UserMailServerRoleEnum RequiredUserMailServerRole { get; set; }
    }
}
