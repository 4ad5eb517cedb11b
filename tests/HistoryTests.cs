/*
 * Exercises the mail engine's reply and address history, contact summary, signature, time zone,
 * user info, scheduled-send, suggestion and upload actions against a test site, each test inside
 * TestSite.Run with users made by Site.AddUser. Most tests post an action through
 * MailActionTests.Post and inspect the HTML or JSON in the result. Others drive a page directly
 * with Site.Request followed by Site.Load, or read back what was written with Site.Sql and
 * Site.SqlOn. A recurring check is that a second user can neither see nor change the first user's
 * data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using CustomizedWCFLogic.ServiceFactory;
using PublicFunctions;
using Xunit;

namespace MailServer.Tests
{
    public class HistoryTests
    {
        /// <summary>
        /// Reuses the shared poster, so form holds alternating field names and values and the reply
        /// comes back parsed as an AjaxResultModel.
        /// </summary>
        static AjaxResultModel Post(UserInfoModel user, string action, params string[] form) => MailActionTests.Post(user, action, form);

        static T Json<T>(string json) => new JavaScriptSerializer().Deserialize<T>(json);

        [Fact]
        public void ReplyHistoryFollowsRelatedChainBothWays() => TestSite.Run(() =>
        {
            // Builds the chain a ← b ← c through RelatedMailGuid: b, a sent mail, points at a, and
            // c points at b, while S4 has no link. Starting from c, the history must reach a
            // through b and list S2 before S1, the later-dated mail first. Starting from a, it
            // must still reach c, so links are followed in both directions.
            var u = Site.AddUser("h1");
            string a = Site.AddMail("Inbox", u, "x@y.z", "m", "S1", date: "2024-01-01 10:00:00");
            string b = Site.AddMail("Sent", u, "m", "x@y.z", "S2", date: "2024-01-02 10:00:00");
            string c = Site.AddMail("Inbox", u, "x@y.z", "m", "S3");
            Site.AddMail("Inbox", u, "x@y.z", "m", "S4");
            Site.Sql("update Sent set RelatedMailGuid=@p0 where MailGuid=@p1", a, b);
            Site.Sql("update Inbox set RelatedMailGuid=@p0 where MailGuid=@p1", b, c);
            var r = Post(u, "GetReplyHistory", "MailGuid", c);
            Assert.True(r.IsSuccess && r.Result.IndexOf("S2") >= 0 && r.Result.IndexOf("S2") < r.Result.IndexOf("S1"));
            // The entry for a must carry the not-logged-in view code that BlindLink generates for
            // that mail guid.
            Assert.Contains(CustomizedWCFLogic.ProjectSetting.BlindLink.GenerateViewMailVerifyCodeNotLogin(a), r.Result);
            Assert.DoesNotContain("S4", r.Result);
            Assert.Contains("S3", Post(u, "GetReplyHistory", "MailGuid", a).Result);
        });

        [Fact]
        public void EmailHistoryListsBothDirectionsPaged() => TestSite.Run(() =>
        {
            var u = Site.AddUser("h2");
            // Twelve inbox mails, In0 to In11, are dated 2024-01-10 to 2024-01-21 and come from a
            // capitalised address, so matching the lower-case query must ignore case.
            for (int i = 0; i < 12; i++) Site.AddMail("Inbox", u, "Peer@y.z", "m", "In" + i, date: "2024-01-" + (10 + i));
            // The peer is the second entry of a comma recipient list and must still match. The
            // draft and the other sender's mail must stay out.
            Site.AddMail("Sent", u, "m", "a@b.c,peer@y.z", "Out");
            Site.AddMail("Sent", u, "m", "peer@y.z", "Dr", folder: "Draft");
            Site.AddMail("Inbox", u, "other@y.z", "m", "Oth");
            var r = Post(u, "ViewEmailHistory", "EmailAddress", "peer@y.z");
            // Subjects are checked with a trailing "<" so that In1 cannot match inside In11. Page
            // one holds the ten newest, In11 down to In2, and page two of the Inbox list holds In1
            // and In0.
            Assert.True(r.IsSuccess && r.Result.Contains("In11<") && r.Result.Contains("Out"));
            Assert.False(r.Result.Contains("In0<") || r.Result.Contains("Oth") || r.Result.Contains("Dr<"));
            string p2 = Post(u, "GetEmailHistory", "EmailAddress", "peer@y.z", "MessageType", "Inbox", "pageno", "2").Result;
            Assert.True(p2.Contains("In0<") && !p2.Contains("In2<"));
            // Calling the engine directly for an address with no mail still succeeds, with a
            // message that no mail was received from that address.
            var none = WebMailEngine.GetEmailHistory(u.UserGuid, "nobody@y.z");
            Assert.True(none.IsSuccess && none.Result.Contains("没有收到过该地址的邮件"));
        });

        [Fact]
        public void ViewEmailAddressShowsOwnContactAndCounts() => TestSite.Run(() =>
        {
            var u = Site.AddUser("h3");
            // The contact row belongs to u only. With one received and two sent mails, u's summary
            // shows the name and the counts 1 and 2, while a second user sees no name and zero
            // received.
            Site.Sql("insert into MailContact (UserGuid, Name, EmailAddress) values (@p0, 'Wang', 'wang@y.z')", u.UserGuid);
            Site.AddMail("Inbox", u, "wang@y.z", "m", "s");
            Site.AddMail("Sent", u, "m", "wang@y.z", "s");
            Site.AddMail("Sent", u, "m", "wang@y.z", "s");
            var r = Post(u, "ViewEmailAddress", "EmailAddress", "wang@y.z");
            Assert.True(r.IsSuccess && r.Result.Contains("Wang") && r.Result.Contains("收到邮件：1 封，发出邮件：2 封"));
            var other = Post(Site.AddUser("h3b"), "ViewEmailAddress", "EmailAddress", "wang@y.z").Result;
            Assert.True(!other.Contains("Wang") && other.Contains("收到邮件：0 封"));
        });

        [Fact]
        public void SignTimeZoneAndUserInfo() => TestSite.Run(() =>
        {
            var u = Site.AddUser("h4");
            // The signature is HTML-encoded, so <, > and & become entities, and the newline
            // becomes <br />.
            Assert.Contains("&lt;b&gt;张三 &amp; 李四<br />电话", Post(u, "AddSign", "Sign", "<b>张三 & 李四\n电话").Result);
            var tz = Json<Dictionary<string, object>>(Post(u, "GETTIMEZONE").Result);
            // The reply must carry the server's local zone id and its current UTC offset in whole
            // minutes, e.g. 480 for UTC+8.
            Assert.Equal(new object[] { TimeZoneInfo.Local.Id, (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMinutes }, new[] { tz["TimeZoneID"], tz["TimeZone"] });
            string info = Post(u, "GETUSERINFO").Result;
            Assert.True(info.Contains(u.UserGuid) && info.Contains("h4@mail.test"));
        });

        [Fact]
        public void TimingSettingSavesUpdatesAndStartsOwnOnly() => TestSite.Run(() =>
        {
            var u = Site.AddUser("h5");
            // Seeds CRM.db with customer 501 and one mail follow-up record for the schedule to
            // link to.
            Site.SqlOn("CRM.db", "insert into 客户 (CustomerID) values (501)");
            Site.SqlOn("CRM.db", "insert into 跟进记录 (来源, 来源ID, 类型, 邮件主题, 收件人) values ('客户', '501', '邮件', '定时', 'k@y.z')");
            string[] form = { "SendTime", "2030-01-01 08:00", "Source", "客户", "MainTable", "客户", "RelationColumn", "CustomerID", "来源", "客户", "来源ID", "501", "主题", "定时", "收件人", "k@y.z" };
            var r = Post(u, "SAVETIMEZHONE", form);
            // The save returns the new setting ID. That row must belong to u, hold SendTime with
            // seconds added and point at the newest follow-up record in CRM.db.
            Assert.Equal(Site.SqlOn("CRM.db", "select max(ID) from 跟进记录"), Site.Sql("select 跟进ID from MailTimingSetting where ID=@p0 and UserGuid=@p1 and SendTime='2030-01-01 08:00:00'", r.Result, u.UserGuid));
            // Saving again with the returned ID updates the same row and returns the same ID. The
            // same ID sent by another user is refused, and the group_concat shows u still has one
            // row holding only the owner's new content.
            Assert.Equal(r.Result, Post(u, "SAVETIMEZHONE", form.Concat(new[] { "ID", r.Result, "邮件内容", "改后" }).ToArray()).Result);
            Assert.False(Post(Site.AddUser("h5b"), "SAVETIMEZHONE", form.Concat(new[] { "ID", r.Result, "邮件内容", "他人" }).ToArray()).IsSuccess);
            Assert.Equal("改后", Site.Sql("select group_concat(邮件内容) from MailTimingSetting where UserGuid=@p0", u.UserGuid));
            // Starting also needs ownership: another user's start is refused, and IsStart stays
            // false until the owner starts the setting.
            Assert.False(Post(Site.AddUser("h6"), "STARTEMAILSETTING", "ID", r.Result).IsSuccess);
            string started = "select count(*) from MailTimingSetting where ID=@p0 and IsStart='true'";
            Assert.Equal("0", Site.Sql(started, r.Result));
            Assert.True(Post(u, "STARTEMAILSETTING", "ID", r.Result).IsSuccess);
            Assert.Equal("1", Site.Sql(started, r.Result));
        });

        [Fact]
        public void UploadAttachmentSavesIntoFrameworkFolder() => TestSite.Run(() =>
        {
            var u = Site.AddUser("h7");
            // Uploads are expected under SystemFrameWorkV3/UploadFiles in the app folder, so the
            // test creates that folder and reads the saved file from it.
            string dir = Directory.CreateDirectory(Path.Combine(HttpRuntime.AppDomainAppPath, "SystemFrameWorkV3", "UploadFiles")).FullName;
            Func<string, string> upload = name =>
            {
                // Each call posts UPLOADATTC as u with one three-byte file, then renders the
                // engine page and returns its raw output.
                Site.Request("Ajax/ServiceFactory/WebMailEngine.aspx", "", new Dictionary<string, string> { { "Action", "UPLOADATTC" }, { "WebsiteBaseURL", "http://h/F" } }, u,
                    new Dictionary<string, byte[]> { { name, new byte[] { 1, 2, 3 } } });
                return Site.Load(new MailServer.Ajax.ServiceFactory.WebMailEngine(), u);
            };
            var f = Json<List<Dictionary<string, string>>>(Json<AjaxResultModel>(upload("up.txt")).Result).Single();
            Assert.Equal(new[] { "up.txt", "3", "http://h/F/" + f["RelativeUrl"] }, new[] { f["Name"], f["Size"], f["Url"] });
            Assert.Equal(3, File.ReadAllBytes(Path.Combine(dir, Path.GetFileName(f["RelativeUrl"]))).Length);
            // An .aspx name is refused with the message that this file type may not be uploaded.
            Assert.Contains("不允许上传此类型的文件！", upload("up.aspx"));
        });

        [Fact]
        public void SuggestionsFromOwnContactsAndCorrespondents() => TestSite.Run(() =>
        {
            var u = Site.AddUser("h9");
            // Candidates come from u's contacts and from the addresses in u's own received and
            // sent mail, with each entry of a comma recipient list counted separately. h9b's
            // correspondent must not appear.
            Site.Sql("insert into MailContact (UserGuid, Name, EmailAddress) values (@p0, 'Zhao6', 'zhao@corp.cn')", u.UserGuid);
            Site.AddMail("Inbox", u, "zhang@corp.cn", "m", "s");
            Site.AddMail("Sent", u, "m", "li@corp.cn,wu@home.cn", "s");
            Site.AddMail("Inbox", Site.AddUser("h9b"), "secret@corp.cn", "m", "s");
            Func<string, List<string>> suggest = term =>
            {
                Site.Request("Ajax/ServiceFactory/GetSuggestionEmailAddress.aspx", "term=" + HttpUtility.UrlEncode(term), null, u);
                return Json<List<string>>(Site.Load(new MailServer.Ajax.ServiceFactory.GetSuggestionEmailAddress(), u));
            };
            Assert.Equal(new[] { "li@corp.cn", "zhang@corp.cn", "zhao@corp.cn" }, suggest("CORP").OrderBy(x => x));
            Assert.Equal(new[] { "zhao@corp.cn" }, suggest("zhao6"));
            Assert.Empty(suggest(""));
        });

        [Fact]
        public void UploadFileInterfaceSavesRecordsAndAnalysisAttReadsIt() => TestSite.Run(() =>
        {
            var u = Site.AddUser("h10");
            Func<string, string, string> upload = (folder, name) =>
            {
                var form = new Dictionary<string, string> { { "CallBack", "Done" }, { "FormID", "F'" }, { "ObjectID", "O1" }, { "FileSaveFolder", folder }, { "SubSystemCode", "Mail" }, { "TableName", "Sent" } };
                Site.Request("Interface/UploadFile.aspx", "", form, u, new Dictionary<string, byte[]> { { name, new byte[3] } });
                return Site.Load(new MailServer.Interface.UploadFile(), u);
            };
            Assert.StartsWith("<script>window.parent.Done('F\\u0027',", upload("mail", "b.TXT"));
            // The upload writes an AllFilesAttachment row for u whose fileurl is a path under
            // UserUploadFiles/ that exists on disk.
            string id = Site.Sql("select attachmentid from AllFilesAttachment where Initiateuserguid=@p0", u.UserGuid);
            string url = Site.Sql("select fileurl from AllFilesAttachment where attachmentid=@p0", id);
            Assert.True(url.StartsWith("UserUploadFiles/") && File.Exists(Path.Combine(HttpRuntime.AppDomainAppPath, url)));
            // AnalysisAtt returns the stored name, size, lower-cased suffix and url. An unknown id
            // gives the attachment-does-not-exist message.
            var att = Json<Dictionary<string, string>>(Post(u, "AnalysisAtt", "Attachmentid", id).Result);
            Assert.Equal(new[] { "b.TXT", "3", "txt", url }, new[] { att["Name"], att["Size"], att["Suffix"], att["Url"] });
            Assert.Equal("附件不存在！", Post(u, "AnalysisAtt", "Attachmentid", "999999").ErrorMsg);
            // A save folder that climbs out with "..", or an .aspx name, makes the save fail. A
            // second upload of b.TXT then gets its own file url, so two distinct urls are counted.
            Assert.Contains("保存附件失败", upload("../../../..", "b.TXT"));
            Assert.Contains("保存附件失败", upload("mail", "p.aspx"));
            upload("mail", "b.TXT");
            Assert.Equal("2", Site.Sql("select count(distinct fileurl) from AllFilesAttachment where Initiateuserguid=@p0", u.UserGuid));
        });
    }
}
