/*
 * Runs the web client's mail actions on a few shared helpers. Parameter dictionaries and IN lists
 * are built in code. Every mail statement is limited to the caller's own mails by one shared
 * condition. Statement chains run in order on one connection and stop at the first failure. Dialog
 * HTML gets buttons that post back to WebMailEngine.aspx and reload the page. Mail operations,
 * spam reporting and the folder and tag name maintenance are composed from these helpers. Folder
 * and tag code differ only in the table and column chosen by IsFolder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using PublicFunctions;
using PublicFunctions.Button;
using SqlDataFactory = PublicFunctions.DBHelper.RawDBHelper.SqlDataFactory;

namespace CustomizedWCFLogic.ServiceFactory
{
    /// <summary>
    /// 邮件处理引擎：邮件操作、文件夹、标签、检索、垃圾邮件举报
    /// </summary>
    public static partial class WebMailEngine
    {
        #region 公用方法（邮件操作）

        /// <summary>
        /// 生成参数字典：名称、值交替
        /// </summary>
        internal static Dictionary<string, object> ActionParameters(params object[] NameValues)
        {
            Dictionary<string, object> p = new Dictionary<string, object>();
            // Pairs are read two at a time. An odd trailing name is ignored, and a repeated name
            // keeps its last value. For example, ("@A",1,"@B",2) gives {@A:1, @B:2}. A name that
            // is not a string throws InvalidCastException.
            for (int i = 0; i + 1 < NameValues.Length; i += 2)
            {
                p[(string)NameValues[i]] = NameValues[i + 1];
            }
            return p;
        }

        /// <summary>
        /// 生成 in (@前缀0, ...)，参数写入 Parameters（空列表不匹配任何值）
        /// </summary>
        internal static string ActionInList(string Prefix, List<string> List, Dictionary<string, object> Parameters)
        {
            // Parameters are named @ plus the prefix plus the index. Two lists in one dictionary
            // therefore need different prefixes. For example, prefix g with [a,b] adds @g0=a and
            // @g1=b and returns " in (@g0,@g1)".
            for (int i = 0; i < List.Count; i++)
            {
                Parameters["@" + Prefix + i] = List[i];
            }
            // An empty list gives in (null), which matches no row because an SQL comparison with
            // null is never true.
            return " in (" + (List.Count == 0 ? "null" : string.Join(",", List.Select((x, i) => "@" + Prefix + i))) + ")";
        }

        /// <summary>
        /// 用户自己的、在列表中的邮件的条件
        /// </summary>
        internal static string ActionMailCondition(UserInfoModel UserInfo, string MailGuidList, Dictionary<string, object> Parameters)
        {
            // Sets @UserGuid in the caller's dictionary, so every statement using this condition
            // also has the user parameter.
            Parameters["@UserGuid"] = UserInfo.UserGuid;
            return "UserGuid=@UserGuid and MailGuid" + ActionInList("g", SplitList(MailGuidList), Parameters);
        }

        /// <summary>
        /// 依次执行SQL（跳过 null），返回结果
        /// </summary>
        internal static AjaxResultModel ActionExecute(Dictionary<string, object> Parameters, params string[] SQLList)
        {
            bool ok = true;
            using (SqlDataFactory db = OpenDB())
            {
                // Statements run one by one on one connection with the same parameters. A failure
                // does not undo earlier statements within this method.
                foreach (string sql in SQLList)
                {
                    // Because of the short-circuit, no statement runs after a failure. A null
                    // entry counts as success, which lets callers pass optional statements.
                    ok = ok && (sql == null || db.ExecuteSQLBool(sql, Parameters));
                }
            }
            return new AjaxResultModel { IsSuccess = ok, ErrorMsg = ok ? "" : "操作失败！" };
        }

        /// <summary>
        /// 返回对话框页面HTML（带关闭按钮）
        /// </summary>
        internal static AjaxResultModel ActionPage(string HTML)
        {
            // Every dialog page ends with a Close button that runs CloseDialog().
            return new AjaxResultModel { IsSuccess = true, Result = "<div class='DialogPage'>" + HTML + ActionButton("关闭", "CloseDialog();") + "</div>" };
        }

        /// <summary>
        /// 按钮HTML：以 Function（AjaxPost、PostDialogForm 或 LoadDialog）向邮件处理页提交 Data，成功后刷新页面；Data 为 null 时执行脚本 Function
        /// </summary>
        internal static string ActionButton(string Text, string Function, string Data = null)
        {
            // With Data, this builds Function('Ajax/ServiceFactory/WebMailEngine.aspx',{Data}…).
            // LoadDialog gets no callback; any other function gets a page reload on success.
            // Function may carry a prefix such as if(confirm(...)), which simply precedes the
            // call. For example, ("Save","AjaxPost","Action:'X'") gives
            // AjaxPost('Ajax/ServiceFactory/WebMailEngine.aspx',{Action:'X'},function(){location.reload();});
            string script = Data == null ? Function : Function + "('Ajax/ServiceFactory/WebMailEngine.aspx',{" + Data + "}" + (Function == "LoadDialog" ? ");" : ",function(){location.reload();});");
            return new RoundButton(RoundButtonTypeEnum.ActiveButton) { Text = Text, ClickEventSetting = "javascript:" + script }.ToHTML();
        }

        #endregion

        #region 邮件操作

        /// <summary>
        /// 删除邮件（移到已删除；已删除中的、彻底删除的和发件表中的邮件连同标签一起删去）
        /// </summary>
        public static AjaxResultModel DeleteEmail(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo, string MailGuidList, bool IsRealDelete)
        {
            Dictionary<string, object> p = new Dictionary<string, object>();
            // The table is named after MessageType. The condition fills @UserGuid and the guid
            // parameters for all three statements.
            string table = WebMailEngineParameter.MessageType.ToString(), where = ActionMailCondition(UserInfo, MailGuidList, p);
            bool inbox = table == "Inbox";
            // remove selects the rows deleted outright. That is every selected row for a real
            // delete or for a table other than Inbox; otherwise it is only the selected Inbox rows
            // already in Trash.
            string remove = where + (IsRealDelete || !inbox ? "" : " and Folder='Trash'");
            // Tags go first so the subquery still finds the mails. The final update uses the whole
            // condition, but the rows just deleted are gone. For example, a soft delete from Inbox
            // removes mails already in Trash and moves the rest there, while a real delete leaves
            // nothing to move.
            return ActionExecute(p, "delete from MailTagList where UserGuid=@UserGuid and MailGuid in (select MailGuid from " + table + " where " + remove + ")",
                "delete from " + table + " where " + remove, inbox ? "update Inbox set Folder='Trash' where " + where : null);
        }

        /// <summary>
        /// 全部标为已读
        /// </summary>
        public static AjaxResultModel MarkAllRead(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo)
        {
            // Only rows in the current folder of the MessageType table change.
            return ActionExecute(ActionParameters("@UserGuid", UserInfo.UserGuid, "@Folder", WebMailEngineParameter.Folder),
                "update " + WebMailEngineParameter.MessageType + " set IsNew='false', IsRead='true' where UserGuid=@UserGuid and Folder=@Folder");
        }

        /// <summary>
        /// 标为已读/未读
        /// </summary>
        public static AjaxResultModel MarkRead(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo, string MailGuidList, bool MarkIsNew)
        {
            // IsRead is always the opposite of IsNew, so marking a mail new also makes it unread.
            Dictionary<string, object> p = ActionParameters("@IsNew", MarkIsNew, "@IsRead", !MarkIsNew);
            return ActionExecute(p, "update " + WebMailEngineParameter.MessageType + " set IsNew=@IsNew, IsRead=@IsRead where " + ActionMailCondition(UserInfo, MailGuidList, p));
        }

        /// <summary>
        /// 标星/取消标星
        /// </summary>
        public static AjaxResultModel MarkStar(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo, string MailGuidList, bool MarkIsStar)
        {
            Dictionary<string, object> p = ActionParameters("@IsStar", MarkIsStar);
            return ActionExecute(p, "update " + WebMailEngineParameter.MessageType + " set IsStar=@IsStar where " + ActionMailCondition(UserInfo, MailGuidList, p));
        }

        /// <summary>
        /// 移动到文件夹（收件箱或自己的文件夹）
        /// </summary>
        public static AjaxResultModel MoveFolder(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo, string MailGuidList, string MoveFolder)
        {
            Dictionary<string, object> p = ActionParameters("@MoveFolder", MoveFolder);
            string where = ActionMailCondition(UserInfo, MailGuidList, p);
            using (SqlDataFactory db = OpenDB())
            {
                // The move is refused when viewing a sent folder. It is also refused when the
                // target is neither Inbox (any letter case) nor a folder the user owns, so Trash
                // and Spam are not valid targets here. The target is stored exactly as given.
                if (IsSentFolder(WebMailEngineParameter.Folder) || !(string.Equals(MoveFolder, "Inbox", StringComparison.OrdinalIgnoreCase)
                    || !Check.IsNull(db.GetCellFieldValue("ID", "select ID from MailFolderList where UserGuid=@UserGuid and FolderName=@MoveFolder", p))))
                {
                    return new AjaxResultModel { ErrorMsg = "只能把收件移动到收件箱或自己的文件夹！" };
                }
            }
            // Only Inbox rows are updated.
            return ActionExecute(p, "update Inbox set Folder=@MoveFolder where " + where);
        }

        /// <summary>
        /// 取消全部标签
        /// </summary>
        public static AjaxResultModel BulkCancelAllTag(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo, string MailGuidList)
        {
            Dictionary<string, object> p = new Dictionary<string, object>();
            // Tag rows are matched by user and guid list alone, whichever table the mails are in.
            return ActionExecute(p, "delete from MailTagList where " + ActionMailCondition(UserInfo, MailGuidList, p));
        }

        /// <summary>
        /// 清空文件夹（连同邮件的标签）
        /// </summary>
        public static AjaxResultModel ClearFolder(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo, string ClearFolder)
        {
            // IsSentFolder picks the table. The shared from/where tail feeds both the tag subquery
            // and the delete, and tags are removed first while the mails still exist.
            string where = " from " + (IsSentFolder(ClearFolder) ? "Sent" : "Inbox") + " where UserGuid=@UserGuid and Folder=@Folder";
            return ActionExecute(ActionParameters("@UserGuid", UserInfo.UserGuid, "@Folder", ClearFolder),
                "delete from MailTagList where UserGuid=@UserGuid and MailGuid in (select MailGuid" + where + ")", "delete" + where);
        }

        #endregion

        #region 管理页面

        /// <summary>
        /// 文件夹管理页面
        /// </summary>
        public static AjaxResultModel LoadMailFolderAdminPage(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo)
        {
            return NameAdminPage(UserInfo, true);
        }

        /// <summary>
        /// 标签管理页面
        /// </summary>
        public static AjaxResultModel LoadMailTagNameAdminPage(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo)
        {
            return NameAdminPage(UserInfo, false);
        }

        /// <summary>
        /// 全文检索页面
        /// </summary>
        public static AjaxResultModel LoadFullSearchPage(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo)
        {
            // Inbox and Sent are fixed first options, followed by the user's own folders in ID
            // order.
            StringBuilder sb = new StringBuilder("<div>全文检索</div>文件夹：<select id='FullSearchFolder'><option value='Inbox'>收件箱</option><option value='Sent'>发件箱</option>");
            using (SqlDataFactory db = OpenDB())
            {
                foreach (string folder in OwnNameList(UserInfo.UserGuid, db, true))
                {
                    sb.Append("<option value='" + Html(folder) + "'>" + Html(folder) + "</option>");
                }
            }
            // With Data null, the button runs the script as is. It navigates to WebMail.aspx with
            // the encoded folder and keyword instead of posting.
            return ActionPage(sb + "</select> 关键字：<input type='text' id='FullSearchKeyword' />" + ActionButton("搜索", "location.href='WebMail.aspx?Folder='+encodeURIComponent(document.getElementById('FullSearchFolder').value)+'&Keyword='+encodeURIComponent(document.getElementById('FullSearchKeyword').value);"));
        }

        #endregion

        #region 垃圾邮件

        /// <summary>
        /// 垃圾邮件举报页面
        /// </summary>
        public static AjaxResultModel LoadMailSpamReportPage(UserInfoModel UserInfo, string MailGuidList)
        {
            Dictionary<string, object> p = new Dictionary<string, object>();
            StringBuilder sb = new StringBuilder("<div>举报垃圾邮件</div><table><tr><th>发件人</th><th>主题</th></tr>");
            using (SqlDataFactory db = OpenDB())
            {
                // Only the user's Inbox mails from the list are shown, sorted by MailListOrder.
                foreach (DataRow row in db.GetDataTable("select MailFrom, FromAddress, Subject from Inbox where " + ActionMailCondition(UserInfo, MailGuidList, p) + MailListOrder, p).Rows)
                {
                    // The sender is shown as name <address>, encoded as one string.
                    sb.Append("<tr><td>" + Html(row[0] + " <" + row[1] + ">") + "</td><td>" + Html(row[2].ToString()) + "</td></tr>");
                }
            }
            return ActionPage(sb + "</table>" + ActionButton("举报", "AjaxPost", "Action:'SubmitMailSpamReport',MailGuidList:'" + System.Web.HttpUtility.JavaScriptStringEncode(MailGuidList) + "'"));
        }

        /// <summary>
        /// 提交垃圾邮件举报（记录举报并移到垃圾邮件）
        /// </summary>
        public static AjaxResultModel SubmitMailSpamReport(UserInfoModel UserInfo, string MailGuidList)
        {
            // Each report row copies UserGuid, MailGuid and FromAddress from Inbox before the mail
            // moves to Spam. Both statements share the condition and one timestamp, and the move
            // is skipped if the insert fails.
            Dictionary<string, object> p = ActionParameters("@ReportDate", Now());
            string where = ActionMailCondition(UserInfo, MailGuidList, p);
            return ActionExecute(p, "insert into MailSpamReport (UserGuid, MailGuid, FromAddress, ReportDate) select UserGuid, MailGuid, FromAddress, @ReportDate from Inbox where " + where,
                "update Inbox set Folder='Spam' where " + where);
        }

        #endregion

        #region 文件夹、标签名称维护（共用）

        /// <summary>
        /// 用户的名称列表（按ID排序）
        /// </summary>
        internal static List<string> OwnNameList(string UserGuid, SqlDataFactory db, bool IsFolder)
        {
            // IsFolder picks the table and column. For example, true reads FolderName from
            // MailFolderList.
            string column = IsFolder ? "FolderName" : "TagName", table = IsFolder ? "MailFolderList" : "MailTagNameList";
            return db.GetDataTable("select " + column + " from " + table + " where UserGuid=@UserGuid order by ID", ActionParameters("@UserGuid", UserGuid))
                .Rows.Cast<DataRow>().Select(x => x[0].ToString()).ToList();
        }

        /// <summary>
        /// 名称管理页面：列出用户的名称，带编辑、删除、新建按钮
        /// </summary>
        internal static AjaxResultModel NameAdminPage(UserInfoModel UserInfo, bool IsFolder)
        {
            // action becomes Action:'LoadMailFolder or Action:'LoadMailTagName, completed below
            // with EditPage' or AddNewPage'. Delete posts MailFolderDeleteEvent or
            // MailTagNameDeleteEvent. Renaming a table therefore changes the action names these
            // buttons post.
            string column = IsFolder ? "FolderName" : "TagName", table = IsFolder ? "MailFolderList" : "MailTagNameList", action = "Action:'Load" + table.Replace("List", "");
            StringBuilder sb = new StringBuilder("<div>" + (IsFolder ? "文件夹" : "标签") + "管理</div><table>");
            using (SqlDataFactory db = OpenDB())
            {
                foreach (DataRow row in db.GetDataTable("select ID, " + column + " from " + table + " where UserGuid=@UserGuid order by ID", ActionParameters("@UserGuid", UserInfo.UserGuid)).Rows)
                {
                    sb.Append("<tr><td>" + Html(row[1].ToString()) + "</td><td>" + ActionButton("编辑", "LoadDialog", action + "EditPage',ID:'" + row[0] + "'"));
                    // The name sits in a single-quoted script literal, hence
                    // JavaScriptStringEncode. The confirm prefix makes AjaxPost run only after the
                    // user agrees.
                    sb.Append(ActionButton("删除", "if(confirm('确定删除？'))AjaxPost", "Action:'" + table.Replace("List", "") + "DeleteEvent'," + (IsFolder ? "DeleteFolder" : "DeleteTag") + ":'" + System.Web.HttpUtility.JavaScriptStringEncode(row[1].ToString()) + "'") + "</td></tr>");
                }
            }
            return ActionPage(sb + "</table>" + ActionButton("新建", "LoadDialog", action + "AddNewPage'"));
        }

        /// <summary>
        /// 用户的名称行（编辑时读表单中的 ID）；ID缺失或不是用户的记录时 ErrorMsg 有值
        /// </summary>
        internal static string NameOfID(UserInfoModel UserInfo, string Table, string Column, Dictionary<string, object> Parameters, out string ErrorMsg)
        {
            // The ID comes from the request and is stored in Parameters, so the caller sees and
            // reuses the ID that was checked.
            Parameters["@ID"] = PublicFunctions.PublicFunctions.GetClientData("ID", FormActionEnum.Both, true);
            Parameters["@UserGuid"] = UserInfo.UserGuid;
            using (SqlDataFactory db = OpenDB())
            {
                // Filtering on UserGuid as well as ID means another user's ID returns no name.
                string name = db.GetCellFieldValue(Column, "select " + Column + " from " + Table + " where ID=@ID and UserGuid=@UserGuid", Parameters);
                // An empty name gives "missing parameter" when no ID was sent, otherwise "record
                // not found".
                ErrorMsg = !Check.IsNull(name) ? "" : Check.IsNull(Parameters["@ID"]) ? "必要参数缺失！" : "记录不存在！";
                return name;
            }
        }

        /// <summary>
        /// 新建或编辑名称的表单
        /// </summary>
        internal static AjaxResultModel NameEditPage(UserInfoModel UserInfo, bool IsFolder, bool IsEdit)
        {
            string column = IsFolder ? "FolderName" : "TagName", table = IsFolder ? "MailFolderList" : "MailTagNameList", error = "";
            Dictionary<string, object> p = new Dictionary<string, object>();
            // A new form starts with an empty name. An edit reads the stored name and stops with
            // the error when the ID is missing or not the user's.
            string name = IsEdit ? NameOfID(UserInfo, table, column, p, out error) : "";
            // The hidden ID carries the record back, so NameSaveEvent checks ownership again on
            // save. The input is named after the column, which is the key NameSaveEvent reads.
            return error != "" ? new AjaxResultModel { ErrorMsg = error } : ActionPage("<div>" + (IsEdit ? "编辑" : "新建") + (IsFolder ? "文件夹" : "标签") + "</div>名称：<input type='text' name='" + column + "' value='" + Html(name) + "' /><input type='hidden' name='ID' value='" + Html(IsEdit ? p["@ID"].ToString() : "") + "' />"
                + ActionButton("保存", "PostDialogForm", "Action:'" + table.Replace("List", "") + (IsEdit ? "EditEvent" : "AddNewEvent") + "'"));
        }

        /// <summary>
        /// 保存新建或编辑的名称（非空、同一用户不重名、文件夹不用系统文件夹名；编辑时执行 RenameSQL：@Old 改为 @Name）
        /// </summary>
        internal static AjaxResultModel NameSaveEvent(UserInfoModel UserInfo, bool IsFolder, bool IsEdit, string RenameSQL)
        {
            string column = IsFolder ? "FolderName" : "TagName", table = IsFolder ? "MailFolderList" : "MailTagNameList", error = "", name = PublicFunctions.PublicFunctions.GetClientData(column, FormActionEnum.Form, true);
            // @ID starts empty, so for a new name the ID<>@ID test below excludes nothing. For an
            // edit, NameOfID overwrites it with the posted ID.
            Dictionary<string, object> p = ActionParameters("@UserGuid", UserInfo.UserGuid, "@Name", name, "@ID", "");
            p["@Old"] = IsEdit ? NameOfID(UserInfo, table, column, p, out error) : "";
            // When the name is empty, that message takes precedence over a lookup error.
            if (error != "" || Check.IsNull(name))
            {
                return new AjaxResultModel { ErrorMsg = Check.IsNull(name) ? "必要参数缺失！" : error };
            }
            // System folder names are rejected in any letter case. Tags skip this check.
            if (IsFolder && new[] { "Inbox", "Draft", "Sent", "Trash", "Spam" }.Contains(name, StringComparer.OrdinalIgnoreCase))
            {
                return new AjaxResultModel { ErrorMsg = "不能使用系统文件夹名称！" };
            }
            using (SqlDataFactory db = OpenDB())
            {
                // Duplicates are searched among the user's names, excluding the edited record
                // itself. For example, saving ID 5 under its own name finds no other row and
                // succeeds.
                if (!Check.IsNull(db.GetCellFieldValue("ID", "select ID from " + table + " where UserGuid=@UserGuid and " + column + "=@Name and ID<>@ID", p)))
                {
                    return new AjaxResultModel { ErrorMsg = (IsFolder ? "文件夹" : "标签") + "名称已存在！" };
                }
            }
            // For an edit, the caller's RenameSQL runs after the name row is updated, using @Old
            // and @Name. A null RenameSQL is skipped by ActionExecute.
            return IsEdit ? ActionExecute(p, "update " + table + " set " + column + "=@Name where ID=@ID and UserGuid=@UserGuid", RenameSQL)
                : ActionExecute(p, "insert into " + table + " (UserGuid, " + column + ") values (@UserGuid, @Name)");
        }

        #endregion
    }
}
