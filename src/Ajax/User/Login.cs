/*
 * Answers the login page's AJAX calls. Page_Load takes an action from the query string and either
 * builds the login form HTML here or passes the result object by reference to
 * CheckUserClass.SubmitLoginAccount, then writes the object as text. The class derives from
 * System.Web.UI.Page, so it runs without a logged-in user. LoadLoginForm adds a domain suffix when
 * the request's domain is one of the configured mail server domains.
 */
using System;
using System.Linq;
using System.Text;
using PublicFunctions;
using PublicFunctions.MailServer.Message;
using PublicFunctions.Communication;

using System.Web.UI.WebControls;
using PublicFunctions.Button;

using System.Net.Sockets;

namespace MailServer.Ajax.User
{
    public class Login : System.Web.UI.Page
    {
        /// <summary>
        /// A missing or unknown action writes the result object as newly constructed.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            string Action = Request.QueryString["action"];

            AjaxResultModel AjaxResultObject = new AjaxResultModel();
            if (Action == "LoadLoginForm")
            {
                LoadLoginForm(AjaxResultObject);
            }
            else if (Action == "SubmitLoginAccount")
            {
                // Passed by ref so the login check can replace the object, not only set its
                // fields.
                CheckUserClass.SubmitLoginAccount(ref AjaxResultObject);
            }
            Response.Write(AjaxResultObject.ToString());

        }



        /// <summary>
        /// 加载登录窗口
        /// </summary>
        public void LoadLoginForm(AjaxResultModel AjaxResultObject)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<div id=\"LoginStatusDIV\"></div>");
            sb.Append("<div id=\"LoginForm\" class=\"CommonForm LoginForm\">");
            sb.Append("<table>");
            sb.Append("<tr>");

            sb.Append("<td class='Title'>邮箱地址：</td>");
            sb.Append("</tr>");
            sb.Append("<tr>");
            sb.Append("<td><input type=\"text\" id=\"LoginUsername\" name=\"LoginUsername\" value=\"\" class=\"LoginInput\" /></td>");
            sb.Append("</tr>");

            sb.Append("<tr>");
            sb.Append("<td class='Title'>登录密码：</td>");
            sb.Append("</tr>");
            sb.Append("<tr>");
            sb.Append("<td><input type=\"password\" id=\"LoginPassword\" name=\"LoginPassword\" value=\"\" class=\"LoginInput\" /></td>");
            sb.Append("</tr>");
           
         
            sb.Append("</table>");
            sb.Append("<div class='LoginButtonDIV'>" + new RoundButton(RoundButtonTypeEnum.ActiveButton, 0) { ClickEventSetting = "javascript:SubmitLoginAccount()", Text = "登录" }.ToHTML() + "</div>");

          

            // The request domain is compared with every configured mail domain. On a match,
            // domainName becomes that domain; otherwise it stays empty.
            string requestDomainName = PublicFunctions.PublicFunctions.GetDomainName();
            string domainName = "";
            foreach (var domain in PublicFunctions.PublicSetting.MailServerDomainDictionary.Values)
            {
                if (domain.DomainName == requestDomainName)
                {
                    domainName = requestDomainName;
                }
            }
            // With a match, the form shows '@' plus the domain, with a button that cancels the
            // suffix.
            if (!Check.IsNull(domainName))
            {
                domainName = "@" + domainName;
                sb.Append("<div id=\"DomainNameDIV\">" + domainName +"<span class='CloseButton' onclick=\"CancelLoginDomainName()\" title=\"点击取消此域名后缀\"><img src=\"image/icon_close.gif\" /></span></div>");
            }
            sb.Append("</div>");


            AjaxResultObject.IsSuccess = true;
            AjaxResultObject.Result = sb.ToString();
            // The script attaches the Enter handler and stores domainName for the client: '@' plus
            // the domain, or an empty string.
            AjaxResultObject.Script = "AttachEnterEventForLoginInput();PageDynamicObject.LoginDomainName=\"" + domainName +"\";";
        }

        
    }
}
