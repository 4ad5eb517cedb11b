/*
 * Checks the settings endpoint for loading the settings page, saving name and signature, and
 * changing the password, each inside TestSite.Run. Post turns alternating name and value arguments
 * into form fields, fakes the request and loads SettingClass for the given user, so every action
 * goes through one route and returns the raw output. Each test checks both that output and the
 * database rows of the acting user and of a second user who must stay unchanged.
 */
using System;
using System.Collections.Generic;
using PublicFunctions;
using PublicFunctions.MailServer;
using Xunit;

namespace MailServer.Tests
{
    /// <summary>设置：姓名、签名与修改密码</summary>
    public class SettingTests
    {
        /// <summary>经 Ajax/ServiceFactory/SettingClass.aspx 执行一个动作，返回其输出</summary>
        private static string Post(string query, UserInfoModel user, params string[] form)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            // Entries are taken two at a time as name and value; a trailing odd entry has no
            // partner and is dropped, and a repeated name keeps its later value.
            for (int i = 0; i + 1 < form.Length; i += 2)
            {
                fields[form[i]] = form[i + 1];
            }
            // The request must be set before loading the page, because the page reads the query
            // and form from the current context.
            Site.Request("Ajax/ServiceFactory/SettingClass.aspx", query, fields, user);
            return Site.Load(new Ajax.ServiceFactory.SettingClass(), user);
        }

        [Fact]
        public void SettingPageShowsNameAddressAndSignature()
        {
            TestSite.Run(() =>
            {
                UserInfoModel user = Site.AddUser("setpage");
                // The signature contains an ampersand and angle brackets to check that the page
                // HTML-encodes it.
                Site.Sql("insert into MailUserSetting (UserGuid, Signature) values (@p0, 'Tom & <Co>')", user.UserGuid);
                AjaxResultModel arm;
                // Only the account is used; the out result is replaced by the page load at the
                // next line.
                var account = MailServerInterface.GetAccountClass(user.UserGuid, out arm);
                arm = CustomizedWCFLogic.ServiceFactory.SettingClass.LoadSettingPage(account, user);
                Assert.True(arm.IsSuccess);
                // A new user's display name is the user name followed by 的名字, as the other user's
                // check below shows too.
                Assert.Contains("setpage的名字", arm.Result);
                Assert.Contains("setpage@mail.test", arm.Result);
                Assert.Contains("Tom &amp; &lt;Co&gt;", arm.Result);
            });
        }

        [Fact]
        public void SaveSettingStoresNameAndSignatureOfOwnUser()
        {
            TestSite.Run(() =>
            {
                UserInfoModel user = Site.AddUser("setsave");
                UserInfoModel other = Site.AddUser("setother");
                Func<string, string> sql = q => Site.Sql(q, user.UserGuid);
                Assert.Contains("\"IsSuccess\":true", Post("Action=SaveSetting", user, "Name", "张三", "Signature", "第一行\n第二行"));
                // A second save must update rather than insert, so one settings row remains and it
                // holds the second values.
                Assert.Contains("\"IsSuccess\":true", Post("Action=SaveSetting", user, "Name", "李四", "Signature", "新签名"));
                Assert.Equal("李四", sql("select Name from UserMailServerAccountMapping where UserGuid=@p0"));
                Assert.Equal("1", sql("select count(*) from MailUserSetting where UserGuid=@p0"));
                Assert.Equal("新签名", sql("select Signature from MailUserSetting where UserGuid=@p0"));

                // A whitespace-only name counts as missing, and the stored name stays unchanged.
                Assert.Contains("必要参数缺失！", Post("Action=SaveSetting", user, "Name", " ", "Signature", "x"));
                Assert.Equal("李四", sql("select Name from UserMailServerAccountMapping where UserGuid=@p0"));
                // The other user's name must be untouched, and that user has no settings row, so
                // the scalar query returns null.
                Assert.Equal("setother的名字", Site.Sql("select Name from UserMailServerAccountMapping where UserGuid=@p0", other.UserGuid));
                Assert.Null(Site.Sql("select Signature from MailUserSetting where UserGuid=@p0", other.UserGuid));
            });
        }

        [Fact]
        public void ChangePasswordRefusalsThenUpdatesMappingMailAccountAndLogin()
        {
            TestSite.Run(() =>
            {
                // Both users start with the same password, so the later check can show that only
                // the acting user's mapping changed.
                UserInfoModel user = Site.AddUser("setpwd", "OldPw1");
                UserInfoModel other = Site.AddUser("setpwd2", "OldPw1");
                string page = Post("Action=LoadChangePasswordPage", user);
                Assert.Contains("OldPassword", page);
                Assert.Contains("Action=ChangePassword", page);
                // An empty query carries no action and gets the missing-parameter message; a null
                // user gets not-logged-in.
                Assert.Contains("必要参数缺失！", Post("", user));
                Assert.Contains("用户未登录！", Post("Action=LoadChangePasswordPage", null));
                // The old-password check is case-sensitive: oldpw1 fails against OldPw1 even
                // though the new passwords match.
                Assert.Contains("原密码不正确！", Post("Action=ChangePassword", user, "OldPassword", "oldpw1", "NewPassword", "abc", "ConfirmPassword", "abc"));
                // After a correct old password, an empty new password and then a mismatched
                // confirmation (abc against abd) are each refused.
                Assert.Contains("新密码不能为空！", Post("Action=ChangePassword", user, "OldPassword", "OldPw1", "NewPassword", "", "ConfirmPassword", ""));
                Assert.Contains("两次输入的新密码不一致！", Post("Action=ChangePassword", user, "OldPassword", "OldPw1", "NewPassword", "abc", "ConfirmPassword", "abd"));

                Site.Request("Interface/User.aspx");
                // The verify code is generated first and then passed to AddUser, which creates the
                // MailServerAccount row that the password change must also update.
                string code = new Class.MailUserInterfaceClass(Class.ActionEnum.AddUser, user.UserGuid, "").GenerateVerifyCode();
                Assert.True(new Class.MailUserInterfaceClass(Class.ActionEnum.AddUser, user.UserGuid, code).AddUser().IsSuccess);

                // A successful change writes the new password to both the mapping table and the
                // mail account table.
                Assert.Contains("\"IsSuccess\":true", Post("Action=ChangePassword", user, "OldPassword", "OldPw1", "NewPassword", "NewPw2", "ConfirmPassword", "NewPw2"));
                Assert.Equal("NewPw2", Site.Sql("select Password from UserMailServerAccountMapping where UserGuid=@p0", user.UserGuid));
                Assert.Equal("NewPw2", Site.Sql("select Password from MailServerAccount where UserGuid=@p0", user.UserGuid));
                Assert.Equal("OldPw1", Site.Sql("select Password from UserMailServerAccountMapping where UserGuid=@p0", other.UserGuid));

                Site.Request("Ajax/User/Login.aspx");
                // Login works with the new password, and the same letters in lower case are
                // rejected as a wrong password.
                Assert.True(CheckUserClass.SubmitLoginAccount("System-MailServer", "setpwd@mail.test", "NewPw2").IsSuccess);
                Assert.Equal("对不起，登录密码错误！", CheckUserClass.SubmitLoginAccount("System-MailServer", "setpwd@mail.test", "newpw2").ErrorMsg);
            });
        }
    }
}
