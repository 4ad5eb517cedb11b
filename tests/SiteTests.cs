/*
 * Exercises site-wide pages and services: licence redirects, master page parameters, serial number
 * checks, login in several modes, logout, the user registration interface, the licence update SOAP
 * service and utility pages. Most tests run inside TestSite.Run, faking requests through
 * Site.Request or Site.Page, whose worker request exposes the body, headers and redirect location.
 * Two tests start the licence server first. The SOAP test instead calls the locally hosted site
 * over HTTP. Changed app settings and web.config are restored in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;
using PublicFunctions;
using Xunit;

namespace MailServer.Tests
{
    /// <summary>站点：登录、退出、授权、用户接口与公用页面</summary>
    public class SiteTests
    {
        [Fact]
        public void AppAndUserPagesGoThroughLicenceCheck()
        {
            TestSite.Run(() =>
            {
                UserInfoModel user = Site.AddUser("app");
                // Without a valid licence, WebMail.aspx redirects even a signed-in user to the
                // licence page, and that page offers a SerialNumber field.
                TestWorkerRequest page = Site.Page("WebMail.aspx", "", null, user);
                Assert.Contains("VerifyCopyRight.aspx", page.Location);
                Assert.Contains("name=\"SerialNumber\"", Site.Page("VerifyCopyRight.aspx").Body);

                // App is loaded directly rather than through Site.Page, so its redirect target is
                // read from the current response.
                Site.Request("App.aspx", "", null, user);
                Site.Load(new App(), user);
                Assert.Contains("WebMail.aspx", HttpContext.Current.Response.RedirectLocation);
            });
        }

        [Fact]
        public void SubPageDesignSetsItsMasterPageParameters()
        {
            TestSite.Run(() =>
            {
                UserInfoModel user = Site.AddUser("design");
                Site.Request("SubPageDesign.aspx", "", null, user);
                // The page is compiled from its virtual path so that its master page is attached;
                // Load must run before the master's parameter object is read.
                System.Web.UI.Page page = (System.Web.UI.Page)System.Web.Compilation.BuildManager.CreateInstanceFromVirtualPath("~/SubPageDesign.aspx", typeof(System.Web.UI.Page));
                Site.Load(page, user);
                WebContentMasterPageParameterClass parameter = ((MailServer.MasterPage.MasterPage)page.Master).WebContentMasterPageParameter;
                Assert.True(parameter.NeedCheckUserIsLoggin);
                Assert.Equal("邮件中心 - 最好用的企业邮箱", parameter.SubSystemPageTitle);
            });
        }

        [Fact]
        public void SerialNumberIsCheckedAndLicenceServerRefuses()
        {
            TestSite.StartLicenseServer();
            TestSite.Run(() =>
            {
                Func<string, string> verify = serial => Site.Page("Ajax/CopyRight/VerifyCopyRightAccount.aspx", "", new Dictionary<string, string> { { "SerialNumber", serial } }).Body;
                // Empty and malformed serials are refused on the site itself; a well-formed GUID
                // reaches the licence check, which refuses it, and authorization stays invalid
                // afterwards.
                Assert.Contains("序列号不能为空！", verify(""));
                Assert.Contains("您输入的序列号不正确！", verify("abc"));
                string answer = verify(Guid.NewGuid().ToString());
                Assert.Contains("\"IsSuccess\":false", answer);
                Assert.Contains("未获授权", answer);
                Assert.False(PublicFunctions.CopyRight.Verification.IsValidAuthorization());
            });
        }

        [Fact]
        public void LoginAccountPageLogsInOrShowsReason()
        {
            TestSite.Run(() =>
            {
                Site.AddUser("login");
                // A valid posted login redirects to WebMail.aspx and sets the MailServerUserInfo
                // cookie.
                TestWorkerRequest posted = Site.Page("LoginAccount.aspx", "action=Login", new Dictionary<string, string> { { "LoginUsername", "login@mail.test" }, { "LoginPassword", "123456" } });
                Assert.Equal("/WebMail.aspx", posted.Location);
                Assert.Contains("MailServerUserInfo=", posted.Headers["Set-Cookie"]);

                string query = "LoginUsername=login@mail.test&LoginPassword=bad";
                // The failure text appears only when action=Login is given; without it, the same
                // credentials simply render the login form.
                Assert.Contains("登录失败。对不起，登录密码错误！", Site.Page("LoginAccount.aspx", "action=Login&" + query).Body);
                string plain = Site.Page("LoginAccount.aspx", query).Body;
                Assert.Contains("LoginFormContainerDIV", plain);
                Assert.DoesNotContain("登录失败", plain);
            });
        }

        [Fact]
        public void AjaxLoginFormAndMailAccountLogin()
        {
            TestSite.Run(() =>
            {
                Site.AddUser("ajax");
                // The domain block is absent until a domain row exists, and the application cache
                // must be cleared before the next form load picks up the new domain.
                Assert.DoesNotContain("DomainNameDIV", Site.Page("Ajax/User/Login.aspx", "action=LoadLoginForm").Body);
                Site.Sql("insert into MailServerDomain (DomainName) values ('127.0.0.1')");
                ApplicationCache.ClearApplicationCache();
                Assert.Contains("@127.0.0.1", Site.Page("Ajax/User/Login.aspx", "action=LoadLoginForm").Body);

                Func<string, string, string> login = (name, password) => Site.Page("Ajax/User/Login.aspx", "action=SubmitLoginAccount", new Dictionary<string, string> { { "SubSystemCode", "System-MailServer" }, { "LoginUsername", name }, { "LoginPassword", password } }).Body;
                // An empty password gets the incomplete-parameter message.
                Assert.Contains("必要参数不完整！", login("ajax@mail.test", ""));
                Assert.Contains("\"IsSuccess\":true", login("ajax@mail.test", "123456"));
                Assert.Contains("对不起，无效的邮箱或邮箱已被冻结！", login("nobody@mail.test", "123456"));
                // Three attempts leave two log rows, so the empty-password attempt is not logged,
                // and the unknown account's row is marked false.
                Assert.Equal("2", Site.Sql("select count(*) from SystemLog where UserName like 'ajax@%' or UserName like 'nobody@%'"));
                Assert.Equal("false", Site.Sql("select IsSuccess from SystemLog where UserName='nobody@mail.test'"));
            });
        }

        [Fact]
        public void LoginThroughSignInServiceAndCrmWithAddressRanges()
        {
            TestSite.Run(() =>
            {
                UserInfoModel user = Site.AddUser("hr");
                try
                {
                    Site.Request("LoginAccount.aspx");
                    // In HRSystem mode the bare user name logs in and a wrong password fails.
                    Site.SetAppSetting("UserLoginMode", "HRSystem");
                    Assert.True(CheckUserClass.SubmitLoginAccount("System-MailServer", "hr", "123456").IsSuccess);
                    Assert.False(CheckUserClass.SubmitLoginAccount("System-MailServer", "hr", "bad").IsSuccess);

                    Site.SetAppSetting("UserLoginMode", "HRManagement");
                    // HRManagement mode accepts the full mail address, and the stored user info is
                    // valid afterwards.
                    Assert.True(CheckUserClass.SubmitLoginAccount("System-MailServer", "hr@mail.test", "123456").IsSuccess);
                    Assert.True(new CheckUserClass().UserInfo.IsValid);
                    // Limiting the user to an IP range makes a login from the default client
                    // address fail, while a request from inside the range succeeds.
                    Site.Sql("insert into CommonDataMapping (MappingType, MappingKey, MappingValue) values ('IPRangeSecurityVerify', @p0, '10.0.0.1-10.0.0.9')", user.UserGuid);
                    AjaxResultModel refused = CheckUserClass.SubmitLoginAccount("System-MailServer", "hr", "123456");
                    Assert.Contains("（127.0.0.1）不在允许的IP地址范围内", refused.ErrorMsg);
                    Site.Request("LoginAccount.aspx", "", null, null, null, "10.0.0.5");
                    Assert.True(CheckUserClass.SubmitLoginAccount("System-MailServer", "hr", "123456").IsSuccess);
                }
                finally
                {
                    // The login mode is restored to the default even when an assertion fails, so
                    // later tests see normal login.
                    Site.SetAppSetting("UserLoginMode", "MailServer");
                }
            });
        }

        [Fact]
        public void LogoutClearsCookiesAndOnlineEntry()
        {
            TestSite.Run(() =>
            {
                UserInfoModel user = Site.AddUser("logout");
                // An online socket entry is registered first; logout posted with the same
                // ClientSocketIP must clear the cookie and remove that entry.
                PublicFunctions.Communication.SocketOnlineUserList.Add("10.1.1.1", user.UserGuid);
                TestWorkerRequest page = Site.Page("Ajax/User/Logout.aspx", "", new Dictionary<string, string> { { "ClientSocketIP", "10.1.1.1" } }, user);
                Assert.Contains("\"IsSuccess\":true", page.Body);
                Assert.Contains("MailServerUserInfo=;", page.Headers["Set-Cookie"]);
                Assert.False(PublicFunctions.Communication.SocketOnlineUserList.Contains("10.1.1.1"));
            });
        }

        [Fact]
        public void InterfaceUserRegistersChangesAndDeletesMailAccount()
        {
            TestSite.Run(() =>
            {
                UserInfoModel user = Site.AddUser("iface");
                // A null code stands for the expected MD5 of the shared string, the action and the
                // user GUID; any other code is sent as given.
                Func<string, string, string> call = (action, code) => Site.Page("Interface/User.aspx", "Action=" + action + "&UserGuid=" + user.UserGuid + "&VerifyCode=" + (code ?? MD5.MD5Data(PublicSetting.MD5String + action + user.UserGuid))).Body;
                Assert.Contains("无效的请求！", call("AddUser", "bad"));
                // Registration creates a mail account named after the user, and a second
                // registration is refused as already registered.
                Assert.Contains("\"IsSuccess\":true", call("AddUser", null));
                string accountId = Site.Sql("select MailServerAccountID from UserMailServerAccountMapping where UserGuid=@p0 and IsValid='true'", user.UserGuid);
                Assert.Equal("iface", Site.Sql("select AccountName from MailServerAccount where ID=@p0", accountId));
                Assert.Contains("用户已经注册", call("AddUser", null));

                // ChangePassword copies the password from the mapping row into the mail account
                // row.
                Site.Sql("update UserMailServerAccountMapping set Password='654321' where UserGuid=@p0", user.UserGuid);
                Assert.Contains("\"IsSuccess\":true", call("ChangePassword", null));
                Assert.Equal("654321", Site.Sql("select Password from MailServerAccount where ID=@p0", accountId));
                // DeleteUser removes the mail account row, so the ID lookup returns null.
                Assert.Contains("\"IsSuccess\":true", call("DeleteUser", null));
                Assert.Null(Site.Sql("select ID from MailServerAccount where ID=@p0", accountId));
            });
        }

        [Fact]
        public void UpdateLicenseServiceWritesWebConfigOverSoapAndLicenceStillRefuses()
        {
            TestSite.StartLicenseServer();
            // web.config is read as raw bytes so the finally block can restore it exactly.
            string config = Path.Combine(TestSite.Repo, "src", "web.config"), fields = "";
            byte[] saved = File.ReadAllBytes(config);
            // Alternating element names and values for the Update call; the hardware ID is read
            // from the current machine.
            string[] values = { "CustomerName", "测试客户", "SerialNumber", "SN-1", "HardwareID", new PublicFunctions.WMI.SystemManagement().HardwareID, "UserLimit", "50",
                "LastVerifyDate", "2026-12-01", "ExpireDate", "2099-12-01", "VerifyCode", "CODE", "EncryptedCode", "HASH" };
            for (int i = 0; i < values.Length; i += 2) fields += "<" + values[i] + ">" + values[i + 1] + "</" + values[i] + ">";
            try
            {
                WebClient client = new WebClient { Encoding = System.Text.Encoding.UTF8 };
                client.Headers["Content-Type"] = "text/xml; charset=utf-8";
                client.Headers["SOAPAction"] = "http://tempuri.org/IUpdateLicense/Update";
                // The SOAP envelope wraps the fields in an Update element, and the service must
                // answer true.
                Assert.Contains(">true</UpdateResult>", client.UploadString("http://127.0.0.1:8080/WebService_UpdateLicense.svc",
                    "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><Update xmlns=\"http://tempuri.org/\">" + fields + "</Update></s:Body></s:Envelope>"));
                string written = File.ReadAllText(config);
                // Each field must appear in the written config as a key and value pair.
                for (int i = 0; i < values.Length; i += 2) Assert.Contains("key=\"" + values[i] + "\" value=\"" + values[i + 1] + "\"", written);

                // Redirects are turned off so the Location header can be read; even after the
                // update, the page still redirects to the licence page.
                HttpWebRequest page = WebRequest.CreateHttp("http://127.0.0.1:8080/WebMail.aspx");
                page.AllowAutoRedirect = false;
                using (WebResponse response = page.GetResponse()) Assert.Contains("VerifyCopyRight.aspx", response.Headers["Location"]);
            }
            finally
            {
                File.WriteAllBytes(config, saved);
            }
        }

        [Fact]
        public void UpdateApplicationErrorPreviewObjectAndTestPage()
        {
            TestSite.Run(() =>
            {
                // UpdateApplication reloads the domain dictionary, which must grow by exactly the
                // inserted domain.
                int domains = PublicSetting.MailServerDomainDictionary.Count;
                Site.Sql("insert into MailServerDomain (DomainName) values ('new.test')");
                Assert.Contains("\"IsSuccess\":true", Site.Page("UpdateApplication.aspx").Body);
                Assert.Equal(domains + 1, PublicSetting.MailServerDomainDictionary.Count);

                // Without msg the error page shows the default text; a given msg is HTML-encoded
                // and a home link is shown.
                Assert.Contains("系统遇到了异常，请重试！", Site.Page("Error.aspx").Body);
                string error = Site.Page("Error.aspx", "msg=" + HttpUtility.UrlEncode("<b>出错了")).Body;
                Assert.Contains("&lt;b&gt;出错了", error);
                Assert.Contains("返回首页", error);

                // Saving a preview without a UniqueKey in the query fails with the
                // missing-parameter message.
                Assert.Contains("必要参数缺失！", Site.Page("Ajax/ServiceFactory/SavePreviewObject.aspx", "", new Dictionary<string, string> { { "Subject", "主题" } }).Body);

                // The test page's body is a link whose query carries TimeStamp and VerifyCode, and
                // that pair must pass IsValidRequest.
                System.Collections.Specialized.NameValueCollection link = HttpUtility.ParseQueryString(Site.Page("Test/test.aspx").Body.Split('?')[1]);
                AjaxResultModel result;
                Assert.True(SystemSettingClass.IsValidRequest(link["TimeStamp"], link["VerifyCode"], out result));
                // From a different client address the test page writes nothing.
                Site.Request("Test/test.aspx", "", null, null, null, "10.0.0.5");
                Assert.Equal("", Site.Load(new MailServer.Test.test()));
            });
        }
    }
}
