/*
 * Drives the mailbox engine and pages for signed-in test users inside TestSite.Run, seeding users,
 * mails, tags and folders through Site helpers and raw SQL. P fakes a WebMail.aspx request and
 * wraps that request's dictionary in an engine parameter object, so each engine call needs its own
 * fresh P call to see the intended query and user. Page sets up a request and renders an .aspx
 * page compiled from its virtual path. Code yields the per-mail verify code that the list, read
 * and print paths are checked against.
 */
using System.Collections.Generic;
using CustomizedWCFLogic;
using PublicFunctions;
using Xunit;
using E = CustomizedWCFLogic.ServiceFactory.WebMailEngine;

namespace MailServer.Tests
{
    /// <summary>邮箱页面：列表、阅读、打印、预览、新邮件检查</summary>
    public class MailboxPageTests
    {
        /// <summary>
        /// The request must be issued first because the parameter object is built from the current
        /// request's dictionary; a stale request would hand the engine the previous query.
        /// </summary>
        private static E.WebMailEngineParameterClass P(UserInfoModel user, string query)
        {
            Site.Request("WebMail.aspx", query, null, user);
            return new E.WebMailEngineParameterClass(user.UserGuid, PublicFunctions.PublicFunctions.GetHttpContextRequestDictonary());
        }

        /// <summary>
        /// The request context has to exist before BuildManager compiles and Site.Load runs the
        /// page, so the page reads the given query and user; callers pass a null user for visitors
        /// who are not signed in.
        /// </summary>
        private static string Page(string page, string query, UserInfoModel user)
        {
            Site.Request(page, query, null, user);
            return Site.Load((System.Web.UI.Page)System.Web.Compilation.BuildManager.CreateInstanceFromVirtualPath("~/" + page, typeof(System.Web.UI.Page)), user);
        }

        /// <summary>
        /// Tests compare output against this generated code rather than a fixed value, so the list,
        /// read and print checks stay in step with the blind-link generator.
        /// </summary>
        private static string Code(string mailGuid)
        {
            return ProjectSetting.BlindLink.GenerateViewMailVerifyCodeNotLogin(mailGuid);
        }

        [Fact]
        public void WebMail_ListAndMenu()
        {
            TestSite.Run(() =>
            {
                UserInfoModel u = Site.AddUser("mbList");
                // Two mails with different dates let the ordering assertion check that the list
                // puts the newer mail first.
                Site.AddMail("Inbox", u, "a@x.test", "t@x.test", "OldMail", date: "2020-01-01 08:00:00");
                // The newer mail's GUID is kept so it can be tagged and its verify code checked in
                // the list.
                string tagged = Site.AddMail("Inbox", u, "b@x.test", "t@x.test", "NewApple", date: "2024-01-01 08:00:00");
                // A mail owned by a second user, which must never appear in this user's list.
                Site.AddMail("Inbox", Site.AddUser("mbListOther"), "c@x.test", "t@x.test", "OthersMail");
                // Defines the tag name and a custom folder for the menu, then tags only the newer
                // mail.
                Site.Sql("insert into MailTagNameList (UserGuid, TagName) values (@p0, '重要')", u.UserGuid);
                Site.Sql("insert into MailTagList (UserGuid, MailGuid, TagName) values (@p0, @p1, '重要')", u.UserGuid, tagged);
                Site.Sql("insert into MailFolderList (UserGuid, FolderName) values (@p0, '项目')", u.UserGuid);
                string err;

                string html = E.GetEmailList(P(u, "Folder=Inbox"), u, out err);
                // NewApple must be present and come before OldMail, which shows the list is
                // ordered newest first; the html doubles as the failure message.
                Assert.True(html.IndexOf("NewApple") >= 0 && html.IndexOf("NewApple") < html.IndexOf("OldMail"), html);
                Assert.DoesNotContain("OthersMail", html);
                // Each list row must link with the same verify code that Code produces for that
                // mail.
                Assert.Contains("VerifyCode=" + Code(tagged), html);

                // The Spam folder is empty, so the list shows the alert block and also sets the
                // out error text.
                Assert.Contains("AlertMsgDIVNew", E.GetEmailList(P(u, "Folder=Spam"), u, out err));
                Assert.False(string.IsNullOrEmpty(err));

                // Both the encoded Tag query and the keyword apple must keep NewApple and drop
                // OldMail, the one tagged mail being the newer one.
                foreach (string query in new[] { "Tag=%e9%87%8d%e8%a6%81", "Folder=Inbox&Keyword=apple" })
                {
                    html = E.GetEmailList(P(u, query), u, out err);
                    Assert.True(html.Contains("NewApple") && !html.Contains("OldMail"), query);
                }

                // The menu for this user's two inbox mails shows (2), and it must list both the
                // custom folder and the tag.
                string menu = E.GetPageLeftMenuMailHTML(P(u, "Folder=Inbox"), u);
                Assert.Contains("(2)", menu);
                Assert.True(menu.Contains("项目") && menu.Contains("重要"), menu);

                // 标签按钮只在收件箱，标签视图无全部已读；关键字查纯文本
                string bar = E.GetToolBarHTML(P(u, "Tag=%e9%87%8d%e8%a6%81"), u);
                // The tag view's toolbar offers tag management but no mark-all-read button.
                Assert.True(bar.Contains("LoadAdminMailTagPage") && !bar.Contains("MarkAllRead"), bar);
                // The Sent folder is not the inbox, so its toolbar has no tag-management button.
                Assert.DoesNotContain("LoadAdminMailTagPage", E.GetToolBarHTML(P(u, "Folder=Sent"), u));
                // The added mail's HTMLBody is blanked, leaving banana only in its other body
                // text, so the keyword search must match that text to list PlainText.
                Site.Sql("update Inbox set HTMLBody='' where MailGuid=@p0", Site.AddMail("Inbox", u, "d@x.test", "t@x.test", "PlainText", body: "banana"));
                Assert.Contains("PlainText", E.GetEmailList(P(u, "Keyword=banana"), u, out err));
            });
        }

        [Fact]
        public void ReadMail_CodeDraftShowAndToolbar()
        {
            TestSite.Run(() =>
            {
                UserInfoModel u = Site.AddUser("mbRead");
                // The three inbox mails run from oldest to newest, which puts the tested mail in
                // the middle: row index 2 here, with neighbours RowIndex=1 and RowIndex=3 in the
                // toolbar check.
                Site.AddMail("Inbox", u, "a@x.test", "t@x.test", "第三", date: "2020-01-01 08:00:00");
                string mail = Site.AddMail("Inbox", u, "boss@x.test", "t@x.test", "第二", date: "2021-01-01 08:00:00",
                    body: "<p onclick=\"steal()\">BodyText</p><script>alert(1)</script><a href=\"javascript:alert(2)\">x</a><iframe src=\"y\"></iframe>");
                Site.AddMail("Inbox", u, "c@x.test", "t@x.test", "第一", date: "2022-01-01 08:00:00");
                // The draft is stored in the Sent table under folder Draft.
                string draft = Site.AddMail("Sent", u, "t@x.test", "d@x.test", "草稿", folder: "Draft");
                string contact; bool other;

                // A wrong verify code fails the read and leaves the mail marked new, as the count
                // query confirms.
                Assert.False(E.ViewMail(P(u, "Folder=Inbox"), u, mail, "bad", 2, out contact, out other, false, false).IsSuccess);
                Assert.Equal("1", Site.Sql("select count(*) from Inbox where MailGuid=@p0 and IsNew='true'", mail));

                // Reading a draft sets the other out flag.
                E.ViewMail(P(u, "Folder=Draft"), u, draft, Code(draft), 1, out contact, out other, false, false);
                Assert.True(other);

                // With the correct code the read succeeds and links to the sender's history, with
                // the @ in the address URL-encoded as %40.
                AjaxResultModel arm = E.ViewMail(P(u, "Folder=Inbox"), u, mail, Code(mail), 2, out contact, out other, false, false);
                Assert.True(arm.IsSuccess, arm.ErrorMsg);
                Assert.Contains("BodyText", arm.Result);
                Assert.Contains("EmailHistory.aspx?EmailAddress=boss%40x.test", arm.Result);
                foreach (string bad in new[] { "<script", "alert(1)", "onclick", "javascript:", "<iframe" })
                {
                    Assert.DoesNotContain(bad, arm.Result);
                }
                // A successful read flips IsNew to false and IsRead to true for that mail.
                Assert.Equal("1", Site.Sql("select count(*) from Inbox where MailGuid=@p0 and IsNew='false' and IsRead='true'", mail));

                // The read toolbar for row 2 must carry reply, forward, delete, print, both
                // neighbour row indexes and the reply-history call.
                string bar = E.GetReadEmailToolBarHTML(P(u, "Folder=Inbox"), u, mail, Code(mail), 2, out contact);
                foreach (string part in new[] { "Action=Reply", "Action=Forward", "DeleteEmail", "PrintMail.aspx", "RowIndex=1", "RowIndex=3", "GetReplyHistory" })
                {
                    Assert.Contains(part, bar);
                }
            });
        }

        [Fact]
        public void PrintMail_CodeAndAttachments()
        {
            TestSite.Run(() =>
            {
                UserInfoModel u = Site.AddUser("mbPrint");
                string mail = Site.AddMail("Inbox", u, "a@x.test", "t@x.test", "PrintSubject");
                // One batch sets the attachment marker and returns the row ID, which the
                // attachment row uses as its business key.
                string id = Site.Sql("update Inbox set Attachments='[1]' where MailGuid=@p0; select ID from Inbox where MailGuid=@p0", mail);
                Site.Sql("insert into AllFilesAttachment (TableName, BusinessKey, fileurl, oldfilename) values ('Inbox', @p0, 'a.txt', 'file1.txt')", id);
                // The print page gets a null user, so it has to rely only on the mail GUID and its
                // verify code.
                System.Func<string, string> print = guid => Page("PrintMail.aspx", "MessageType=Inbox&MailGuid=" + guid + "&VerifyCode=" + Code(guid), null);
                string page = print(mail);
                Assert.True(page.Contains("PrintSubject") && page.Contains("file1.txt"), page);
                // A random GUID with its own valid code passes the code check and yields the
                // record-not-found message.
                Assert.Contains("对不起，邮件记录不存在！", print(System.Guid.NewGuid().ToString()));
            });
        }

        [Fact]
        public void PreviewMail_StateObject()
        {
            TestSite.Run(() =>
            {
                UserInfoModel u = Site.AddUser("mbPreview");
                // Saves the preview fields under a key built from PreviewMail plus the user GUID;
                // the response body carries the numeric state object ID.
                string saved = Site.Page("Ajax/ServiceFactory/SavePreviewObject.aspx", "UniqueKey=PreviewMail" + u.UserGuid, new Dictionary<string, string> { { "MailTo", "to@x.test" }, { "HTMLBody", "<b>预览</b>" } }).Body;
                // The first run of digits in the save response is taken as the StateObjectID.
                string query = "UserGuid=" + u.UserGuid + "&StateObjectID=" + System.Text.RegularExpressions.Regex.Match(saved, "\\d+").Value;
                string page = Page("PreviewMail.aspx", query, u);
                // The preview must show the saved HTML body, the recipient and the user's own mail
                // address.
                Assert.True(page.Contains("<b>预览</b>") && page.Contains("to@x.test") && page.Contains("mbPreview@mail.test"), page);
                // The same query without a user is refused with the invalid-verify-code message.
                Assert.Contains("无效的验证码", Page("PreviewMail.aspx", query, null));
            });
        }

        [Fact]
        public void CheckNewMessage_CountAndLogin()
        {
            TestSite.Run(() =>
            {
                UserInfoModel u = Site.AddUser("mbCheck");
                // Only this first mail is a new inbox mail of this user; the Spam mail and the
                // other user's mail must not be counted, so Result is 1.
                Site.AddMail("Inbox", u, "a@x.test", "t@x.test", "新");
                Site.AddMail("Inbox", u, "a@x.test", "t@x.test", "垃圾", folder: "Spam");
                Site.AddMail("Inbox", Site.AddUser("mbCheckOther"), "a@x.test", "t@x.test", "别人");

                Site.Request("Ajax/ServiceFactory/CheckNewMessage.aspx", "", null, u);
                // The page writes JSON, which is deserialized into AjaxResultModel to read
                // IsSuccess, Result and Script.
                var json = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<AjaxResultModel>(Site.Load(new MailServer.Ajax.ServiceFactory.CheckNewMessage(), u));
                Assert.True(json.IsSuccess);
                Assert.Equal("1", json.Result);
                Assert.Contains("(1)", json.Script);

                // A request with no user must get the not-logged-in message instead of a count.
                Site.Request("Ajax/ServiceFactory/CheckNewMessage.aspx");
                Assert.Contains("用户未登录！", Site.Load(new MailServer.Ajax.ServiceFactory.CheckNewMessage()));
            });
        }
    }
}
