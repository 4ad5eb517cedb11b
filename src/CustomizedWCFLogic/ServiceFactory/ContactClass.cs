/*
 * Implements the address book: contacts in MailContact, groups in MailContactCategory, and
 * membership in MailContactCategoryMapping. Page methods render the left menu, the toolbar and the
 * contact grid, with inline JavaScript that posts Actions to ContactClass.aspx. The nested classes
 * handle those Actions: each checks a group verify code, manage permission or contact ownership,
 * and then runs its SQL inside Run, which turns a non-null error into a failed result. A group's
 * creator manages it; public groups can be viewed by anyone.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using PublicFunctions;
using PublicFunctions.Button;
using SqlDataFactory = PublicFunctions.DBHelper.RawDBHelper.SqlDataFactory;
using static CustomizedWCFLogic.ServiceFactory.WebMailEngine;

namespace CustomizedWCFLogic.ServiceFactory
{
    /// <summary>通讯录</summary>
    public static class ContactClass
    {
        #region 公用方法

        /// <summary>
        /// Reload closes the data object literal that Url opens and adds a reload callback. So Url,
        /// then the extra data, then Reload form
        /// "'...?Action=X',{extra},function(){location.reload();})".
        /// </summary>
        private const string AjaxURL = "Ajax/ServiceFactory/ContactClass.aspx", Missing = "必要参数缺失！", Reload = "},function(){location.reload();})";
        private const string NoCategoryWhere = " and c.ID not in (select MailContactID from MailContactCategoryMapping)", Unmap = "delete from MailContactCategoryMapping where MailContactCategoryID=@C";
        /// <summary>联系人字段及名称（前四项为列表的列）</summary>
        private static readonly string[] Fields = { "Name", "EmailAddress", "Mobile", "Company", "Remark" }, Labels = { "姓名", "邮件地址", "手机", "公司", "备注" };

        // 简写：请求字段与编号、结果、SQL 参数（名称、值交替）与执行、链接与按钮
        private static string Get(string Name) => PublicFunctions.PublicFunctions.GetClientData(Name, FormActionEnum.Request_Form_or_QueryString, true);
        /// <summary>
        /// Conversion is done by ConvertData.ConvertLong; callers treat results of 0 or below as
        /// missing.
        /// </summary>
        private static long GetID(string Name) => ConvertData.ConvertLong(Get(Name));
        /// <summary>提交的联系人编号列表</summary>
        private static List<long> GetIDList() => SplitList(Get("MailContactIDList")).Select(ConvertData.ConvertLong).Where(x => x > 0).ToList();
        /// <summary>
        /// Fail leaves IsSuccess unset; only Done marks success.
        /// </summary>
        private static AjaxResultModel Fail(string ErrorMsg) => new AjaxResultModel { ErrorMsg = ErrorMsg };
        private static AjaxResultModel Done(string Result) => new AjaxResultModel { IsSuccess = true, Result = Result };
        /// <summary>联系组的验证码（Contact.aspx 交给页面脚本的 VerifyCode）</summary>
        private static string GetVerifyCode(string UserGuid, long CategoryID) => MD5.MD5Data(PublicSetting.MD5String + UserGuid + CategoryID);
        /// <summary>
        /// Runs on the connection the caller supplies, so all statements inside one Run share that
        /// connection.
        /// </summary>
        private static bool Exec(SqlDataFactory db, string Sql, params object[] KeyValues) => db.ExecuteSQLBool(Sql, ActionParameters(KeyValues));

        /// <summary>
        /// Opens its own connection for each query, separate from any connection held by Run.
        /// </summary>
        private static DataTable Table(string Sql, params object[] KeyValues)
        {
            using (SqlDataFactory db = OpenDB()) return db.GetDataTable(Sql, ActionParameters(KeyValues));
        }

        private static Dictionary<string, string> Row(string Sql, params object[] KeyValues)
        {
            using (SqlDataFactory db = OpenDB()) return db.GetCellRowDictionary(Sql, ActionParameters(KeyValues), true);
        }

        /// <summary>没有错误时执行操作</summary>
        private static AjaxResultModel Run(string Error, Func<SqlDataFactory, bool> Action)
        {
            // A non-null error returns at once without opening the database. Otherwise a false
            // result from the action becomes a generic failure message.
            if (Error != null) return Fail(Error);
            using (SqlDataFactory db = OpenDB()) return Action(db) ? Done("") : Fail("操作失败！");
        }

        /// <summary>检查验证码（null 不查）与管理权限（0 为无联系组），通过为 null</summary>
        private static string CheckManage(UserInfoModel UserInfo, long CategoryID, string VerifyCode)
        {
            // Passing null skips the code check; any other value must equal the MD5 of MD5String,
            // the user guid and the group id, e.g. the text of guid "abc" followed by 7 for group
            // 7.
            if (VerifyCode != null && VerifyCode != GetVerifyCode(UserInfo.UserGuid, CategoryID)) return "无效的验证码！";
            bool hasAdmin = false, hasManage = false;
            // && binds tighter than ||, so group 0 always passes. Any other group passes only when
            // HasPermission succeeds and reports manage rights.
            return CategoryID == 0 || MailContactCategoryClass.HasPermission(UserInfo.UserGuid, CategoryID, ref hasAdmin, ref hasManage) && hasManage ? null : "对不起，您无权管理此联系组！";
        }

        /// <summary>读取提交的联系组编号并检查</summary>
        private static string CheckCategory(UserInfoModel UserInfo, string Field, string VerifyCode, out long ID)
        {
            ID = GetID(Field);
            // A missing or non-positive id fails with Missing before any permission lookup.
            return ID <= 0 ? Missing : CheckManage(UserInfo, ID, VerifyCode);
        }

        /// <summary>打开对话框的脚本</summary>
        private static string Load(string Action, string Extra) => "javascript:LoadDialog(" + Url(Action) + Extra + "});";
        /// <summary>确认后提交的脚本</summary>
        private static string Confirm(string Action, string Extra, string Message) => "javascript:if(confirm('" + Message + "')){AjaxPost(" + Url(Action) + Extra + Reload + ";}";
        /// <summary>Ajax 地址（处理页面从查询字符串读取 Action）与数据的开头</summary>
        private static string Url(string Action) => "'" + AjaxURL + "?Action=" + Action + "',{";
        /// <summary>
        /// Only the href goes through Html; Text is inserted as given, so callers pass text that is
        /// already encoded.
        /// </summary>
        private static string Link(string Text, string Href) => "<a href=\"" + Html(Href) + "\">" + Text + "</a> ";
        /// <summary>
        /// Gives "IsPublic:true" or "IsPublic:false"; lower-casing turns .NET's "True" into a
        /// JavaScript literal.
        /// </summary>
        private static string Pub(bool IsPublic) => "IsPublic:" + IsPublic.ToString().ToLower();

        /// <summary>联系人或联系组（IsCategory）的对话框表单，编辑时带隐藏的 ID，保存时提交 Action 与 Extra</summary>
        private static AjaxResultModel Dialog(string Title, bool IsCategory, Dictionary<string, string> Row, string Action, string Extra)
        {
            // Group dialogs have one name field; contact dialogs use all five Fields with their
            // Labels, paired by index.
            StringBuilder sb = new StringBuilder("<div class='DialogTitle'>" + Title + "</div><table class='DialogForm'>");
            string[] fields = IsCategory ? new[] { "CategoryName" } : Fields, labels = IsCategory ? new[] { "联系组名称" } : Labels;
            for (int i = 0; i < fields.Length; i++)
            {
                // Row is null for a new item, so every input starts empty.
                sb.Append("<tr><th>" + labels[i] + "</th><td><input type='text' name='" + fields[i] + "' value=\"" + Html(Row?[fields[i]]) + "\" /></td></tr>");
            }
            // The hidden ID is added only when editing, and the handlers read it to find the row.
            // Save posts the dialog through the same Url and Reload pieces.
            sb.Append("</table>" + (Row == null ? "" : "<input type='hidden' name='ID' value=\"" + Html(Row["ID"]) + "\" />") + "<div class='DialogButtons'>"
                + Btn(RoundButtonTypeEnum.保存, "保存", "javascript:PostDialogForm(" + Url(Action) + Extra + Reload + ";")
                + Btn(RoundButtonTypeEnum.Cancel, "取消", "javascript:CloseDialog();") + "</div>");
            return Done(sb.ToString());
        }

        #endregion

        #region 页面

        /// <summary>通讯录左侧菜单</summary>
        public static string GetPageLeftMenuContactHTML(UserInfoModel UserInfo, string CurrentID, bool NoMailContactCategory)
        {
            // No or non-numeric ID gives 0, the "all contacts" view.
            long current = ConvertData.ConvertLong(CurrentID);
            // Total counts all of the user's contacts; Free counts those with no group mapping.
            Dictionary<string, string> total = Row("select count(*) as Total, (select count(*) from MailContact c where c.UserGuid=@U" + NoCategoryWhere + ") as Free from MailContact c where c.UserGuid=@U", "@U", UserInfo.UserGuid);
            // Lists public groups of any owner plus all of the user's own groups, each with its
            // member count.
            DataTable table = Table("select c.ID, c.CategoryName, c.IsPublic, (select count(*) from MailContactCategoryMapping m where m.MailContactCategoryID=c.ID) as Total from MailContactCategory c where c.IsPublic='true' or c.UserGuid=@U order by c.ID", "@U", UserInfo.UserGuid);
            StringBuilder sb = new StringBuilder("<div class='PageLeftMenuContact'><ul>");
            Action<string, object, object, bool> item = (url, text, count, isCurrent) => sb.Append((isCurrent ? "<li class='Current'>" : "<li>") + "<a href=\"" + url + "\">" + Html(text.ToString()) + " (" + count + ")</a></li>");
            item("Contact.aspx", "全部联系人", total["Total"], current == 0 && !NoMailContactCategory);
            item("Contact.aspx?NoMailContactCategory=true", "未分组联系人", total["Free"], current == 0 && NoMailContactCategory);
            // The private section comes first and shows the user's own non-public groups; the
            // public section shows every public group.
            foreach (bool isPublic in new[] { false, true })
            {
                // Each section's manage link opens the admin dialog for groups of that visibility.
                sb.Append("</ul><div class='MenuTitle'>" + (isPublic ? "公共联系组 " : "我的联系组 ") + Link("管理", Load("LoadMailContactCategoryAdminPage", Pub(isPublic))) + "</div><ul>");
                foreach (DataRow row in table.Rows.Cast<DataRow>().Where(r => ConvertData.ConvertToBool(r["IsPublic"]) == isPublic))
                {
                    item("Contact.aspx?ID=" + row["ID"], row["CategoryName"], row["Total"], current == Convert.ToInt64(row["ID"]));
                }
            }
            return sb.Append("</ul></div>").ToString();
        }

        /// <summary>通讯录工具栏</summary>
        public static string GetToolBarHTML(UserInfoModel UserInfo, long MailContactCategoryID, bool HasAdminPermission, bool HasManagePermission)
        {
            // The script relies on page globals MailContactCategoryID, NoMailContactCategory and
            // VerifyCode. ContactBulk posts the checked ids with the target group; ContactExport
            // saves the returned HTML table as an .xls file, prefixed with a byte-order mark.
            StringBuilder sb = new StringBuilder("<script type='text/javascript'>function ContactBulk(a,m){var l=GetCheckedValues('MailContactID'),t=document.getElementById('ContactTarget');if(!l){alert('请选择联系人！');return;}if(m&&!confirm(m)){return;}"
                + "AjaxPost('" + AjaxURL + "?Action='+a,{MailContactIDList:l,TargetMailContactCategoryID:t?t.value:'',MailContactCategoryID:MailContactCategoryID,VerifyCode:VerifyCode" + Reload + ";}"
                + "function ContactExport(){AjaxPost(" + Url("MailContactExportExcel") + "MailContactCategoryID:MailContactCategoryID,NoMailContactCategory:NoMailContactCategory},function(r){var a=document.createElement('a');"
                + "a.href=URL.createObjectURL(new Blob(['\\ufeff'+r.Result],{type:'application/vnd.ms-excel'}));a.download='联系人.xls';document.body.appendChild(a);a.click();});}"
                + "</script><div class='PageTopToolbar'>");
            // Only users with manage rights get the new, delete, move, copy and remove buttons.
            if (HasManagePermission)
            {
                sb.Append(Btn(RoundButtonTypeEnum.新建, "新建联系人", Load("LoadMailContactAddNewPage", "")) + Btn(RoundButtonTypeEnum.删除, "删除", "javascript:ContactBulk('MailContactBulkDeleteEvent','确定删除吗？');"));
                // The move and copy targets are the user's own groups other than the current one;
                // with none, the dropdown and both buttons are omitted.
                DataTable table = Table("select ID, CategoryName from MailContactCategory where UserGuid=@U and ID<>@C order by ID", "@U", UserInfo.UserGuid, "@C", MailContactCategoryID);
                if (table.Rows.Count > 0)
                {
                    sb.Append("<select id='ContactTarget'>" + string.Concat(table.Rows.Cast<DataRow>().Select(r => "<option value='" + r["ID"] + "'>" + Html(r["CategoryName"].ToString()) + "</option>"))
                        + "</select>" + Btn(RoundButtonTypeEnum.普通, "移动到", "javascript:ContactBulk('MoveFolder');") + Btn(RoundButtonTypeEnum.普通, "复制到", "javascript:ContactBulk('CopyFolder');"));
                }
                // Removing from a group is offered only inside a group.
                sb.Append(MailContactCategoryID > 0 ? Btn(RoundButtonTypeEnum.删除, "从联系组移除", "javascript:ContactBulk('DeleteFromContactCategory','确定移除吗？');") : "");
            }
            return sb.Append(Btn(RoundButtonTypeEnum.普通, "导出Excel", "javascript:ContactExport();") + "</div>").ToString();
        }

        /// <summary>联系人列表：联系组的，或本人的全部（未分组）联系人</summary>
        public static string GetMailContactList(UserInfoModel UserInfo, long MailContactCategoryID, bool NoMailContactCategory, bool HasAdminPermission, bool HasManagePermission, out string MailContactGridTitle, out DataTable MailContactTable, bool IsExport)
        {
            // Inside a group, all mapped contacts are listed whatever their owner. Otherwise only
            // the user's own contacts are listed, limited to unmapped ones when
            // NoMailContactCategory is set.
            MailContactTable = Table("select c.ID, c.Name, c.EmailAddress, c.Mobile, c.Company, c.Remark from MailContact c where " + (MailContactCategoryID > 0
                ? "c.ID in (select MailContactID from MailContactCategoryMapping where MailContactCategoryID=@C)" : "c.UserGuid=@U" + (NoMailContactCategory ? NoCategoryWhere : "")) + " order by c.Name, c.ID", "@U", UserInfo.UserGuid, "@C", MailContactCategoryID);
            // A group with no row gives an empty title.
            MailContactGridTitle = MailContactCategoryID > 0 ? Row("select CategoryName from MailContactCategory where ID=@C", "@C", MailContactCategoryID).Values.FirstOrDefault() ?? ""
                : NoMailContactCategory ? "未分组联系人" : "全部联系人";
            bool links = !IsExport && HasManagePermission;
            // Export mode renders a plain bordered table without the title, checkboxes or action
            // column.
            StringBuilder sb = new StringBuilder(IsExport ? "<table border='1'><tr>" : "<div class='MailContactGridTitle'>" + Html(MailContactGridTitle)
                + "</div><table class='MailContactGrid'><tr><th><input type='checkbox' data-checkall='MailContactID' /></th>");
            // Only the first four labels become columns; Remark is not shown.
            sb.Append(string.Concat(Labels.Take(4).Select(x => "<th>" + x + "</th>")) + (links ? "<th>操作</th></tr>" : "</tr>"));
            foreach (DataRow row in MailContactTable.Rows)
            {
                string id = row["ID"].ToString();
                sb.Append(IsExport ? "<tr>" : "<tr><td><input type='checkbox' name='MailContactID' value='" + id + "' /></td>");
                for (int i = 0; i < 4; i++)
                {
                    string text = Html(row[Fields[i]].ToString());
                    // The email column links to Compose.aspx with the address escaped, where it
                    // fills the recipient field.
                    sb.Append("<td>" + (i == 1 && !IsExport ? Link(text, "Compose.aspx?MailTo=" + Uri.EscapeDataString(row["EmailAddress"].ToString())) : text) + "</td>");
                }
                sb.Append(links ? "<td>" + Link("编辑", Load("LoadMailContactEditPage", "ID:" + id)) + Link("删除", Confirm("MailContactDeleteEvent", "ID:" + id, "确定删除吗？")) + "</td></tr>" : "</tr>");
            }
            return sb.Append("</table>").ToString();
        }

        #endregion

        /// <summary>联系组（表 MailContactCategory）</summary>
        public static class MailContactCategoryClass
        {
            /// <summary>是否有权查看联系组：公共联系组人人可看，创建者有全部权限</summary>
            public static bool HasPermission(string UserGuid, long MailContactCategoryID, ref bool HasAdminPermission, ref bool HasManagePermission)
            {
                // An unknown group returns false and leaves both ref flags unchanged.
                Dictionary<string, string> row = Row("select UserGuid, IsPublic from MailContactCategory where ID=@ID", "@ID", MailContactCategoryID);
                if (row.Count == 0) return false;
                // Ownership is a case-insensitive guid comparison, and the owner gets both admin
                // and manage rights.
                HasAdminPermission = HasManagePermission = string.Equals(row["UserGuid"], UserGuid, StringComparison.OrdinalIgnoreCase);
                // Non-owners may view only public groups.
                return HasManagePermission || ConvertData.ConvertToBool(row["IsPublic"]);
            }

            /// <summary>联系组管理页面：本人的私有或公共联系组，可编辑、删除、清空</summary>
            public static AjaxResultModel LoadMailContactCategoryAdminPage(UserInfoModel UserInfo, bool IsPublic)
            {
                StringBuilder sb = new StringBuilder("<div class='DialogTitle'>" + (IsPublic ? "公共联系组" : "我的联系组") + "</div><table class='DialogGrid'><tr><th>联系组名称</th><th>操作</th></tr>");
                // Lists only the user's own groups of the requested visibility.
                foreach (DataRow row in Table("select ID, CategoryName from MailContactCategory where IsPublic=@P and UserGuid=@U order by ID", "@P", IsPublic, "@U", UserInfo.UserGuid).Rows)
                {
                    string extra = "ID:" + row["ID"] + "," + Pub(IsPublic);
                    // Only the clear link carries a verify code; edit and delete pass none, so
                    // their handlers check permission alone.
                    sb.Append("<tr><td>" + Html(row["CategoryName"].ToString()) + "</td><td>" + Link("编辑", Load("LoadMailContactCategoryEditPage", extra)) + Link("删除", Confirm("MailContactCategoryDeleteEvent", extra, "确定删除吗？"))
                        + Link("清空", Confirm("MailContactCategoryClearEvent", extra + ",VerifyCode:'" + GetVerifyCode(UserInfo.UserGuid, Convert.ToInt64(row["ID"])) + "'", "确定清空吗？")) + "</td></tr>");
                }
                return Done(sb.Append("</table><div class='DialogButtons'>" + Btn(RoundButtonTypeEnum.新建, "新建", Load("LoadMailContactCategoryAddNewPage", Pub(IsPublic)))
                    + Btn(RoundButtonTypeEnum.关闭, "关闭", "javascript:CloseDialog();") + "</div>").ToString());
            }

            /// <summary>新建联系组页面</summary>
            public static AjaxResultModel Load_AddNew_Page(UserInfoModel UserInfo, bool IsPublic) => Dialog(IsPublic ? "新建公共联系组" : "新建联系组", true, null, "MailContactCategoryAddNewEvent", Pub(IsPublic));

            /// <summary>新建联系组</summary>
            public static AjaxResultModel AddNewEvent(UserInfoModel UserInfo, bool IsPublic)
            {
                string name = Get("CategoryName");
                // An empty name fails before any insert.
                return Run(Check.IsNull(name) ? "请输入联系组名称！" : null, db => Exec(db, "insert into MailContactCategory (UserGuid, CategoryName, IsPublic) values (@U, @N, @P)", "@U", UserInfo.UserGuid, "@N", name, "@P", IsPublic));
            }

            /// <summary>编辑联系组页面</summary>
            public static AjaxResultModel Load_Edit_Page(UserInfoModel UserInfo, bool IsPublic)
            {
                string error = CheckCategory(UserInfo, "ID", null, out long id);
                // The group is loaded only after the manage check passes.
                return error != null ? Fail(error) : Dialog("编辑联系组", true, Row("select * from MailContactCategory where ID=@ID", "@ID", id), "MailContactCategoryEditEvent", Pub(IsPublic));
            }

            /// <summary>编辑联系组</summary>
            public static AjaxResultModel EditEvent(UserInfoModel UserInfo, bool IsPublic)
            {
                string name = Get("CategoryName"), error = CheckCategory(UserInfo, "ID", null, out long id);
                // A missing name is reported before any permission error.
                return Run(Check.IsNull(name) ? "请输入联系组名称！" : error, db => Exec(db, "update MailContactCategory set CategoryName=@N where ID=@ID", "@N", name, "@ID", id));
            }

            /// <summary>删除联系组（联系人保留）</summary>
            public static AjaxResultModel DeleteEvent(UserInfoModel UserInfo, bool IsPublic)
            {
                // Mappings are deleted first, and && skips deleting the group row if unmapping
                // fails; the contacts themselves stay.
                return Run(CheckCategory(UserInfo, "ID", null, out long id), db => Exec(db, Unmap, "@C", id) && Exec(db, "delete from MailContactCategory where ID=@C", "@C", id));
            }

            /// <summary>清空联系组（联系人保留，只移出联系组）</summary>
            public static AjaxResultModel ClearEvent(UserInfoModel UserInfo, bool IsPublic)
            {
                // Clearing requires the verify code issued by the admin page, then removes all of
                // the group's mappings.
                return Run(CheckCategory(UserInfo, "ID", Get("VerifyCode"), out long id), db => Exec(db, Unmap, "@C", id));
            }
        }

        /// <summary>联系人（表 MailContact）</summary>
        public static class MailContactClass
        {
            /// <summary>本人的联系人</summary>
            private const string OwnSQL = "select ID from MailContact where ID=@ID and UserGuid=@U";
            /// <summary>把本人的联系人加入联系组（已在其中则不重复）</summary>
            private const string MapSQL = "insert into MailContactCategoryMapping (MailContactID, MailContactCategoryID) select ID, @C from MailContact where ID=@ID and UserGuid=@U and not exists (select 1 from MailContactCategoryMapping where MailContactID=@ID and MailContactCategoryID=@C)";

            /// <summary>读取并检查提交的联系人，返回参数（@U、@ID 与各字段）</summary>
            private static Dictionary<string, object> GetContact(UserInfoModel UserInfo, ref string Error)
            {
                // @ID is 0 when adding. The same dictionary later serves directly as the insert or
                // update parameters.
                Dictionary<string, object> p = ActionParameters("@U", UserInfo.UserGuid, "@ID", GetID("ID"));
                foreach (string field in Fields)
                {
                    p["@" + field] = Get(field);
                }
                // An earlier error, such as a failed group check, is kept. Otherwise the name is
                // checked, then the email; the other fields are optional.
                Error = Error ?? (Check.IsNull(p["@Name"]) ? "请输入联系人姓名！" : !IsEmailAddress((string)p["@EmailAddress"]) ? "邮件地址格式不正确！" : null);
                return p;
            }

            /// <summary>是否本人的联系人</summary>
            private static string CheckOwn(UserInfoModel UserInfo, long ID) => Row(OwnSQL, "@ID", ID, "@U", UserInfo.UserGuid).Count > 0 ? null : "联系人不存在！";

            /// <summary>删除本人的联系人及其联系组关系</summary>
            private static bool Delete(SqlDataFactory db, UserInfoModel UserInfo, long ID)
            {
                // The contact's mappings are removed first, only when the contact belongs to the
                // user, and then the contact row itself.
                return Exec(db, "delete from MailContactCategoryMapping where MailContactID in (" + OwnSQL + ")", "@U", UserInfo.UserGuid, "@ID", ID) && Exec(db, "delete from MailContact where ID=@ID and UserGuid=@U", "@U", UserInfo.UserGuid, "@ID", ID);
            }

            /// <summary>移动或复制本人的联系人到联系组</summary>
            private static AjaxResultModel MoveCopy(UserInfoModel UserInfo, bool IsMove)
            {
                long source = GetID("MailContactCategoryID");
                List<long> idList = GetIDList();
                string error = CheckCategory(UserInfo, "TargetMailContactCategoryID", null, out long target);
                // Errors are reported in order: no ids, a failed source check (with verify code),
                // then a failed target check. Because ok comes last in each step, every id is
                // processed even after a failure. A move first unmaps the user's own contact from
                // the source; with source 0 that matches no rows. MapSQL then adds it to the
                // target only if it is not already there.
                return Run(idList.Count == 0 ? Missing : CheckManage(UserInfo, source, Get("VerifyCode")) ?? error, db => idList.Aggregate(true, (ok, id) =>
                    (!IsMove || Exec(db, Unmap + " and MailContactID in (" + OwnSQL + ")", "@C", source, "@ID", id, "@U", UserInfo.UserGuid)) && Exec(db, MapSQL, "@C", target, "@ID", id, "@U", UserInfo.UserGuid) && ok));
            }

            /// <summary>新建联系人页面</summary>
            public static AjaxResultModel Load_AddNew_Page(UserInfoModel UserInfo) => Dialog("新建联系人", false, null, "MailContactAddNewEvent", "MailContactCategoryID: MailContactCategoryID, VerifyCode: VerifyCode");

            /// <summary>新建联系人（在联系组中新建时同时加入该联系组）</summary>
            public static AjaxResultModel AddNewEvent(UserInfoModel UserInfo)
            {
                // A positive group id means the contact is being created inside that group, which
                // requires manage rights and the page's verify code.
                long category = GetID("MailContactCategoryID");
                string error = category > 0 ? CheckManage(UserInfo, category, Get("VerifyCode")) : null;
                Dictionary<string, object> p = GetContact(UserInfo, ref error);
                // last_insert_rowid() reads the id just inserted on this same connection, and that
                // id is used to map the contact into the group.
                return Run(error, db => db.ExecuteSQLBool("insert into MailContact (UserGuid, Name, EmailAddress, Mobile, Company, Remark) values (@U, @Name, @EmailAddress, @Mobile, @Company, @Remark)", p)
                    && (category <= 0 || Exec(db, MapSQL, "@C", category, "@ID", ConvertData.ConvertLong(db.GetCellFieldValue("ID", "select last_insert_rowid() as ID")), "@U", UserInfo.UserGuid)));
            }

            /// <summary>编辑联系人页面</summary>
            public static AjaxResultModel Load_Edit_Page(UserInfoModel UserInfo)
            {
                // Only the user's own contact loads; any other id reads as not found.
                Dictionary<string, string> row = Row("select * from MailContact where ID=@ID and UserGuid=@U", "@ID", GetID("ID"), "@U", UserInfo.UserGuid);
                return row.Count == 0 ? Fail("联系人不存在！") : Dialog("编辑联系人", false, row, "MailContactEditEvent", "");
            }

            /// <summary>编辑联系人</summary>
            public static AjaxResultModel EditEvent(UserInfoModel UserInfo)
            {
                string error = null;
                Dictionary<string, object> p = GetContact(UserInfo, ref error);
                // Input validation runs before the ownership check, and the update is filtered by
                // UserGuid as well.
                return Run(error ?? CheckOwn(UserInfo, (long)p["@ID"]), db => db.ExecuteSQLBool("update MailContact set Name=@Name, EmailAddress=@EmailAddress, Mobile=@Mobile, Company=@Company, Remark=@Remark where ID=@ID and UserGuid=@U", p));
            }

            /// <summary>删除联系人</summary>
            public static AjaxResultModel DeleteEvent(UserInfoModel UserInfo)
            {
                long id = GetID("ID");
                return Run(CheckOwn(UserInfo, id), db => Delete(db, UserInfo, id));
            }

            /// <summary>批量删除联系人（只删本人的）</summary>
            public static AjaxResultModel BulkDeleteEvent(UserInfoModel UserInfo)
            {
                List<long> idList = GetIDList();
                // No per-id ownership pre-check is done; Delete filters by UserGuid, so other
                // users' ids match no rows.
                return Run(idList.Count == 0 ? Missing : null, db => idList.Aggregate(true, (ok, id) => Delete(db, UserInfo, id) && ok));
            }

            /// <summary>移动到联系组</summary>
            public static AjaxResultModel MoveFolder(UserInfoModel UserInfo) => MoveCopy(UserInfo, true);

            /// <summary>复制到联系组</summary>
            public static AjaxResultModel CopyFolder(UserInfoModel UserInfo) => MoveCopy(UserInfo, false);

            /// <summary>导出Excel：Result 为联系人列表的 HTML 表格</summary>
            public static AjaxResultModel ExportExcel(UserInfoModel UserInfo)
            {
                long category = GetID("MailContactCategoryID");
                // The all-contacts view (0) needs no group permission and counts as manageable.
                bool hasAdmin = false, hasManage = category == 0;
                if (category != 0 && !MailContactCategoryClass.HasPermission(UserInfo.UserGuid, category, ref hasAdmin, ref hasManage)) return Fail("对不起，您无权查看此联系组！");
                // Builds the grid in export mode; the title and table outputs are not used.
                return Done(GetMailContactList(UserInfo, category, ConvertData.ConvertToBool(Get("NoMailContactCategory")), hasAdmin, hasManage, out string title, out DataTable table, true));
            }

            /// <summary>从联系组中移除（联系人保留）</summary>
            public static AjaxResultModel DeleteFromContactCategory(UserInfoModel UserInfo)
            {
                List<long> idList = GetIDList();
                string error = CheckCategory(UserInfo, "MailContactCategoryID", Get("VerifyCode"), out long category);
                // Removes the mappings of the given ids from this group, after the group's manage
                // check and verify code pass.
                return Run(idList.Count == 0 ? Missing : error, db => idList.Aggregate(true, (ok, id) => Exec(db, Unmap + " and MailContactID=@ID", "@C", category, "@ID", id) && ok));
            }
        }
    }
}
