/*
 * Handles the account login page. Users who are already logged in are sent to WebMail.aspx.
 * Otherwise, when action is "Login" and both credentials are present,
 * CheckUserClass.SubmitLoginAccount is called, and a successful login also redirects to the
 * mailbox. Whenever the page does not redirect, the page parameters are published to script as
 * PageParameterObject.
 */
using System;
using CustomizedWCFLogic;
using PublicFunctions;
using System.Web.Script.Serialization;
using System.Text;

namespace MailServer
{
    /// <summary>
    /// 帐号登录页面
    /// </summary>
    public partial class LoginAccount : System.Web.UI.Page
    {
        /// <summary>
        /// 页面主母板参数设置
        /// </summary>
        public WebContentMasterPageParameterClass WebContentMasterPageParameter = new WebContentMasterPageParameterClass();

        /// <summary>
        /// 页面加载时指定的动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            CheckUserClass tmpCheckUser = new CheckUserClass();
            // Response.Redirect(string) ends the response, so logged-in users never reach the
            // login handling.
            if (tmpCheckUser.UserInfo.IsLoggin)
            {
                //重定向到默认
                Response.Redirect("~/WebMail.aspx");
                return;
            }
            else
            {                
                string action = Request.QueryString["action"];
                //用户名
                string loginName = Request.Form["LoginUsername"];
                string Password = Request.Form["LoginPassword"];
                // Form values are preferred, but if either form field is empty, both are taken
                // from the query string instead.
                if (Check.IsNull(loginName) || Check.IsNull(Password))
                {
                    loginName = Request.QueryString["LoginUsername"];
                    Password = Request.QueryString["LoginPassword"];
                }

                //登录
                if (action == "Login" && !Check.IsNull(loginName) && !Check.IsNull(Password))
                {
                    // The action test is case-sensitive, and the SubSystemCode of this page's
                    // default parameter object is passed to the login call.
                    AjaxResultModel tmpAjaxResult = CheckUserClass.SubmitLoginAccount(WebContentMasterPageParameter.SubSystemCode, loginName, Password);
                    if (tmpAjaxResult.IsSuccess)
                    {
                        Response.Redirect("~/WebMail.aspx");
                    }
                    else
                    {
                        // A failed login adds an alert with the error text; += keeps it alongside
                        // the parameter script appended below.
                        AllJSFunctionLiteral.Text += "<script type=\"text/javascript\">DomReady(function(){alert(\"登录失败。" + tmpAjaxResult.ErrorMsg + "\");});</script>";
                    }
                }

                StringBuilder allCustomized = new StringBuilder("var PageParameterObject=" + new JavaScriptSerializer().Serialize(WebContentMasterPageParameter) + ";");
                AllJSFunctionLiteral.Text += "<script type=\"text/javascript\">" + allCustomized.ToString() + "</script>";
            }

        }
    }
}
