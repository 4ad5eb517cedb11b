/*
 * Drives the folder, tag, mark, delete, search and spam-report actions through the mail engine
 * page and checks the database rows they leave behind. Post is the shared entry point and is also
 * used by other test classes. Ok wraps it and fails the test on an unsuccessful reply. Small
 * helpers create mails, add tags directly and read folder, tag and ID values back with Site.Sql.
 * These lookups return null when the row is absent, and several asserts chain them with ?? to
 * prove all rows are gone. The last two tests cover refused input and leave another user's data
 * untouched.
 */
using System.Collections.Generic;
using System.Web.Script.Serialization;
using CustomizedWCFLogic.ServiceFactory;
using PublicFunctions;
using Xunit;

namespace MailServer.Tests
{
    /// <summary>邮件操作、自定义文件夹、标签、全文检索、垃圾邮件举报（经 Ajax/ServiceFactory/WebMailEngine.aspx）</summary>
    public class MailActionTests
    {
        /// <summary>以 user 身份向邮件处理页提交 Action 与表单字段（名称、值交替）</summary>
        public static AjaxResultModel Post(UserInfoModel user, string action, params string[] form)
        {
            // Action goes in first, and form is then read as name/value pairs, e.g. ("MailGuid",
            // c) becomes data["MailGuid"] = c. An odd-length form makes form[i + 1] throw, and a
            // repeated name keeps its last value.
            Dictionary<string, string> data = new Dictionary<string, string> { { "Action", action } };
            for (int i = 0; i < form.Length; i += 2)
            {
                data[form[i]] = form[i + 1];
            }
            Site.Request("Ajax/ServiceFactory/WebMailEngine.aspx", "", data, user);
            // Site.Load renders the engine page for the request set up just before, and its text
            // is parsed as an AjaxResultModel.
            return new JavaScriptSerializer().Deserialize<AjaxResultModel>(Site.Load(new MailServer.Ajax.ServiceFactory.WebMailEngine(), user));
        }

        private static string Ok(UserInfoModel user, string action, params string[] form)
        {
            AjaxResultModel r = Post(user, action, form);
            // ErrorMsg becomes the assertion message, so a refused action shows the server's
            // reason.
            Assert.True(r.IsSuccess, r.ErrorMsg);
            return r.Result;
        }

        private static string Mail(UserInfoModel user, string folder = "Inbox") => Site.AddMail(folder == "Sent" ? "Sent" : "Inbox", user, "from@out.test", "to@mail.test", "Lottery", folder);

        /// <summary>
        /// Reads from Inbox only; null means the row no longer exists.
        /// </summary>
        private static string Folder(string mail) => Site.Sql("select Folder from Inbox where MailGuid=@p0", mail);

        /// <summary>
        /// Returns the tag names sorted and comma-joined, e.g. "Blue,Red". group_concat over no
        /// rows yields null, which the tests read as no tags.
        /// </summary>
        private static string Tags(string mail) => Site.Sql("select group_concat(TagName) from (select TagName from MailTagList where MailGuid=@p0 order by TagName)", mail);

        /// <summary>
        /// The union lets one helper find either a folder ID or a tag ID by name for the user.
        /// </summary>
        private static string Id(UserInfoModel user, string name) => Site.Sql("select ID from MailFolderList where UserGuid=@p0 and FolderName=@p1 union select ID from MailTagNameList where UserGuid=@p0 and TagName=@p1", user.UserGuid, name);

        private static void Tag(UserInfoModel user, string mail, string tag) => Site.Sql("insert into MailTagList (UserGuid, MailGuid, TagName) values (@p0, @p1, @p2)", user.UserGuid, mail, tag);

        [Fact]
        public void MarkReadStarAndAllRead() => TestSite.Run(() =>
        {
            UserInfoModel u = Site.AddUser("act_mark");
            // count counts mails that are still new and unread. After a is marked with MarkIsNew
            // false it drops from 2 to 1, and MarkAllRead on Inbox takes it to 0.
            string a = Mail(u), b = Mail(u), count = "select count(*) from Inbox where UserGuid=@p0 and IsNew='true' and IsRead='false'";
            Ok(u, "MarkRead", "MailGuidList", a, "MarkIsNew", "false");
            Assert.Equal("1", Site.Sql(count, u.UserGuid));
            Ok(u, "MarkStar", "MailGuidList", a + "," + b, "MarkIsStar", "true");
            Assert.Equal("2", Site.Sql("select count(*) from Inbox where UserGuid=@p0 and IsStar='true'", u.UserGuid));
            Ok(u, "MarkAllRead", "Folder", "Inbox");
            Assert.Equal("0", Site.Sql(count, u.UserGuid));
        });

        [Fact]
        public void DeleteMovesToTrashThenRemovesRowAndTags() => TestSite.Run(() =>
        {
            UserInfoModel u = Site.AddUser("act_delete");
            string a = Mail(u), b = Mail(u), s = Mail(u, "Sent");
            Tag(u, a, "T");
            // The first delete moves a to Trash, and a delete from Trash removes the row and its
            // tag. RealDeleteEmail removes b at once, and a delete in Sent removes the Sent row.
            // The ?? chain is null only when all four lookups find nothing.
            Ok(u, "DeleteEmail", "MailGuidList", a);
            Assert.Equal("Trash", Folder(a));
            Ok(u, "DeleteEmail", "Folder", "Trash", "MailGuidList", a);
            Ok(u, "RealDeleteEmail", "MailGuidList", b);
            Ok(u, "DeleteEmail", "Folder", "Sent", "MailGuidList", s);
            Assert.Null(Folder(a) ?? Folder(b) ?? Tags(a) ?? Site.Sql("select ID from Sent where MailGuid=@p0", s));
        });

        [Fact]
        public void MoveFolderOnlyToInboxOrOwnFolderAndClearFolder() => TestSite.Run(() =>
        {
            UserInfoModel u = Site.AddUser("act_move");
            string a = Mail(u);
            Ok(u, "MailFolderAddNewEvent", "FolderName", "Work");
            Ok(u, "MoveFolder", "MailGuidList", a, "MoveFolder", "Work");
            // Moving to Trash through MoveFolder is refused, so a stays in Work. ClearFolder then
            // removes Work's mails together with their tags.
            Assert.False(Post(u, "MoveFolder", "Folder", "Work", "MailGuidList", a, "MoveFolder", "Trash").IsSuccess);
            Assert.Equal("Work", Folder(a));
            Tag(u, a, "T");
            Ok(u, "ClearFolder", "ClearFolder", "Work");
            Assert.Null(Folder(a) ?? Tags(a));
        });

        [Fact]
        public void FolderAdminRenameAndDelete() => TestSite.Run(() =>
        {
            UserInfoModel u = Site.AddUser("act_folder");
            Ok(u, "MailFolderAddNewEvent", "FolderName", "Work");
            Ok(u, "MailFolderAddNewEvent", "FolderName", "Home");
            string id = Id(u, "Work"), a = Mail(u, "Work");
            Assert.Contains("MailFolderDeleteEvent", Ok(u, "LoadMailFolderAdminPage"));
            Assert.Contains("Work", Ok(u, "LoadMailFolderEditPage", "ID", id));
            // Renaming a folder also renames it on its mails, and the name list keeps creation
            // order, with Projects where Work was. Deleting the folder sends its mails back to
            // Inbox and removes the folder row.
            Ok(u, "MailFolderEditEvent", "ID", id, "FolderName", "Projects");
            Assert.Equal("Projects", Folder(a));
            using (var db = new PublicFunctions.DBHelper.RawDBHelper.SqlDataFactory(PublicSetting.RawDBHelper_ApplicationSetting_ConnectionStringKey))
            {
                Assert.Equal(new[] { "Projects", "Home" }, MailFolderListClass.GetFolderNameList(u.UserGuid, db));
            }
            Ok(u, "MailFolderDeleteEvent", "DeleteFolder", "Projects");
            Assert.Equal("Inbox", Folder(a));
            Assert.Null(Id(u, "Projects"));
        });

        [Fact]
        public void TagNamesAndMailTags() => TestSite.Run(() =>
        {
            UserInfoModel u = Site.AddUser("act_tag");
            string a = Mail(u);
            Ok(u, "MailTagNameAddNewEvent", "TagName", "Red");
            Ok(u, "MailTagNameAddNewEvent", "TagName", "Blue");
            // The unknown tag None is dropped and the other two are stored, and a later save with
            // only Blue replaces the set. Renaming Blue to Green carries over to the mail,
            // deleting the tag name removes it from the mail, and BulkCancelAllTag clears all
            // tags.
            Ok(u, "SaveMailTagListEvent", "AdminMailGuid", a, "TagName", "Red,Blue,None");
            Assert.Equal("Blue,Red", Tags(a));
            Assert.Contains("checked", Ok(u, "LoadAdminMailTagPage", "AdminMailGuid", a));
            Ok(u, "SaveMailTagListEvent", "AdminMailGuid", a, "TagName", "Blue");
            Ok(u, "MailTagNameEditEvent", "ID", Id(u, "Blue"), "TagName", "Green");
            Assert.Equal("Green", Tags(a));
            Ok(u, "MailTagNameDeleteEvent", "DeleteTag", "Green");
            Assert.Null(Tags(a));
            Ok(u, "SaveMailTagListEvent", "AdminMailGuid", a, "TagName", "Red");
            Ok(u, "BulkCancelAllTag", "MailGuidList", a);
            Assert.Null(Tags(a));
        });

        [Fact]
        public void FullSearchPageAndSpamReport() => TestSite.Run(() =>
        {
            UserInfoModel u = Site.AddUser("act_spam");
            Ok(u, "MailFolderAddNewEvent", "FolderName", "Archive");
            // The search page lists the user's own folder Archive and links to WebMail.aspx by
            // folder.
            string page = Ok(u, "LoadFullSearchPage"), a = Mail(u);
            Assert.Contains("Archive", page);
            Assert.Contains("WebMail.aspx?Folder=", page);
            Assert.Contains("Lottery", Ok(u, "LoadMailSpamReportPage", "MailGuidList", a));
            // The report records the sender address for this mail and user and moves the mail to
            // Spam.
            Ok(u, "SubmitMailSpamReport", "MailGuidList", a);
            Assert.Equal("from@out.test", Site.Sql("select FromAddress from MailSpamReport where MailGuid=@p0 and UserGuid=@p1", a, u.UserGuid));
            Assert.Equal("Spam", Folder(a));
        });

        [Fact]
        public void MissingDuplicateAndSystemNamesRefused() => TestSite.Run(() =>
        {
            UserInfoModel u = Site.AddUser("act_dup"), o = Site.AddUser("act_dup_other");
            // A blank name, a missing field or a missing ID each give the
            // required-parameter-missing error.
            Assert.Equal("必要参数缺失！", Post(u, "MailFolderAddNewEvent", "FolderName", " ").ErrorMsg);
            Assert.Equal("必要参数缺失！", Post(u, "MailTagNameAddNewEvent").ErrorMsg);
            Assert.Equal("必要参数缺失！", Post(u, "MailFolderEditEvent", "FolderName", "X").ErrorMsg);
            Assert.Equal("必要参数缺失！", Post(u, "LoadMailTagNameEditPage").ErrorMsg);
            Ok(u, "MailFolderAddNewEvent", "FolderName", "Work");
            Ok(u, "MailFolderAddNewEvent", "FolderName", "Home");
            Ok(u, "MailTagNameAddNewEvent", "TagName", "Red");
            // Duplicates are detected ignoring case, both on add and on a rename onto an existing
            // name, and the system name trash is refused.
            Assert.Equal("文件夹名称已存在！", Post(u, "MailFolderAddNewEvent", "FolderName", "work").ErrorMsg);
            Assert.Equal("文件夹名称已存在！", Post(u, "MailFolderEditEvent", "ID", Id(u, "Home"), "FolderName", "Work").ErrorMsg);
            Assert.Equal("标签名称已存在！", Post(u, "MailTagNameAddNewEvent", "TagName", "red").ErrorMsg);
            Assert.False(Post(u, "MailFolderAddNewEvent", "FolderName", "trash").IsSuccess);
            Ok(o, "MailFolderAddNewEvent", "FolderName", "Work");
            // u has Work and Home, and o has its own Work, allowed because it belongs to another
            // user. That gives 3 folder rows, and u has 1 tag, so the result is "3|1".
            Assert.Equal("3|1", Site.Sql("select count(*)||'|'||(select count(*) from MailTagNameList where UserGuid=@p0) from MailFolderList where UserGuid in (@p0, @p1)", u.UserGuid, o.UserGuid));
            string m = Mail(u, "Spam");
            // Deleting the built-in Spam folder leaves its mail where it is.
            Post(u, "MailFolderDeleteEvent", "DeleteFolder", "Spam");
            Assert.Equal("Spam", Folder(m));
        });

        [Fact]
        public void OtherUsersMailsFoldersAndTagsUntouched() => TestSite.Run(() =>
        {
            UserInfoModel u = Site.AddUser("act_own"), o = Site.AddUser("act_own_other");
            Ok(o, "MailFolderAddNewEvent", "FolderName", "Mine");
            Ok(o, "MailTagNameAddNewEvent", "TagName", "Own");
            // g mixes one of u's mails with o's mail m, so every action below gets a foreign guid
            // alongside an owned one.
            string id = Id(o, "Mine"), n = Mail(o, "Mine"), m = Mail(o), g = Mail(u) + "," + m;
            Tag(o, n, "Own");
            Ok(u, "MailTagNameAddNewEvent", "TagName", "Red");
            foreach (string action in new[] { "MarkRead", "MarkStar", "MoveFolder", "SaveMailTagListEvent", "SubmitMailSpamReport", "DeleteEmail", "RealDeleteEmail" })
            {
                // The same field set is posted to each action, so each finds the mixed list under
                // both MailGuidList and AdminMailGuid.
                Ok(u, action, "MailGuidList", g, "AdminMailGuid", g, "MarkIsNew", "false", "MarkIsStar", "true", "MoveFolder", "Inbox", "TagName", "Red");
            }
            Ok(u, "ClearFolder", "ClearFolder", "Inbox");
            // o's mail must keep Inbox, IsNew true and IsStar false, with no tags and no spam
            // report. u's rename of o's folder is refused, and u's deletes of o's folder and tag
            // leave both in place.
            Assert.Equal("Inbox|true|false", Site.Sql("select Folder||'|'||IsNew||'|'||IsStar from Inbox where MailGuid=@p0", m));
            Assert.Null(Tags(m) ?? Site.Sql("select ID from MailSpamReport where MailGuid=@p0", m));
            Assert.False(Post(u, "MailFolderEditEvent", "ID", id, "FolderName", "Stolen").IsSuccess);
            Post(u, "MailFolderDeleteEvent", "DeleteFolder", "Mine");
            Post(u, "MailTagNameDeleteEvent", "DeleteTag", "Own");
            Assert.Equal(id, Id(o, "Mine"));
            Assert.Equal("Mine|Own", Folder(n) + "|" + Tags(n));
        });
    }
}
