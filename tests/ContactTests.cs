/*
 * Exercises the contact book through ContactClass.aspx actions sent by Post, and through direct
 * calls to the ContactClass list, toolbar and menu builders and to
 * MailContactCategoryClass.HasPermission. Helpers create groups and contacts, sign group-bound
 * requests with Code, the MD5 of MD5String, the user GUID and the group ID, and count links in
 * MailContactCategoryMapping with Mapped. Each test runs under TestSite.Run with one owner and,
 * where it checks permission, a second user, and asserts both the returned AjaxResultModel and the
 * rows left behind. Several asserts join two counts into one string, so "10" means one, then zero.
 */
using System.Data;
using System.Linq;
using System.Web.Script.Serialization;
using PublicFunctions;
using Xunit;
using Category = CustomizedWCFLogic.ServiceFactory.ContactClass.MailContactCategoryClass;
using Contacts = CustomizedWCFLogic.ServiceFactory.ContactClass;

namespace MailServer.Tests
{
    /// <summary>通讯录：联系人、联系组、Contact.aspx 与左侧菜单</summary>
    public class ContactTests
    {
        /// <summary>经 Ajax/ServiceFactory/ContactClass.aspx 执行动作（它从查询字符串读 Action；表单字段名、值交替）</summary>
        private static AjaxResultModel Post(UserInfoModel u, string action, params string[] f)
        {
            // Integer division drops a trailing unpaired field, and a repeated field name throws
            // in ToDictionary.
            Site.Request("Ajax/ServiceFactory/ContactClass.aspx", "Action=" + action, Enumerable.Range(0, f.Length / 2).ToDictionary(i => f[2 * i], i => f[2 * i + 1]), u);
            // The page output is JSON deserialized into AjaxResultModel, so callers can check
            // IsSuccess, Result and ErrorMsg.
            return new JavaScriptSerializer().Deserialize<AjaxResultModel>(Site.Load(new MailServer.Ajax.ServiceFactory.ContactClass(), u));
        }

        private static void Ok(UserInfoModel u, string action, params string[] f) => Assert.True(Post(u, action, f).IsSuccess, action);

        /// <summary>
        /// The verify code is built for the source group, not the target; a CopyFolder from 0 is
        /// therefore signed with Code(u, "0").
        /// </summary>
        private static AjaxResultModel Bulk(UserInfoModel u, string action, string c, string source, string target = "") =>
            Post(u, action, "MailContactIDList", c, "MailContactCategoryID", source, "VerifyCode", Code(u, source), "TargetMailContactCategoryID", target);

        /// <summary>
        /// Example: for group 5 it hashes MD5String + GUID + "5"; a code built for any other ID
        /// fails the check, as the code for 0 does in RefusedActionsChangeNothing.
        /// </summary>
        private static string Code(UserInfoModel u, string id) => MD5.MD5Data(PublicSetting.MD5String + u.UserGuid + id);

        private static string AddCategory(UserInfoModel u, string name, string isPublic)
        {
            Ok(u, "MailContactCategoryAddNewEvent", "CategoryName", name, "IsPublic", isPublic);
            // max(ID) is taken across all users; this works because each add is followed at once
            // by this read.
            return Site.Sql("select max(ID) from MailContactCategory");
        }

        private static string AddContact(UserInfoModel u, string name, string cat)
        {
            // Group "0" means no group: the contact is created without any mapping row, as the
            // first assert of ContactActions shows.
            Ok(u, "MailContactAddNewEvent", "Name", name, "EmailAddress", "a@x.com", "MailContactCategoryID", cat, "VerifyCode", Code(u, cat));
            return Site.Sql("select max(ID) from MailContact");
        }

        /// <summary>
        /// Both arguments go through like, so "%" matches any ID; the count comes back as a string.
        /// </summary>
        private static string Mapped(string c, string cat) => Site.Sql("select count(*) from MailContactCategoryMapping where MailContactID like @p0 and MailContactCategoryID like @p1", c, cat);

        /// <summary>
        /// The table name is spliced into the SQL, so only the fixed names used here belong in it.
        /// </summary>
        private static string Count(string table, UserInfoModel u) => Site.Sql("select count(*) from " + table + " where UserGuid=@p0", u.UserGuid);

        [Fact]
        public void ContactActions()
        {
            TestSite.Run(() =>
            {
                var u = Site.AddUser("contact1");
                // The add-contact page's Result is HTML-encoded and must be decoded before the
                // form action can be found.
                Assert.Contains("Action=MailContactAddNewEvent", System.Web.HttpUtility.HtmlDecode(Post(u, "LoadMailContactAddNewPage").Result));
                string cat = AddCategory(u, "G", "false"), inCategory = AddContact(u, "Ann", cat), plain = AddContact(u, "Bob", "0");
                // "10": the grouped contact has one mapping and the ungrouped one has none.
                Assert.Equal("10", Mapped(inCategory, cat) + Mapped(plain, "%"));

                Assert.Contains("Bob", Post(u, "LoadMailContactEditPage", "ID", plain).Result);
                Ok(u, "MailContactEditEvent", "ID", plain, "Name", "Bo", "EmailAddress", "b@y.com", "Company", "Co");
                Assert.Equal("b@y.com", Site.Sql("select EmailAddress from MailContact where ID=@p0 and Name='Bo' and Company='Co'", plain));

                // Deleting a contact also removes its mappings.
                Ok(u, "MailContactDeleteEvent", "ID", inCategory);
                Assert.Equal("0", Mapped(inCategory, "%"));
                // Bulk delete takes a comma-separated ID list; with Ann already gone, removing Bo
                // and a new Cy leaves the user no contacts.
                Ok(u, "MailContactBulkDeleteEvent", "MailContactIDList", plain + "," + AddContact(u, "Cy", "0"));
                Assert.Equal("0", Count("MailContact", u));
            });
        }

        [Fact]
        public void CategoryActions()
        {
            TestSite.Run(() =>
            {
                var u = Site.AddUser("contact2");
                Assert.Contains("CategoryName", Post(u, "LoadMailContactCategoryAddNewPage", "IsPublic", "true").Result);
                string mine = AddCategory(u, "Friends", "false"), shared = AddCategory(u, "Clients", "true");
                // The admin page filters by IsPublic: false lists the user's private groups only,
                // and true lists the public ones.
                string admin = Post(u, "LoadMailContactCategoryAdminPage", "IsPublic", "false").Result;
                Assert.True(admin.Contains("Friends") && !admin.Contains("Clients"));
                Assert.Contains("Clients", Post(u, "LoadMailContactCategoryAdminPage", "IsPublic", "true").Result);
                Assert.Contains("Friends", Post(u, "LoadMailContactCategoryEditPage", "ID", mine).Result);
                Ok(u, "MailContactCategoryEditEvent", "ID", mine, "CategoryName", "Old");
                Assert.Equal("Old", Site.Sql("select CategoryName from MailContactCategory where ID=@p0", mine));

                string c = AddContact(u, "Dan", mine);
                // Clearing needs the verify code of the cleared group and removes its mappings,
                // leaving Dan ungrouped.
                Ok(u, "MailContactCategoryClearEvent", "ID", mine, "VerifyCode", Code(u, mine));
                Assert.Equal("0", Mapped(c, mine));
                AddContact(u, "Eve", shared);
                // Deleting the public group removes the group and its mappings, so "10" is the one
                // private group left and zero links to the shared one.
                Ok(u, "MailContactCategoryDeleteEvent", "ID", shared);
                Assert.Equal("10", Count("MailContactCategory", u) + Mapped("%", shared));
                // Dan and Eve are both ungrouped now, hence the count of 2 in the left menu.
                Assert.Contains("未分组联系人 (2)", Post(u, "LoadPageLeftMenu", "ID", mine).Result);
            });
        }

        [Fact]
        public void MoveCopyRemoveAndExport()
        {
            TestSite.Run(() =>
            {
                var u = Site.AddUser("contact3");
                string a = AddCategory(u, "A", "false"), b = AddCategory(u, "B", "false"), p = AddCategory(u, "C", "true"), c = AddContact(u, "Fay", a);
                // Copy keeps Fay in A and adds B, giving "11"; the move to the public C then drops
                // A and adds C, giving "01".
                Assert.True(Bulk(u, "CopyFolder", c, a, b).IsSuccess);
                Assert.Equal("11", Mapped(c, a) + Mapped(c, b));
                Assert.True(Bulk(u, "MoveFolder", c, a, p).IsSuccess);
                Assert.Equal("01", Mapped(c, a) + Mapped(c, p));
                // Removing from B deletes only that mapping; the contact stays in C for the export
                // below.
                Assert.True(Bulk(u, "DeleteFromContactCategory", c, b).IsSuccess);
                Assert.Equal("0", Mapped(c, b));

                // The export of group C lists Fay without checkbox markup; the no-group export
                // leaves her out because she has a group, and another user exporting the private
                // group A gets 无权查看.
                string excel = Post(u, "MailContactExportExcel", "MailContactCategoryID", p).Result;
                Assert.True(excel.Contains("Fay") && !excel.Contains("checkbox"));
                Assert.DoesNotContain("Fay", Post(u, "MailContactExportExcel", "NoMailContactCategory", "true").Result);
                Assert.Contains("无权查看", Post(Site.AddUser("contact3b"), "MailContactExportExcel", "MailContactCategoryID", a).ErrorMsg);
            });
        }

        [Fact]
        public void ContactPageShowsListsByPermission()
        {
            TestSite.Run(() =>
            {
                UserInfoModel o = Site.AddUser("contact4"), other = Site.AddUser("contact4b");
                string mine = AddCategory(o, "Mine", "false"), shared = AddCategory(o, "Shared", "true");
                string ids = AddContact(o, "Gus", mine) + AddContact(o, "Hal", shared) + AddContact(o, "Ivy", "0") + AddContact(other, "Jon", "0");
                // HasPermission writes its two flags through ref, so every call overwrites ad and
                // mg, and the builders receive whatever the last call set.
                long m = long.Parse(mine), s = long.Parse(shared);
                bool ad = false, mg = true;
                // ID 0 with false lists all of the owner's contacts, three without the other
                // user's Jon; with true it lists only the ungrouped Ivy.
                string all = Contacts.GetMailContactList(o, 0, false, ad, mg, out string title, out DataTable table, false);
                Assert.Equal("全部联系人3", title + table.Rows.Count);
                Assert.True(all.Contains("name='MailContactID'") && all.Contains("Compose.aspx?MailTo=") && !all.Contains("Jon"));
                Assert.Contains("Ivy", Contacts.GetMailContactList(o, 0, true, ad, mg, out title, out table, false));
                Assert.Equal("未分组联系人1", title + table.Rows.Count);

                // The owner of a private group gets true with both flags set, and the toolbar then
                // offers removal from the group.
                Assert.True(Category.HasPermission(o.UserGuid, m, ref ad, ref mg) && ad && mg);
                Assert.Contains("从联系组移除", Contacts.GetToolBarHTML(o, m, ad, mg));
                Assert.True(Contacts.GetMailContactList(o, m, false, ad, mg, out title, out table, false).Contains("Gus") && title == "Mine");

                // Another user is refused a private group and a missing ID, but is let into a
                // public group with both flags false, which shows export and contacts but no new
                // or edit controls.
                Assert.False(Category.HasPermission(other.UserGuid, m, ref ad, ref mg) || Category.HasPermission(other.UserGuid, 99999, ref ad, ref mg));
                Assert.True(Category.HasPermission(other.UserGuid, s, ref ad, ref mg) && !ad && !mg);
                string view = Contacts.GetToolBarHTML(other, s, ad, mg) + Contacts.GetMailContactList(other, s, false, ad, mg, out title, out table, false);
                Assert.True(view.Contains("导出Excel") && view.Contains("Hal") && !view.Contains("新建联系人") && !view.Contains("编辑"));

                // The other user's menu marks the shared group as current with its one contact,
                // counts only that user's own Jon under all contacts and hides the owner's private
                // group.
                string menu = Contacts.GetPageLeftMenuContactHTML(other, shared, false);
                Assert.True(menu.Contains("Current'><a href=\"Contact.aspx?ID=" + shared + "\">Shared (1)") && menu.Contains("全部联系人 (1)") && !menu.Contains("Mine"));
            });
        }

        [Fact]
        public void RefusedActionsChangeNothing()
        {
            TestSite.Run(() =>
            {
                UserInfoModel u = Site.AddUser("contact5"), other = Site.AddUser("contact5b");
                string cat = AddCategory(u, "K", "false"), c = AddContact(u, "Kim", cat);
                // Each refusal returns its message and adds nothing: a wrong code, a code signed
                // for 0 instead of the group, a blank name, the address n@x and an empty group
                // name; "11" is still one contact and one group.
                Assert.Equal("无效的验证码！", Post(u, "MailContactAddNewEvent", "Name", "N", "EmailAddress", "n@x.com", "MailContactCategoryID", cat, "VerifyCode", "bad").ErrorMsg);
                Assert.Equal("无效的验证码！", Post(u, "MailContactCategoryClearEvent", "ID", cat, "VerifyCode", Code(u, "0")).ErrorMsg);
                Assert.Equal("请输入联系人姓名！", Post(u, "MailContactAddNewEvent", "Name", " ", "EmailAddress", "n@x.com").ErrorMsg);
                Assert.Equal("邮件地址格式不正确！", Post(u, "MailContactAddNewEvent", "Name", "N", "EmailAddress", "n@x").ErrorMsg);
                Assert.Equal("请输入联系组名称！", Post(u, "MailContactCategoryAddNewEvent", "CategoryName", "").ErrorMsg);
                Assert.Equal("11", Count("MailContact", u) + Count("MailContactCategory", u));

                // The second user's edit, delete, bulk delete, group delete, removal and copy must
                // all leave the owner's rows alone; the bulk delete's result is not checked, so
                // only the final row check covers it.
                Assert.False(Post(other, "MailContactEditEvent", "ID", c, "Name", "X", "EmailAddress", "g@x.com").IsSuccess);
                Assert.False(Post(other, "MailContactDeleteEvent", "ID", c).IsSuccess);
                Post(other, "MailContactBulkDeleteEvent", "MailContactIDList", c);
                Assert.False(Post(other, "MailContactCategoryDeleteEvent", "ID", cat).IsSuccess);
                Assert.False(Bulk(other, "DeleteFromContactCategory", c, cat).IsSuccess);
                Assert.False(Bulk(other, "CopyFolder", c, "0", cat).IsSuccess);
                // "Kim1" means the name is unedited and the contact is still linked to its group.
                Assert.Equal("Kim1", Site.Sql("select Name from MailContact where ID=@p0", c) + Mapped(c, cat));
            });
        }
    }
}
