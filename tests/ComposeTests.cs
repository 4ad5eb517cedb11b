/*
 * Drives the compose page, the web-mail send endpoint and the client send interface end to end
 * under TestSite.Run. Each case stages a request with Site.Request, renders a page object with
 * Site.Load or calls ComposeClass directly, then checks the returned HTML or JSON and the Sent and
 * Inbox rows read back with Site.Sql. Form builds a SendEmail post, Send pushes it through
 * WebMailEngine.aspx, and Compose stages a Compose.aspx query before calling LoadComposePage, so
 * the request must always be staged before the page or method runs. The cases cover prefilling for
 * new, reply, forward and draft, the verify-code client mode, sending with uploaded attachments,
 * and draft saving and refusals.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CustomizedWCFLogic.ServiceFactory;
using PublicFunctions;
using Xunit;

namespace MailServer.Tests
{
    public class ComposeTests
    {
        /// <summary>
        /// Starts every post with Action set to SendEmail, unless a pair overrides it; the
        /// arguments alternate name, value, so Form("MailTo", "a", "Subject", "b") gives three
        /// entries, a repeated name overwrites the earlier value, and an odd count throws at
        /// pairs[i + 1].
        /// </summary>
        private static Dictionary<string, string> Form(params string[] pairs)
        {
            Dictionary<string, string> form = new Dictionary<string, string> { { "Action", "SendEmail" } };
            for (int i = 0; i < pairs.Length; i += 2)
            {
                form[pairs[i]] = pairs[i + 1];
            }
            return form;
        }

        /// <summary>
        /// The request carries the form and an empty query string; the page object, rendered as the
        /// same user, returns the JSON that the tests search for IsSuccess and messages.
        /// </summary>
        private static string Send(Dictionary<string, string> form, UserInfoModel user)
        {
            Site.Request("Ajax/ServiceFactory/WebMailEngine.aspx", "", form, user);
            return Site.Load(new MailServer.Ajax.ServiceFactory.WebMailEngine(), user);
        }

        /// <summary>
        /// Compose.aspx is staged with only a query string, so MailTo, Action, RelatedMailGuid and
        /// MailGuid can reach LoadComposePage only through the request, not through its arguments.
        /// </summary>
        private static string Compose(string query, UserInfoModel user)
        {
            Site.Request("Compose.aspx", query, null, user);
            string toolbar = "";
            AjaxResultModel result = ComposeClass.LoadComposePage(user, ref toolbar, false);
            Assert.True(result.IsSuccess);
            // Toolbar, body and script are joined so that one Contains can search all three.
            return toolbar + result.Result + result.Script;
        }

        [Fact]
        public void ComposeFormPrefills()
        {
            TestSite.Run(() =>
            {
                UserInfoModel user = Site.AddUser("compose1");
                // A stored signature gives the new-message page a signature block to show.
                Site.Sql("insert into MailUserSetting (UserGuid, Signature) values (@p0, 'Best\nJoe')", user.UserGuid);
                // The address arrives URL-encoded as x%40mail.test and must appear decoded in the
                // recipient field's value.
                string page = Compose("MailTo=x%40mail.test", user);
                Assert.Contains("MailSignature", page);
                Assert.Contains("value='x@mail.test'", page);
                Assert.Contains("Ajax/ServiceFactory/WebMailEngine.aspx", page);
                Assert.Contains("SavePreviewObject.aspx?UniqueKey=PreviewMail" + user.UserGuid, page);

                string inbox = Site.AddMail("Inbox", user, "bob@mail.test", "compose1@mail.test", "Hello", body: "<p>原文内容</p>");
                // Replying to an Inbox mail puts the original sender in the recipient field,
                // prefixes the subject with 回复： and quotes the original body.
                page = Compose("Action=Reply&RelatedMailGuid=" + inbox, user);
                Assert.Contains("value='bob@mail.test'", page);
                Assert.Contains("回复：Hello", page);
                Assert.Contains("原文内容", page);

                string sent = Site.AddMail("Sent", user, "compose1@mail.test", "carol@mail.test", "Report");
                // Forwarding a Sent mail prefixes 转发： and leaves the recipient empty instead of
                // copying carol, the original recipient.
                page = Compose("Action=Forward&RelatedMailGuid=" + sent, user);
                Assert.Contains("转发：Report", page);
                Assert.DoesNotContain("value='carol@mail.test'", page);

                // Drafts are rows of the Sent table with Folder Draft; opening one by MailGuid
                // restores its subject and keeps the GUID as a form value, so a later save can
                // target the same row.
                string draft = Site.AddMail("Sent", user, "compose1@mail.test", "dan@mail.test", "Unfinished", folder: "Draft");
                page = Compose("MailGuid=" + draft, user);
                Assert.Contains("Unfinished", page);
                Assert.Contains("value='" + draft + "'", page);
                // 他人的草稿不能打开
                Assert.DoesNotContain("Unfinished", Compose("MailGuid=" + draft, Site.AddUser("compose1b")));
            });
        }

        [Fact]
        public void ComposeInterfaceClientModeAndSendEmailInterfaceNeedsSender()
        {
            TestSite.Run(() =>
            {
                UserInfoModel user = Site.AddUser("compose2");
                // The client verify code is the MD5 of MD5String followed by the time stamp, here
                // 123; the same pair is reused for the page and for the send.
                string code = MD5.MD5Data(PublicSetting.MD5String + "123");

                Site.Request("ComposeInterface.aspx", "TimeStamp=123&VerifyCode=" + code + "&SenderUserGuid=" + user.UserGuid + "&SenderName=Sender");
                string toolbar;
                // This overload returns the toolbar through out and takes client mode true plus
                // time stamp, code, sender GUID and name; the form must then post to
                // SendEmailInterface.aspx and carry the four values as named fields.
                AjaxResultModel result = ComposeClass.LoadComposePage(new UserInfoModel { UserGuid = user.UserGuid, Realname = "Sender" }, out toolbar, true, "123", code, user.UserGuid, "Sender");
                Assert.Contains("Ajax/ServiceFactory/SendEmailInterface.aspx", result.Script);
                foreach (string field in new[] { "TimeStamp", "VerifyCode", "SenderUserGuid", "SenderName" })
                {
                    Assert.Contains("name='" + field + "'", result.Result);
                }

                Dictionary<string, string> form = Form("MailTo", "bob@mail.test", "Subject", "From client", "HTMLBody", "hi");
                // The closure reads form each time it runs, so each edit below changes the next
                // send; the request has no user, so only the form identifies the sender.
                System.Func<string> send = () =>
                {
                    Site.Request("Ajax/ServiceFactory/SendEmailInterface.aspx", "", form);
                    return Site.Load(new MailServer.Ajax.ServiceFactory.SendEmailInterface());
                };
                // The send is refused in steps: missing sender fields first, then a missing time
                // stamp and code, and only with both does it succeed.
                Assert.Contains("必要参数缺失！", send());
                form["SenderUserGuid"] = user.UserGuid;
                form["SenderName"] = "Client Sender";
                Assert.Contains("无效的验证码", send());
                form["TimeStamp"] = "123";
                form["VerifyCode"] = code;
                Assert.Contains("\"IsSuccess\":true", send());
                Assert.Equal("Client Sender|compose2@mail.test", Site.Sql("select MailFrom||'|'||FromAddress from Sent where UserGuid=@p0", user.UserGuid));
            });
        }

        [Fact]
        public void SendEmailWritesSentLinksAttachmentsAndMarksReplied()
        {
            TestSite.Run(() =>
            {
                UserInfoModel user = Site.AddUser("compose3");
                string inbox = Site.AddMail("Inbox", user, "bob@mail.test", "compose3@mail.test", "Question");
                // 经写信页的上传表单上传两个附件
                string page = Compose("", user);
                // Every hidden name, value pair after ComposeUploadForm in the page is copied into
                // the upload post, and two files of one and two bytes are attached.
                Site.Request("Interface/UploadFile.aspx", "", Regex.Matches(page.Substring(page.IndexOf("ComposeUploadForm")), "name='(\\w+)' value='([^']*)'").Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value),
                    user, new Dictionary<string, byte[]> { { "one.txt", new byte[1] }, { "two.txt", new byte[2] } });
                string uploaded = Site.Load(new MailServer.Interface.UploadFile(), user);
                Assert.StartsWith("<script>window.parent.ComposeMail.Uploaded('ComposeUploadForm',", uploaded);
                // Each uploaded file's id is read from an AttachmentidList|id| marker in the
                // script, and the ids are joined with commas for the send form.
                string att = string.Join(",", Regex.Matches(uploaded, "AttachmentidList\\|(\\d+)\\|").Cast<Match>().Select(m => m.Groups[1].Value));
                // MailTo mixes a display-name address and a plain one separated by a semicolon;
                // IsReply with RelatedMailGuid ties the send to the inbox mail.
                string json = Send(Form("MailTo", "Bob <bob@mail.test>; carol@mail.test", "Subject", "回复：Question", "HTMLBody", "<p>答复</p>",
                    "AttachmentidList", att, "IsDraft", "false", "IsReply", "true", "RelatedMailGuid", inbox), user);
                Assert.Contains("\"IsSuccess\":true", json);
                string guid = Site.Sql("select MailGuid from Sent where UserGuid=@p0", user.UserGuid);
                Assert.Contains(guid, json);
                // The Sent row must hold the sender's real name and address, the body without its
                // p tags, the ids in brackets, IsDelivery false and a positive Size, which SQLite
                // renders as 1.
                Assert.Equal("Sent|compose3的名字|compose3@mail.test|答复|[" + att + "]|false|1", Site.Sql("select Folder||'|'||MailFrom||'|'||FromAddress||'|'||Body||'|'||Attachments||'|'||IsDelivery||'|'||(Size>0) from Sent where MailGuid=@p0", guid));
                // Opening the sent mail through the not-logged-in link code must list both file
                // names, so the attachment ids were stored and resolved.
                string read = WebMailEngine.ViewMail(new WebMailEngine.WebMailEngineParameterClass { Folder = "Sent" }, user, guid, CustomizedWCFLogic.ProjectSetting.BlindLink.GenerateViewMailVerifyCodeNotLogin(guid), 0, out _, out _, false, false).Result;
                Assert.True(read.Contains("one.txt") && read.Contains("two.txt"), read);
                // The original inbox mail is flagged as replied, not forwarded.
                Assert.Equal("1", Site.Sql("select count(*) from Inbox where MailGuid=@p0 and IsReply='true' and IsForward='false'", inbox));
            });
        }

        [Fact]
        public void DraftSavedTwiceThenSentAndRefusals()
        {
            TestSite.Run(() =>
            {
                UserInfoModel user = Site.AddUser("compose4");
                // A draft may be saved with an empty recipient.
                Dictionary<string, string> form = Form("MailTo", "", "Subject", "v1", "HTMLBody", "x", "IsDraft", "true");
                Assert.Contains("\"IsSuccess\":true", Send(form, user));
                string draft = Site.Sql("select MailGuid from Sent where UserGuid=@p0 and Folder='Draft'", user.UserGuid);
                // Passing DraftMailGuid makes the second save update the draft, so there is still
                // one row and its subject is v2.
                form["DraftMailGuid"] = draft;
                form["Subject"] = "v2";
                Send(form, user);
                Assert.Equal("1|v2", Site.Sql("select count(*)||'|'||max(Subject) from Sent where UserGuid=@p0", user.UserGuid));

                form["IsDraft"] = "false";
                // Both refusals leave the draft row in folder Draft; the bad-address message names
                // the offending entry from the comma-separated list.
                Assert.Contains("请填写收件人！", Send(form, user));
                form["MailTo"] = "bob@mail.test, not-an-address";
                Assert.Contains("邮件地址格式不正确：not-an-address", Send(form, user));
                Assert.Equal("Draft", Site.Sql("select Folder from Sent where MailGuid=@p0", draft));
                form["MailTo"] = "bob@mail.test";
                // A valid send turns the draft row into the sent mail instead of inserting a
                // second row.
                Send(form, user);
                Assert.Equal("1|Sent", Site.Sql("select count(*)||'|'||max(Folder) from Sent where UserGuid=@p0", user.UserGuid));

                // 他人的草稿GUID：原邮件不变
                UserInfoModel other = Site.AddUser("compose4b");
                // The form still carries the first user's DraftMailGuid when the second user
                // saves.
                form["IsDraft"] = "true";
                Send(form, other);
                Assert.Equal(user.UserGuid + "|Sent", Site.Sql("select UserGuid||'|'||Folder from Sent where MailGuid=@p0", draft));
            });
        }
    }
}
