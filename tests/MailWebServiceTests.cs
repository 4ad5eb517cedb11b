using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using PublicFunctions;
using Xunit;

namespace MailServer.Tests
{
    /// <summary>
    /// 邮箱Web接口（MailWebService.asmx）
    /// </summary>
    public class MailWebServiceTests
    {
        private const string T = "1";

        private static string V { get { return MD5.MD5Data(PublicSetting.MD5String + T); } }

        private static WebService.MailWebService Ws()
        {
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
                Site.Sql("update Inbox set Attachments='[7]' where MailGuid=@p0", old);
                string empty = Site.AddMail("Inbox", user, "a@x.test", "wslist@mail.test", "中间", date: "2021-01-02 08:00:00");
                Site.Sql("update Inbox set Attachments='[]' where MailGuid=@p0", empty);
                Site.AddMail("Inbox", user, "a@x.test", "wslist@mail.test", "最新");
                Site.AddMail("Inbox", user, "a@x.test", "wslist@mail.test", "废件", folder: "Trash");
                Site.AddMail("Inbox", other, "a@x.test", "wslist2@mail.test", "别人的");
                WebService.MailWebService ws = Ws();

                Assert.Equal("无效的验证码，您无权访问此服务！", Json(ws.LoadMailList("2", V, user.UserGuid, "{}"))["ErrorMsg"]);
                Assert.Equal("无效的邮箱加载参数！", Json(ws.LoadMailList(T, V, user.UserGuid, "not json"))["ErrorMsg"]);

                Dictionary<string, object> page = Json(ws.LoadMailList(T, V, user.UserGuid, "{\"Folder\":\"Inbox\",\"PageNo\":2,\"PageSize\":2}"));
                Assert.True((bool)page["IsSuccess"]);
                object[] rows = new JavaScriptSerializer().Deserialize<object[]>((string)page["Result"]);
                Dictionary<string, object> row = (Dictionary<string, object>)Assert.Single(rows);
                Assert.Equal(old, row["MailGuid"]);
                Assert.Equal(3, Convert.ToInt32(row["RowIndex"]));
                Assert.Equal("2020-01-02", row["Date"]);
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
                Assert.Equal("", mail["PreviousMailGuid"]);
                Assert.Equal("0", mail["PreviousMailRowIndex"]);
                Assert.Equal(second, mail["NextMailGuid"]);

                Assert.Equal("无效的邮箱加载参数！", Json(ws.ViewMailInfo(T, V, user.UserGuid, second, 2, "not json"))["ErrorMsg"]);
            });
        }

        [Fact]
        public void DeleteEmailMovesToTrashOrRemovesAndRestoreEmailGivesItBack()
        {
            TestSite.Run(() =>
            {
                UserInfoModel user = Site.AddUser("wsdelete");
                UserInfoModel other = Site.AddUser("wsdelete2");
                string mail = Site.AddMail("Inbox", user, "a@x.test", "wsdelete@mail.test", "删除");
                string others = Site.AddMail("Inbox", other, "a@x.test", "wsdelete2@mail.test", "别人的");
                string sent = Site.AddMail("Sent", user, "wsdelete@mail.test", "a@x.test", "已发送");
                Site.Sql("insert into MailTagList (UserGuid, MailGuid, TagName) values (@p0, @p1, '重要'), (@p0, @p2, '重要')", user.UserGuid, mail, sent);
                WebService.MailWebService ws = Ws();
                const string inbox = "{\"Folder\":\"Inbox\"}";

                Assert.True((bool)Json(ws.DeleteEmail(T, V, user.UserGuid, mail, inbox))["IsSuccess"]);
                Assert.Equal("Trash", Site.Sql("select Folder from Inbox where MailGuid=@p0", mail));

                Assert.Equal("对不起，邮件记录不存在！", Json(ws.DeleteEmail(T, V, user.UserGuid, others, inbox))["ErrorMsg"]);
                Assert.Equal("Inbox", Site.Sql("select Folder from Inbox where MailGuid=@p0", others));

                Assert.True((bool)Json(ws.RestoreEmail(T, V, user.UserGuid, mail))["IsSuccess"]);
                Assert.Equal("inbox", Site.Sql("select Folder from Inbox where MailGuid=@p0", mail).ToLower());

                Site.Sql("update Inbox set Folder='Trash' where MailGuid=@p0", mail);
                Assert.True((bool)Json(ws.DeleteEmail(T, V, user.UserGuid, mail, "{\"Folder\":\"Trash\"}"))["IsSuccess"]);
                Assert.Null(Site.Sql("select ID from Inbox where MailGuid=@p0", mail));
                Assert.True((bool)Json(ws.DeleteEmail(T, V, user.UserGuid, sent, "{\"Folder\":\"Sent\"}"))["IsSuccess"]);
                Assert.Null(Site.Sql("select ID from Sent where MailGuid=@p0", sent));
                Assert.Equal("0", Site.Sql("select count(*) from MailTagList where UserGuid=@p0", user.UserGuid));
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
                Assert.Empty(Json((string)Json(ws.GetReplyEmailContent(T, V, other.UserGuid, mail))["Result"]));
            });
        }
    }
}
