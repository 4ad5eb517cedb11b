/*
 * Builds the HTML and client-side script for a web mailbox: a left menu of folders and tags with
 * unread counts, list toolbars, a paged mail list, a read-mail toolbar with previous/next buttons,
 * and the rendered message itself. Requests are parsed into WebMailEngineParameterClass, whose
 * Folder decides whether the Inbox or the Sent table is queried, and that choice flows through the
 * list, toolbar and view methods. Buttons are emitted as javascript: links that post to the Ajax
 * page and then reload or navigate. Read links carry a verification code derived from the
 * MailGuid, which ViewMail recomputes and compares before touching the database. Each method opens
 * its own connection through OpenDB and disposes it in a using block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PublicFunctions;
using PublicFunctions.MailServer.Message;
using ButtonType = PublicFunctions.Button.RoundButtonTypeEnum;
using SqlDataFactory = PublicFunctions.DBHelper.RawDBHelper.SqlDataFactory;

namespace CustomizedWCFLogic.ServiceFactory
{
    /// <summary>
    /// 邮件处理引擎：邮箱页面
    /// </summary>
    public static partial class WebMailEngine
    {
        #region 邮件处理参数

        /// <summary>
        /// 邮件处理参数
        /// </summary>
        public class WebMailEngineParameterClass
        {
            /// <summary>
            /// 构造函数
            /// </summary>
            public WebMailEngineParameterClass()
            {
                // A new parameter object points at the folder named "Inbox", so a request without
                // a Folder value lists the Inbox table's inbox folder.
                this.Folder = SystemFolder(ProjectSetting.SystemFolderEnum.InBox);
                // Paging starts at the first page, 20 rows per page, unless the request
                // constructor overrides these.
                this.PageNo = 1;
                this.PageSize = 20;
            }

            /// <summary>
            /// 根据请求构造
            /// </summary>
            public WebMailEngineParameterClass(string UserGuid, Dictionary<string, string> RequestDictionary) : this()
            {
                this.UserGuid = UserGuid;
                string folder = PublicFunctions.PublicFunctions.GetDataFromDictionary("Folder", RequestDictionary, "", true);
                // A blank Folder value keeps the "Inbox" default set by the chained parameterless
                // constructor instead of overwriting it with an empty name.
                if (!Check.IsNull(folder))
                {
                    this.Folder = folder;
                }
                this.Tag = PublicFunctions.PublicFunctions.GetDataFromDictionary("Tag", RequestDictionary, "", true);
                this.Keyword = PublicFunctions.PublicFunctions.GetDataFromDictionary("Keyword", RequestDictionary, "", true);
                // Math.Max clamps the page number to at least 1, so PageNo=0 or PageNo=-3 both
                // become page 1, as does any other converted value below 1.
                this.PageNo = Math.Max(1, ConvertData.ConvertInt(PublicFunctions.PublicFunctions.GetDataFromDictionary("PageNo", RequestDictionary, "1", true)));
                int pagesize = ConvertData.ConvertInt(PublicFunctions.PublicFunctions.GetDataFromDictionary("PageSize", RequestDictionary, "20", true));
                // Zero or negative sizes fall back to 20; there is no upper bound, so PageSize=500
                // is kept as given.
                this.PageSize = pagesize > 0 ? pagesize : 20;
            }

            /// <summary>
            /// 用户GUID
            /// </summary>
            public string UserGuid { get; set; }

            /// <summary>
            /// 文件夹（系统文件夹或自定义文件夹）
            /// </summary>
            public string Folder { get; set; }

            /// <summary>
            /// 标签
            /// </summary>
            public string Tag { get; set; }

            /// <summary>
            /// 关键字
            /// </summary>
            public string Keyword { get; set; }

            /// <summary>
            /// 页码
            /// </summary>
            public int PageNo { get; set; }

            /// <summary>
            /// 每页条数
            /// </summary>
            public int PageSize { get; set; }

            /// <summary>
            /// 邮件类型：发件箱和草稿箱在 Sent 表，其余在 Inbox 表
            /// </summary>
            public MessageTypeEnum MessageType
            {
                // Only "Sent" and "Draft" (any letter case) map to the Sent table; Trash, Spam,
                // Inbox and every custom folder map to the Inbox table.
                get { return IsSentFolder(this.Folder) ? MessageTypeEnum.Sent : MessageTypeEnum.Inbox; }
            }
        }

        #endregion

        #region 公用方法

        /// <summary>
        /// 系统文件夹名称（Inbox, Draft, Sent, Trash, Spam）
        /// </summary>
        internal static string SystemFolder(ProjectSetting.SystemFolderEnum Folder)
        {
            // Only InBox is spelled differently from its enum name; every other member is used
            // verbatim, so SystemFolderEnum.Trash becomes "Trash" and the enum names must match
            // the Folder column values.
            return Folder == ProjectSetting.SystemFolderEnum.InBox ? "Inbox" : Folder.ToString();
        }

        /// <summary>
        /// 是否存放在 Sent 表中的文件夹（发件箱、草稿箱）
        /// </summary>
        internal static bool IsSentFolder(string Folder)
        {
            // Comparison ignores case; a null folder equals neither string and returns false.
            return string.Equals(Folder, "Sent", StringComparison.OrdinalIgnoreCase) || string.Equals(Folder, "Draft", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 打开应用数据库
        /// </summary>
        internal static SqlDataFactory OpenDB()
        {
            // The returned factory holds a connection, so callers wrap it in using to release it.
            return new SqlDataFactory(PublicSetting.RawDBHelper_ApplicationSetting_ConnectionStringKey);
        }

        /// <summary>
        /// 当前时间（数据库格式）
        /// </summary>
        internal static string Now()
        {
            // Local server time in 24-hour, second-precision form, written as text into date
            // columns such as LastReadDate.
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// 拆分以逗号分隔的邮件GUID列表
        /// </summary>
        internal static List<string> SplitList(string List)
        {
            // Null input gives an empty list. Example: " a, ,b,a" splits into " a", " ", "b", "a";
            // trimming turns " " into "" which the length filter drops, and Distinct keeps the
            // first "a", giving ["a","b"].
            return (List ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).Where(x => x.Length > 0).Distinct().ToList();
        }

        /// <summary>
        /// 邮件列表的查询条件（用户、文件夹或标签、关键字），参数写入 Parameters；列表按 MailListOrder 排序
        /// </summary>
        internal static string MailListWhere(WebMailEngineParameterClass WebMailEngineParameter, Dictionary<string, object> Parameters)
        {
            // The user filter is always applied; a tag, when present, replaces the folder filter,
            // so a tag view spans every folder that holds tagged mail.
            Parameters["@UserGuid"] = WebMailEngineParameter.UserGuid;
            string where = "UserGuid=@UserGuid";
            if (!Check.IsNull(WebMailEngineParameter.Tag))
            {
                Parameters["@Tag"] = WebMailEngineParameter.Tag;
                where += " and MailGuid in (select MailGuid from MailTagList where UserGuid=@UserGuid and TagName=@Tag)";
            }
            else
            {
                Parameters["@Folder"] = WebMailEngineParameter.Folder;
                where += " and Folder=@Folder";
            }
            if (!Check.IsNull(WebMailEngineParameter.Keyword))
            {
                // The keyword is wrapped in % for a substring LIKE across six columns; any % or _
                // typed by the user also act as LIKE wildcards.
                Parameters["@Keyword"] = "%" + WebMailEngineParameter.Keyword + "%";
                where += " and (Subject like @Keyword or MailFrom like @Keyword or FromAddress like @Keyword or MailTo like @Keyword or HTMLBody like @Keyword or Body like @Keyword)";
            }
            // The clause has no leading "where"; callers add that keyword and append MailListOrder
            // themselves.
            return where;
        }

        /// <summary>
        /// 邮件列表的排序（新邮件在前）；RowIndex 是邮件在此排序中从 1 开始的序号
        /// </summary>
        internal const string MailListOrder = " order by Date desc, ID desc";

        /// <summary>
        /// 是否格式正确的邮件地址
        /// </summary>
        internal static bool IsEmailAddress(string Address)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(Address ?? "", @"^[\w.+'-]+@[\w-]+(\.[\w-]+)+$");
        }

        /// <summary>
        /// HTML 编码
        /// </summary>
        internal static string Html(string Text)
        {
            // Null becomes an empty string instead of passing null to HtmlEncode.
            return System.Web.HttpUtility.HtmlEncode(Text ?? "");
        }

        #endregion

        #region 邮箱页面

        /// <summary>
        /// Ajax 处理页面地址
        /// </summary>
        private const string AjaxURL = "Ajax/ServiceFactory/WebMailEngine.aspx";

        /// <summary>
        /// 系统文件夹及其显示名称
        /// </summary>
        private static readonly string[][] SystemFolderNames = { new[] { "Inbox", "收件箱" }, new[] { "Draft", "草稿箱" }, new[] { "Sent", "已发送" }, new[] { "Trash", "已删除" }, new[] { "Spam", "垃圾邮件" } };

        /// <summary>
        /// JS 字符串（单引号内）
        /// </summary>
        private static string Js(string Text)
        {
            // JavaScriptStringEncode escapes quotes and backslashes, so the quoted result can be
            // placed inside the script literals built by the toolbar methods.
            return "'" + System.Web.HttpUtility.JavaScriptStringEncode(Text ?? "") + "'";
        }

        /// <summary>
        /// 网址参数编码
        /// </summary>
        private static string Url(string Text)
        {
            // Null becomes an empty string so query strings never contain the text "null".
            return System.Web.HttpUtility.UrlEncode(Text ?? "");
        }

        /// <summary>
        /// 列表参数（文件夹、标签、关键字）组成的网址查询串
        /// </summary>
        private static string ListQuery(WebMailEngineParameterClass WebMailEngineParameter)
        {
            // Folder is always written, even in tag mode; Tag and Keyword are added only when set,
            // so links back to the list reproduce the current filter.
            return "Folder=" + Url(WebMailEngineParameter.Folder)
                + (Check.IsNull(WebMailEngineParameter.Tag) ? "" : "&Tag=" + Url(WebMailEngineParameter.Tag))
                + (Check.IsNull(WebMailEngineParameter.Keyword) ? "" : "&Keyword=" + Url(WebMailEngineParameter.Keyword));
        }

        /// <summary>
        /// 阅读邮件链接
        /// </summary>
        private static string ReadMailURL(WebMailEngineParameterClass WebMailEngineParameter, string MailGuid, long RowIndex)
        {
            // RowIndex carries the mail's position in the current list for previous/next lookup;
            // the VerifyCode depends only on MailGuid and is recomputed and compared by ViewMail.
            return "ReadMail.aspx?" + ListQuery(WebMailEngineParameter) + "&MailGuid=" + Url(MailGuid) + "&RowIndex=" + RowIndex
                + "&VerifyCode=" + ProjectSetting.BlindLink.GenerateViewMailVerifyCodeNotLogin(MailGuid);
        }

        /// <summary>
        /// 提交到 Ajax 页面、成功后执行 Then 的脚本
        /// </summary>
        private static string Post(string Data, string Then)
        {
            // Data is the body of a JS object literal without braces. The result starts with
            // "javascript:", exactly 11 characters, which is why callers use Substring(11) when
            // embedding it in an onchange handler or an if block.
            return "javascript:AjaxPost('" + AjaxURL + "',{" + Data + "},function(){" + Then + "})";
        }

        /// <summary>
        /// 按钮 HTML
        /// </summary>
        internal static string Btn(ButtonType Type, string Text, string Click)
        {
            // Click is stored as the button's click setting, so either a javascript: string or a
            // plain page URL works here.
            return new PublicFunctions.Button.RoundButton(Type) { Text = Text, ClickEventSetting = Click }.ToHTML();
        }

        /// <summary>
        /// 来往邮件链接
        /// </summary>
        private static string ContactLink(string Address)
        {
            // The address is URL-encoded for the query string and then HTML-encoded for the
            // attribute; an empty address yields an empty string so header cells stay blank.
            return Check.IsNull(Address) ? "" : "<a href=\"EmailHistory.aspx?EmailAddress=" + Html(Url(Address)) + "\">" + Html(Address) + "</a>";
        }

        /// <summary>
        /// 邮件左侧菜单
        /// </summary>
        public static string GetPageLeftMenuMailHTML(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo)
        {
            // One query unions unread counts from both tables, keyed by folder name in a
            // case-insensitive dictionary so "inbox" and "Inbox" share an entry.
            Dictionary<string, object> p = new Dictionary<string, object> { { "@UserGuid", UserInfo.UserGuid } };
            Dictionary<string, int> unread = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            List<string> folders, tags;
            // Unread counts, custom folders and tags are all read on this single connection before
            // it is disposed.
            using (SqlDataFactory db = OpenDB())
            {
                foreach (System.Data.DataRow row in db.GetDataTable("select Folder, count(*) as N from Inbox where UserGuid=@UserGuid and IsNew='true' group by Folder union all select Folder, count(*) from Sent where UserGuid=@UserGuid and IsNew='true' group by Folder", p).Rows)
                {
                    unread[row[0].ToString()] = ConvertData.ConvertInt(row[1].ToString());
                }
                folders = MailFolderListClass.GetFolderNameList(UserInfo.UserGuid, db);
                tags = MailTagListClass.GetMailTagList(UserInfo.UserGuid, db);
            }
            // When a tag is selected, only that tag is highlighted and no folder is marked
            // current.
            bool isTag = !Check.IsNull(WebMailEngineParameter.Tag);
            // The count argument is inserted as raw markup, so only markup built in this method is
            // passed to it; url and text are HTML-encoded.
            Func<string, string, string, bool, string> item = (url, text, count, current) => "<li" + (current ? " class='Current'" : "") + "><a href=\"" + Html(url) + "\">" + Html(text) + "</a>" + count + "</li>";
            // A count appears only when the folder has more than zero unread mails, e.g.
            // unread["Inbox"]=3 renders "(3)" beside the folder name.
            Func<string, string, string> folderItem = (name, text) => item("WebMail.aspx?Folder=" + Url(name), text,
                unread.ContainsKey(name) && unread[name] > 0 ? "<span class='UnreadCount'>(" + unread[name] + ")</span>" : "",
                !isTag && string.Equals(name, WebMailEngineParameter.Folder, StringComparison.OrdinalIgnoreCase));
            // The placeholder is filled with string.Replace rather than string.Format, because the
            // braces of the JS object literal would make Format throw.
            string dialog = "javascript:LoadDialog('" + AjaxURL + "',{Action:'{0}'})";

            StringBuilder sb = new StringBuilder("<div class='PageLeftMenuMail'>");
            sb.Append("<div class='ComposeLink'><a href=\"Compose.aspx\">写信</a></div><ul class='SystemFolderList'>");
            // System folders are always listed first, in the fixed order of SystemFolderNames,
            // with their display names as link text.
            foreach (string[] f in SystemFolderNames)
            {
                sb.Append(folderItem(f[0], f[1]));
            }
            sb.Append("</ul><div class='MenuTitle'>我的文件夹</div><ul class='MailFolderList'>");
            // Custom folders use their stored name both as the query value and as the visible
            // text.
            foreach (string f in folders)
            {
                sb.Append(folderItem(f, f));
            }
            // The management entries are dialog links and are never marked as current.
            sb.Append(item(dialog.Replace("{0}", "LoadMailFolderAdminPage"), "管理文件夹", "", false));
            sb.Append("</ul><div class='MenuTitle'>标签</div><ul class='MailTagList'>");
            foreach (string t in tags)
            {
                sb.Append(item("WebMail.aspx?Tag=" + Url(t), t, "", isTag && string.Equals(t, WebMailEngineParameter.Tag, StringComparison.OrdinalIgnoreCase)));
            }
            sb.Append(item(dialog.Replace("{0}", "LoadMailTagNameAdminPage"), "管理标签", "", false));
            sb.Append("</ul><ul class='MailSearch'>" + item(dialog.Replace("{0}", "LoadFullSearchPage"), "全文检索", "", false) + "</ul></div>");
            return sb.ToString();
        }

        /// <summary>
        /// 邮件列表工具栏
        /// </summary>
        public static string GetToolBarHTML(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo)
        {
            string folder = WebMailEngineParameter.Folder;
            // Trash changes what the main delete button does, and tag mode hides the folder-wide
            // actions further down.
            bool isTrash = string.Equals(folder, "Trash", StringComparison.OrdinalIgnoreCase), isTag = !Check.IsNull(WebMailEngineParameter.Tag);
            string list = "Folder:" + Js(folder) + ",MailGuidList:GetCheckedValues('MailGuid')";
            // Each action posts its name plus the current folder and the checked MailGuid checkbox
            // values, then reloads the page on success.
            Func<string, string> act = data => Post("Action:" + data + "," + list, "location.reload();");

            StringBuilder sb = new StringBuilder("<div class='PageTopToolbar'>");
            // In Trash the main delete button deletes permanently; in every other folder it posts
            // DeleteEmail.
            sb.Append(Btn(ButtonType.删除, "删除", act(isTrash ? "'RealDeleteEmail'" : "'DeleteEmail'")));
            sb.Append(Btn(ButtonType.普通, "彻底删除", act("'RealDeleteEmail'")));
            sb.Append(Btn(ButtonType.普通, "标为已读", act("'MarkRead',MarkIsNew:'false'")));
            sb.Append(Btn(ButtonType.普通, "标为未读", act("'MarkRead',MarkIsNew:'true'")));
            sb.Append(Btn(ButtonType.普通, "标星", act("'MarkStar',MarkIsStar:'true'")));
            sb.Append(Btn(ButtonType.普通, "取消标星", act("'MarkStar',MarkIsStar:'false'")));
            // Moving, spam reporting and tagging are offered only for Inbox-table folders, that is
            // everything except Sent and Draft.
            if (WebMailEngineParameter.MessageType == MessageTypeEnum.Inbox)
            {
                List<string> folders;
                using (SqlDataFactory db = OpenDB())
                {
                    folders = MailFolderListClass.GetFolderNameList(UserInfo.UserGuid, db);
                }
                // The handler drops the 11-character "javascript:" prefix from the act output and
                // runs only for a non-empty value, so choosing the placeholder option does
                // nothing; the whole handler is HTML-encoded for the double-quoted attribute.
                sb.Append("<select class='MoveFolderSelect' onchange=\"" + Html("if(this.value){" + act("'MoveFolder',MoveFolder:this.value").Substring(11) + "}") + "\"><option value=''>移动到…</option><option value='Inbox'>收件箱</option>");
                foreach (string f in folders)
                {
                    sb.Append("<option value=\"" + Html(f) + "\">" + Html(f) + "</option>");
                }
                sb.Append("</select>");
                sb.Append(Btn(ButtonType.普通, "举报垃圾邮件", "javascript:LoadDialog('" + AjaxURL + "',{Action:'LoadMailSpamReportPage',MailGuidList:GetCheckedValues('MailGuid')})"));
                sb.Append(Btn(ButtonType.普通, "标签", "javascript:LoadDialog('" + AjaxURL + "',{Action:'LoadAdminMailTagPage',AdminMailGuid:GetCheckedValues('MailGuid')})"));
                sb.Append(Btn(ButtonType.普通, "取消标签", act("'BulkCancelAllTag'")));
            }
            // Folder-wide actions are hidden in tag mode because the visible list is not the
            // content of a single folder.
            if (!isTag)
            {
                sb.Append(Btn(ButtonType.普通, "全部标为已读", act("'MarkAllRead'")));
                // The browser confirm dialog must be accepted before ClearFolder is posted for the
                // current folder.
                sb.Append(Btn(ButtonType.普通, "清空", "javascript:if(confirm('确定要清空此文件夹中的全部邮件吗？')){" + Post("Action:'ClearFolder',ClearFolder:" + Js(folder), "location.reload();").Substring(11) + "}"));
            }
            sb.Append("</div>");
            return sb.ToString();
        }

        /// <summary>
        /// 邮件列表
        /// </summary>
        public static string GetEmailList(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo, out string ErrorMsg)
        {
            // The user is overwritten from the logged-in account, so the list is scoped to that
            // account whatever the parameter held before.
            WebMailEngineParameter.UserGuid = UserInfo.UserGuid;
            bool isSent = WebMailEngineParameter.MessageType == MessageTypeEnum.Sent;
            int size = WebMailEngineParameter.PageSize, page = WebMailEngineParameter.PageNo, total, attach, all;
            // Only the total row count is used below, to size the pager.
            System.Data.DataTable dt = GetEmailListForMobile(WebMailEngineParameter, out ErrorMsg, out total, out attach, out all);
            // An empty page returns ErrorMsg in an alert div instead of a table; ErrorMsg is
            // inserted without HTML encoding.
            if (dt.Rows.Count == 0)
            {
                return "<div class='AlertMsgDIVNew'>" + ErrorMsg + "</div>";
            }

            StringBuilder sb = new StringBuilder("<table class='MailListTable'><tr><th><input type='checkbox' data-checkall='MailGuid' /></th><th></th><th>" + (isSent ? "收件人" : "发件人") + "</th><th>主题</th><th>时间</th></tr>");
            foreach (System.Data.DataRow row in dt.Rows)
            {
                string guid = row["MailGuid"].ToString(), subject = row["Subject"].ToString();
                // Sent-table lists show recipients; otherwise the sender's display name is shown,
                // falling back to the bare address when the name is empty.
                string who = isSent ? row["MailTo"].ToString() : (Check.IsNull(row["MailFrom"]) ? row["FromAddress"].ToString() : row["MailFrom"].ToString());
                DateTime date;
                bool star = ConvertData.ConvertToBool(row["IsStar"]);
                sb.Append("<tr class='MailRow" + (ConvertData.ConvertToBool(row["IsNew"]) ? " Unread" : "") + "'>");
                sb.Append("<td><input type='checkbox' name='MailGuid' value=\"" + Html(guid) + "\" /></td>");
                sb.Append("<td class='" + (star ? "Star" : "NoStar") + "'>" + (star ? "★" : "☆") + "</td>");
                sb.Append("<td>" + Html(who) + "</td>");
                // Each row's RowIndex goes into the read link so the read view can find the
                // neighbouring mails in the same list.
                sb.Append("<td><a href=\"" + Html(ReadMailURL(WebMailEngineParameter, guid, Convert.ToInt64(row["RowIndex"]))) + "\">" + Html(Check.IsNull(subject) ? "(无主题)" : subject) + "</a></td>");
                // Parseable dates go through GetDisplayDate; anything else is shown as encoded raw
                // text.
                sb.Append("<td>" + (DateTime.TryParse(row["Date"].ToString(), out date) ? ConvertData.GetDisplayDate(date) : Html(row["Date"].ToString())) + "</td></tr>");
            }
            sb.Append("</table>");

            // Ceiling division: total 41 with size 20 gives (41+19)/20 = 3 pages, while total 40
            // gives 2.
            int pages = (total + size - 1) / size;
            string pageURL = "WebMail.aspx?" + ListQuery(WebMailEngineParameter) + "&PageNo=";
            sb.Append("<div class='PagerDIV'>共 " + total + " 封，第 " + page + "/" + pages + " 页");
            // The previous and next links appear only when a page exists on that side, and keep
            // the current filter through ListQuery.
            if (page > 1)
            {
                sb.Append(" <a href=\"" + Html(pageURL + (page - 1)) + "\">上一页</a>");
            }
            if (page < pages)
            {
                sb.Append(" <a href=\"" + Html(pageURL + (page + 1)) + "\">下一页</a>");
            }
            sb.Append("</div>");
            return sb.ToString();
        }

        /// <summary>
        /// 查看邮件
        /// </summary>
        public static AjaxResultModel ViewMail(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo, string MailGuid, string VerifyCode, long RowIndex, out string ContactHTML, out bool IsOtherFolderMail, bool IsPrint, bool IsMailOnly)
        {
            AjaxResultModel arm = new AjaxResultModel();
            ContactHTML = "";
            IsOtherFolderMail = false;
            // The verification code is checked before any database access; an empty MailGuid is
            // rejected the same way.
            if (Check.IsNull(MailGuid) || VerifyCode != ProjectSetting.BlindLink.GenerateViewMailVerifyCodeNotLogin(MailGuid))
            {
                arm.ErrorMsg = "对不起，无效的验证码！";
                return arm;
            }
            // The table name is the enum's text, "Inbox" or "Sent", concatenated into the SQL, so
            // only those two tables are reachable here.
            string table = WebMailEngineParameter.MessageType.ToString();
            Dictionary<string, object> p = new Dictionary<string, object> { { "@MailGuid", MailGuid }, { "@UserGuid", UserInfo.UserGuid }, { "@Now", Now() } };
            Dictionary<string, string> mail;
            using (SqlDataFactory db = OpenDB())
            {
                // Both MailGuid and UserGuid must match, so a valid code alone does not load
                // another user's row.
                mail = db.GetCellRowDictionary("select * from " + table + " where MailGuid=@MailGuid and UserGuid=@UserGuid", p, true);
                if (mail.Count == 0)
                {
                    arm.ErrorMsg = "对不起，邮件记录不存在！";
                    return arm;
                }
                // Drafts are neither rendered nor marked read; the call succeeds with
                // IsOtherFolderMail set and no Result.
                if (string.Equals(mail["Folder"], "Draft", StringComparison.OrdinalIgnoreCase))
                {
                    IsOtherFolderMail = true;
                    arm.IsSuccess = true;
                    return arm;
                }
                // The read flags are updated after the row was loaded, so the mail dictionary
                // still holds the values from before this update.
                db.ExecuteSQLBool("update " + table + " set IsNew='false', IsRead='true', LastReadDate=@Now where MailGuid=@MailGuid and UserGuid=@UserGuid", p);
            }
            ContactHTML = ContactLink(mail["FromAddress"]);
            string brief;
            bool isDraft;
            // No extra attachment ids are passed, and the brief text and IsAllImage outputs of
            // DisplayEmail are discarded.
            return DisplayEmail(WebMailEngineParameter, UserInfo, MailGuid, VerifyCode, mail, new List<string>(), out brief, out isDraft, IsPrint);
        }

        /// <summary>
        /// 查看邮件工具栏
        /// </summary>
        public static string GetReadEmailToolBarHTML(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo, string MailGuid, string VerifyCode, long RowIndex, out string ContactHTML)
        {
            string table = WebMailEngineParameter.MessageType.ToString(), previous = "", next = "";
            long previousRow = 0, nextRow = 0;
            int total;
            WebMailEngineParameter.UserGuid = UserInfo.UserGuid;
            using (SqlDataFactory db = OpenDB())
            {
                ContactHTML = ContactLink(db.GetCellFieldValue("FromAddress", "select FromAddress from " + table + " where MailGuid=@MailGuid and UserGuid=@UserGuid",
                    new Dictionary<string, object> { { "@UserGuid", UserInfo.UserGuid }, { "@MailGuid", MailGuid } }));
                // A RowIndex of 0 or less skips the neighbour lookup, leaving previous and next
                // empty so neither button is drawn.
                if (RowIndex > 0)
                {
                    GetPreviousNextMailGuidForMobile(db, WebMailEngineParameter, RowIndex, out previousRow, out previous, out nextRow, out next, out total);
                }
            }
            // "{0}" is replaced below with Reply or Forward, with the current mail passed as the
            // related mail.
            string related = "Compose.aspx?Action={0}&RelatedMailGuid=" + Url(MailGuid);
            StringBuilder sb = new StringBuilder("<div class='PageTopToolbar'>");
            sb.Append(Btn(ButtonType.回复, "回复", related.Replace("{0}", "Reply")));
            sb.Append(Btn(ButtonType.转发, "转发", related.Replace("{0}", "Forward")));
            // Deleting from the read view removes only this mail and then returns to the list with
            // the same folder, tag and keyword.
            sb.Append(Btn(ButtonType.删除, "删除", Post("Action:'DeleteEmail',Folder:" + Js(WebMailEngineParameter.Folder) + ",MailGuidList:" + Js(MailGuid),
                "location.href=" + Js("WebMail.aspx?" + ListQuery(WebMailEngineParameter)) + ";")));
            sb.Append(Btn(ButtonType.普通, "历史回复", "javascript:LoadViewDialog('" + AjaxURL + "',{Action:'GetReplyHistory',MailGuid:" + Js(MailGuid) + "})"));
            // The print window gets the table name and a freshly computed verification code for
            // this mail.
            sb.Append(Btn(ButtonType.打印, "打印", "javascript:window.open(" + Js("PrintMail.aspx?MessageType=" + table + "&MailGuid=" + Url(MailGuid)
                + "&VerifyCode=" + ProjectSetting.BlindLink.GenerateViewMailVerifyCodeNotLogin(MailGuid)) + ")"));
            if (!Check.IsNull(previous))
            {
                sb.Append(Btn(ButtonType.普通, "上一封", ReadMailURL(WebMailEngineParameter, previous, previousRow)));
            }
            if (!Check.IsNull(next))
            {
                sb.Append(Btn(ButtonType.普通, "下一封", ReadMailURL(WebMailEngineParameter, next, nextRow)));
            }
            sb.Append("</div>");
            return sb.ToString();
        }

        /// <summary>
        /// 显示邮件内容
        /// </summary>
        public static AjaxResultModel DisplayEmail(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo, string MailGuid, string VerifyCode, Dictionary<string, string> MailDictionary, List<string> AttachmentIdList, out string BriefHTML, out bool IsAllImage, bool IsPrint)
        {
            // Missing keys and null values both become "", so absent columns render as blanks
            // instead of failing.
            Func<string, string> v = key => PublicFunctions.PublicFunctions.GetDataFromDictionary(key, MailDictionary, "", true) ?? "";
            string from = Check.IsNull(v("MailFrom")) ? v("FromAddress") : v("MailFrom");
            string subject = Check.IsNull(v("Subject")) ? "(无主题)" : v("Subject");
            DateTime date;
            // Parseable dates show in Chinese form with the weekday in brackets; unparseable text
            // is shown as stored, HTML-encoded further down.
            string dateText = DateTime.TryParse(v("Date"), out date) ? date.ToString("yyyy年MM月dd日 HH:mm") + "（" + PublicFunctions.PublicFunctions.GetWeekDayCN(date) + "）" : v("Date");
            // A plain-text body is HTML-encoded and its newlines turned into <br />; an HTML body
            // is passed on unencoded to MailHTMLBodyFilter.
            string body = Check.IsNull(v("HTMLBody")) ? Html(v("Body")).Replace("\n", "<br />") : v("HTMLBody");
            // IsAllImage is true only when the row's Folder is Draft.
            IsAllImage = string.Equals(v("Folder"), "Draft", StringComparison.OrdinalIgnoreCase);
            BriefHTML = "<span class='MailBrief'>" + Html(subject) + " - " + Html(from) + "</span>";

            StringBuilder sb = new StringBuilder("<div class='ReadMailDIV'><div class='MailHeaderDIV'><h2 class='MailSubject'>" + Html(subject) + "</h2><table class='MailHeaderTable'>");
            sb.Append("<tr><th>发件人：</th><td>" + (Check.IsNull(v("MailFrom")) ? "" : Html(v("MailFrom")) + " ") + ContactLink(v("FromAddress")) + "</td></tr><tr><th>收件人：</th><td>" + Html(v("MailTo")) + "</td></tr>");
            if (!Check.IsNull(v("CC")))
            {
                sb.Append("<tr><th>抄送：</th><td>" + Html(v("CC")) + "</td></tr>");
            }
            sb.Append("<tr><th>时间：</th><td>" + Html(dateText) + "</td></tr></table></div>");
            sb.Append("<div class='MailBodyDIV'>" + MailHTMLBodyFilter(body) + "</div>");

            string errmsg;
            // The Attachments column is read as a JSON array of long ids; the deserializer's error
            // message is not used.
            List<long> ids = Check.IsNull(v("Attachments")) ? null : Serializer.DeSerializeJSON<List<long>>(v("Attachments"), out errmsg);
            // The attachment block appears if either source lists attachments, but the listing is
            // loaded by message type and key: Inbox rows by ID, Sent rows by MailServerMessageID.
            if ((ids != null && ids.Count > 0) || (AttachmentIdList != null && AttachmentIdList.Count > 0))
            {
                bool inbox = WebMailEngineParameter.MessageType == MessageTypeEnum.Inbox;
                sb.Append("<div class='MailAttachmentsDIV'><div class='MailAttachmentsTitle'>附件：</div>");
                sb.Append(PublicFunctions.AllFilesAttachment.AllFilesAttachmentClass.LoadAllFilesAttachmentList("AllMailAttachmentsDIV", System.Configuration.ConfigurationManager.AppSettings["SubSystemCode"],
                    WebMailEngineParameter.MessageType.ToString(), inbox ? v("ID") : v("MailServerMessageID"), false, "", "List", ""));
                sb.Append("</div>");
            }
            sb.Append("</div>");
            return new AjaxResultModel { IsSuccess = true, Result = sb.ToString() };
        }

        /// <summary>
        /// 过滤邮件HTML内容（去掉脚本、框架和事件属性）
        /// </summary>
        public static string MailHTMLBodyFilter(string HTMLBody)
        {
            RegexOptions o = RegexOptions.IgnoreCase | RegexOptions.Singleline;
            // Step one removes whole script, iframe, object and embed elements with their content;
            // \1 requires the closing tag to match the opening name, and Singleline lets .*? cross
            // line breaks.
            string html = Regex.Replace(HTMLBody ?? "", @"<(script|iframe|object|embed)\b.*?</\1\s*>", "", o);
            // Step two removes any leftover opening or closing tags of those names that had no
            // matching partner.
            html = Regex.Replace(html, @"</?(script|iframe|object|embed)\b[^>]*>", "", o);
            // Step three rewrites each remaining tag: on* attributes after whitespace or a slash
            // are replaced by a space, then "javascript:" is deleted. Example: <a
            // href="javascript:x()" onclick='y()'> becomes <a href="x()" >.
            return Regex.Replace(html, @"<[^>]+>", m => Regex.Replace(Regex.Replace(m.Value, @"[\s/]on\w+\s*=\s*(""[^""]*""|'[^']*'|[^\s>]*)", " ", o), @"javascript\s*:", "", o));
        }

        /// <summary>
        /// 检查新邮件
        /// </summary>
        public static AjaxResultModel CheckNewMessage(UserInfoModel UserInfo)
        {
            long count;
            using (SqlDataFactory db = OpenDB())
            {
                // Counts only unread mail in the inbox folder of the Inbox table, so custom
                // folders and Spam do not add to the badge.
                count = ConvertData.ConvertLong(db.GetCellFieldValue("N", "select count(*) as N from Inbox where UserGuid=@UserGuid and Folder='Inbox' and IsNew='true'", new Dictionary<string, object> { { "@UserGuid", UserInfo.UserGuid } }));
            }
            // The script strips any existing "(n) " prefix before adding the new count, e.g. title
            // "(2) Mail" with count 5 becomes "(5) Mail", and with count 0 becomes "Mail".
            return new AjaxResultModel
            {
                IsSuccess = true,
                Result = count.ToString(),
                Script = "document.title=" + (count > 0 ? "'(" + count + ") '+" : "") + "document.title.replace(/^\\(\\d+\\) /,'');"
            };
        }

        #endregion
    }
}
