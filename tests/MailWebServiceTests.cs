/*
 * Calls the mail web service object directly, after Site.Request points the request at its asmx
 * page, and parses the JSON text each method returns. Each call passes T together with V, the MD5
 * of PublicSetting.MD5String joined with T, as its check pair, most also with the guid of the user
 * whose mail is meant. The tests cover paging with totals, neighbours when viewing a mail, delete
 * and restore, reply content, the three send methods, and the history and folder list methods.
 * Several also check that another user's mail is refused or left unchanged.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using PublicFunctions;
using Xunit;

namespace MailServer.Tests
{
    /// <summary>邮箱Web接口（MailWebService.asmx）</summary>
    public class MailWebServiceTests
    {
        private const string T = "1";

        /// <summary>
        /// V pairs only with T. Sending another T with this V, as "2" below, fails the check.
        /// </summary>
        private static string V { get { return MD5.MD5Data(PublicSetting.MD5String + T); } }

        private static WebService.MailWebService Ws()
        {
            // Sets up the request context before the service is constructed.
            Site.Request("WebService/MailWebService.asmx");
            return new WebService.MailWebService();
        }

        private static Dictionary<string, object> Json(string json)
        {
            return new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(json);
        }

        [Fact]
        public void LoadMailListGivesPageWithTotalsAndRefusesBadRequests()
        {
            TestSite.Run(() =>
            {
                UserInfoModel user = Site.AddUser("wslist");
                UserInfoModel other = Site.AddUser("wslist2");
                string old = Site.AddMail("Inbox", user, "a@x.test", "wslist@mail.test", "最旧", date: "2020-01-02 08:00:00");
                // Attachments '[7]' counts as having attachments while '[]' does not, which makes
                // TotalAttach 1.
                Site.Sql("update Inbox set Attachments='[7]' where MailGuid=@p0", old);
                string empty = Site.AddMail("Inbox", user, "a@x.test", "wslist@mail.test", "中间", date: "2021-01-02 08:00:00");
                Site.Sql("update Inbox set Attachments='[]' where MailGuid=@p0", empty);
                Site.AddMail("Inbox", user, "a@x.test", "wslist@mail.test", "最新");
                Site.AddMail("Inbox", user, "a@x.test", "wslist@mail.test", "废件", folder: "Trash");
                Site.AddMail("Inbox", other, "a@x.test", "wslist2@mail.test", "别人的");
                WebService.MailWebService ws = Ws();

                Assert.Equal("无效的验证码，您无权访问此服务！", Json(ws.LoadMailList("2", V, user.UserGuid, "{}"))["ErrorMsg"]);
                Assert.Equal("无效的邮箱加载参数！", Json(ws.LoadMailList(T, V, user.UserGuid, "not json"))["ErrorMsg"]);

                // Inbox order is newest first: 最新, then 中间, then 最旧. With PageSize 2, page 2 holds
                // only the oldest mail, at RowIndex 3, with its date as yyyy-MM-dd.
                Dictionary<string, object> page = Json(ws.LoadMailList(T, V, user.UserGuid, "{\"Folder\":\"Inbox\",\"PageNo\":2,\"PageSize\":2}"));
                Assert.True((bool)page["IsSuccess"]);
                object[] rows = new JavaScriptSerializer().Deserialize<object[]>((string)page["Result"]);
                Dictionary<string, object> row = (Dictionary<string, object>)Assert.Single(rows);
                Assert.Equal(old, row["MailGuid"]);
                Assert.Equal(3, Convert.ToInt32(row["RowIndex"]));
                Assert.Equal("2020-01-02", row["Date"]);
                // Totals arrive as JSON in ErrorMsg: 3 Inbox mails, 1 with attachments, and 4
                // mails for the user in all. The Trash mail is included and the other user's mail
                // is left out.
                Dictionary<string, object> totals = Json((string)page["ErrorMsg"]);
                Assert.Equal(3, totals["TotalResult"]);
                Assert.Equal(1, totals["TotalAttach"]);
                Assert.Equal(4, totals["TotalMail"]);

                Assert.Equal("此文件夹中没有邮件！", Json(ws.LoadMailList(T, V, user.UserGuid, "{\"Folder\":\"Spam\"}"))["ErrorMsg"]);
            });
        }

        [Fact]
        public void ViewMailInfoGivesNeighboursAndMarksRead()
        {
            TestSite.Run(() =>
            {
                UserInfoModel user = Site.AddUser("wsview");
                string first = Site.AddMail("Inbox", user, "a@x.test", "wsview@mail.test", "第一封", date: "2024-01-01 08:00:00");
                string second = Site.AddMail("Inbox", user, "a@x.test", "wsview@mail.test", "第二封", date: "2024-01-02 08:00:00");
                string third = Site.AddMail("Inbox", user, "a@x.test", "wsview@mail.test", "第三封", date: "2024-01-03 08:00:00");
                WebService.MailWebService ws = Ws();
                const string param = "{\"Folder\":\"Inbox\"}";

                // Row index 2 for the middle mail gives the newer third mail at row 1 as previous
                // and the first mail at row 3 as next, out of 3. Viewing clears IsNew on the
                // viewed mail only.
                Dictionary<string, object> answer = Json(ws.ViewMailInfo(T, V, user.UserGuid, second, 2, param));
                Assert.True((bool)answer["IsSuccess"]);
                Dictionary<string, object> mail = Json((string)answer["Result"]);
                Assert.Equal("第二封", mail["Subject"]);
                Assert.Equal(third, mail["PreviousMailGuid"]);
                Assert.Equal("第三封", mail["PreviousMailTitle"]);
                Assert.Equal("1", mail["PreviousMailRowIndex"]);
                Assert.Equal(first, mail["NextMailGuid"]);
                Assert.Equal("3", mail["NextMailRowIndex"]);
                Assert.Equal("3", mail["Total"]);
                Assert.Equal("false", Site.Sql("select IsNew from Inbox where MailGuid=@p0", second));
                Assert.Equal("true", Site.Sql("select IsNew from Inbox where MailGuid=@p0", third));

                mail = Json((string)Json(ws.ViewMailInfo(T, V, user.UserGuid, third, 1, param))["Result"]);
                // At row 1 there is no previous mail, shown as an empty guid and row index "0".
                Assert.Equal("", mail["PreviousMailGuid"]);
                Assert.Equal("0", mail["PreviousMailRowIndex"]);
                Assert.Equal(second, mail["NextMailGuid"]);

                Assert.Equal("无效的邮箱加载参数！", Json(ws.ViewMailInfo(T, V, user.UserGuid, second, 2, "not json"))["ErrorMsg"]);
                // Under another user's guid the mail is not found, and the record-does-not-exist
                // message is returned.
                Assert.Equal("对不起，邮件记录不存在！", Json(ws.ViewMailInfo(T, V, Site.AddUser("wsview2").UserGuid, second, 2, param))["ErrorMsg"]);
            });
        }

        [Fact]
        public void DeleteEmailMovesOwnMailToTrashAndRestoreEmailGivesItBack()
        {
            TestSite.Run(() =>
            {
                UserInfoModel user = Site.AddUser("wsdelete");
                UserInfoModel other = Site.AddUser("wsdelete2");
                string mail = Site.AddMail("Inbox", user, "a@x.test", "wsdelete@mail.test", "删除");
                string others = Site.AddMail("Inbox", other, "a@x.test", "wsdelete2@mail.test", "别人的");
                WebService.MailWebService ws = Ws();
                const string inbox = "{\"Folder\":\"Inbox\"}";

                // Deleting moves the owner's mail to Trash. Another user's mail gives
                // record-does-not-exist and stays in Inbox.
                Assert.True((bool)Json(ws.DeleteEmail(T, V, user.UserGuid, mail, inbox))["IsSuccess"]);
                Assert.Equal("Trash", Site.Sql("select Folder from Inbox where MailGuid=@p0", mail));

                Assert.Equal("对不起，邮件记录不存在！", Json(ws.DeleteEmail(T, V, user.UserGuid, others, inbox))["ErrorMsg"]);
                Assert.Equal("Inbox", Site.Sql("select Folder from Inbox where MailGuid=@p0", others));

                Assert.True((bool)Json(ws.RestoreEmail(T, V, user.UserGuid, mail))["IsSuccess"]);
                // Compared lower-cased, so restore only has to put the mail back in the inbox, in
                // any letter case.
                Assert.Equal("inbox", Site.Sql("select Folder from Inbox where MailGuid=@p0", mail).ToLower());
            });
        }

        [Fact]
        public void GetReplyEmailContentGivesOwnMailOnly()
        {
            TestSite.Run(() =>
            {
                UserInfoModel user = Site.AddUser("wsreply");
                UserInfoModel other = Site.AddUser("wsreply2");
                string mail = Site.AddMail("Inbox", user, "boss@x.test", "wsreply@mail.test", "请回复");
                WebService.MailWebService ws = Ws();

                Dictionary<string, object> reply = Json((string)Json(ws.GetReplyEmailContent(T, V, user.UserGuid, mail))["Result"]);
                Assert.Equal("boss@x.test", reply["FromAddress"]);
                Assert.Equal("请回复", reply["Subject"]);
                // Another user asking for the same mail gets an empty object as Result.
                Assert.Empty(Json((string)Json(ws.GetReplyEmailContent(T, V, other.UserGuid, mail))["Result"]));
            });
        }

        [Fact]
        public void SendMethodsWriteSentMailsAsSenderAdministratorAndReply()
        {
            TestSite.Run(() =>
            {
                UserInfoModel user = Site.AddUser("wssend");
                Site.Sql("insert into UserMailServerAccountMapping (UserGuid, Name, MailServerAccountName, Password, MailServerDomainID, IsValid) select @p1, '管理员', 'admin', 'x', MailServerDomainID, 'true' from UserMailServerAccountMapping where UserGuid=@p0", user.UserGuid, PublicSetting.Administrator.UserGuid);
                // The signature row lets the reply body be checked for it below.
                Site.Sql("insert into MailUserSetting (UserGuid, Signature) values (@p0, '签名行')", user.UserGuid);
                string original = Site.AddMail("Inbox", user, "boss@x.test", "wssend@mail.test", "原邮件", body: "<p>原文内容</p>");
                WebService.MailWebService ws = Ws();

                // SendEmail returns the recipients in Result and files the mail in the user's Sent
                // folder. SendSystemEmail takes no user guid.
                Dictionary<string, object> sent = Json(ws.SendEmail(T, V, user.UserGuid, "发件人", false, "", false, false, "", "to@x.test", "", "", "主题一", "<p>正文</p>", ""));
                Assert.Equal("to@x.test", Json((string)sent["Result"])["MailTo"]);
                Assert.Equal("Sent", Site.Sql("select Folder from Sent where UserGuid=@p0 and Subject='主题一'", user.UserGuid));
                Assert.True((bool)Json(ws.SendSystemEmail(T, V, false, "", false, false, "", "to@x.test", "", "", "系统通知", "<p>x</p>", ""))["IsSuccess"]);
                Assert.Equal("admin@mail.test", Site.Sql("select FromAddress from Sent where Subject='系统通知'"));

                // With the reply flag set and the original guid given, the mobile send puts the
                // signature and the original text into the body and marks the original as replied.
                Assert.True((bool)Json(ws.SendEmailForMobile(T, V, user.UserGuid, "发件人", false, "", true, original, "boss@x.test", "", "", "回复：原邮件", "<p>好的</p>", ""))["IsSuccess"]);
                string body = Site.Sql("select HTMLBody from Sent where Subject='回复：原邮件'");
                Assert.True(body.Contains("签名行") && body.Contains("原文内容"));
                Assert.Equal("true", Site.Sql("select IsReply from Inbox where MailGuid=@p0", original));
            });
        }

        [Fact]
        public void HistoryAndFolderListMethodsAnswer()
        {
            TestSite.Run(() =>
            {
                UserInfoModel user = Site.AddUser("wshistory");
                Site.AddMail("Inbox", user, "peer@x.test", "wshistory@mail.test", "来信一");
                Site.AddMail("Sent", user, "wshistory@mail.test", "peer@x.test", "去信一");
                Site.Sql("insert into MailFolderList (UserGuid, FolderName) values (@p0, '项目')", user.UserGuid);
                Site.Sql("insert into MailTagNameList (UserGuid, TagName) values (@p0, '重要')", user.UserGuid);
                WebService.MailWebService ws = Ws();

                string view = (string)Json(ws.ViewEmailHistory(T, V, user.UserGuid, "peer@x.test"))["Result"];
                Assert.True(view.Contains("来信一") && view.Contains("去信一"));
                int total;
                // Only one mail went to the peer, so the Sent history page of size 10 reports a
                // total of 1 through the out argument.
                Assert.Contains("去信一", (string)Json(ws.GetEmailHistory(T, V, user.UserGuid, "peer@x.test", "Sent", 1, 10, out total))["Result"]);
                Assert.Equal(1, total);
                string folders = (string)Json(ws.LoadMailFolderList(T, V, user.UserGuid))["Result"];
                // The folder list JSON carries a mail count per folder, the custom folder and tag
                // names, and each tag's mail count, here 0.
                Assert.Contains("\"Inbox\":1", folders);
                Assert.Contains("\"MyFolderList\":[\"项目\"],\"MyMailTagList\":[\"重要\"],\"TagCount\":{\"重要\":0}", folders);
            });
        }
    }
}
