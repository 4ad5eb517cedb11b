using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using PublicFunctions;
using PublicFunctions.MailServer;
using PublicFunctions.MailServer.Message;

namespace CustomizedWCFLogic.ServiceFactory
{
    /// <summary>
    /// 邮件处理引擎：来往记录、地址、签名、定时发送、用户与附件信息
    /// </summary>
    public static partial class WebMailEngine
    {
        #region 来往记录

        /// <summary>
        /// 历史回复（通过 RelatedMailGuid 关联的邮件，双向、收发两表，新邮件在前）
        /// </summary>
        public static AjaxResultModel GetReplyHistory(UserInfoModel UserInfo, string MailGuid)
        {
            string linked = "select MailGuid, RelatedMailGuid from {0} where UserGuid=@UserGuid and ifnull(RelatedMailGuid,'')<>''", own = " where UserGuid=@UserGuid and MailGuid in (select g from chain) and MailGuid<>@MailGuid";
            string sql = "with recursive M(MailGuid, RelatedMailGuid) as (" + string.Format(linked, "Inbox") + " union all " + string.Format(linked, "Sent") + "),"
                + " chain(g) as (select @MailGuid union select case when M.MailGuid=chain.g then M.RelatedMailGuid else M.MailGuid end from M join chain on M.MailGuid=chain.g or M.RelatedMailGuid=chain.g)"
                + " select * from (" + MailSelect("Inbox") + own + " union all " + MailSelect("Sent") + own + ")" + MailListOrder;
            using (var db = OpenDB())
            {
                DataTable table = db.GetDataTable(sql, new Dictionary<string, object> { { "@UserGuid", UserInfo.UserGuid }, { "@MailGuid", MailGuid } });
                return new AjaxResultModel { IsSuccess = true, Result = "<div class='ReplyHistory'>" + MailTableHTML(table, "发件人", "FromAddress", "没有历史回复邮件") + "</div>" };
            }
        }

        /// <summary>
        /// 邮件来往记录（收到的和发出的，各显示第一页）
        /// </summary>
        public static AjaxResultModel GetEmailHistory(string UserGuid, string EmailAddress)
        {
            if (Check.IsNull(EmailAddress))
            {
                return new AjaxResultModel { ErrorMsg = "必要参数缺失！" };
            }
            StringBuilder html = new StringBuilder("<div class='EmailHistory'><div class='EmailHistoryTitle'>与 " + Html(EmailAddress.Trim()) + " 的邮件来往记录</div>");
            int total;
            DataTable table;
            foreach (MessageTypeEnum type in new[] { MessageTypeEnum.Inbox, MessageTypeEnum.Sent })
            {
                html.Append("<h3>" + (type == MessageTypeEnum.Inbox ? "收到的邮件" : "发出的邮件") + "</h3><div id='EmailHistory_" + type + "'>"
                    + GetEmailHistory(UserGuid, EmailAddress, type, 1, 10, out total, out table) + "</div>");
            }
            return new AjaxResultModel { IsSuccess = true, Result = html.Append("</div>").ToString() };
        }

        /// <summary>
        /// 邮件来往记录（一页）：收到的（Inbox 表，发件地址）或发出的（Sent 表，收件人或抄送中含该地址），翻页链接替换 EmailHistory_{类型} 的内容
        /// </summary>
        public static string GetEmailHistory(string UserGuid, string EmailAddress, MessageTypeEnum MessageType, int PageNo, int PageSize, out int TotalResult, out DataTable EmailHistoryTable)
        {
            PageNo = Math.Max(1, PageNo);
            PageSize = PageSize > 0 ? PageSize : 10;
            Dictionary<string, object> p;
            string where = " where " + HistoryWhere(MessageType, UserGuid, EmailAddress, out p);
            using (var db = OpenDB())
            {
                TotalResult = ConvertData.ConvertInt(db.GetCellFieldValue("Total", "select count(*) as Total from " + MessageType + where, p));
                p["@Size"] = PageSize;
                p["@Skip"] = (PageNo - 1) * PageSize;
                EmailHistoryTable = db.GetDataTable(MailSelect(MessageType.ToString()) + where + MailListOrder + " limit @Size offset @Skip", p);
            }
            bool inbox = MessageType == MessageTypeEnum.Inbox;
            StringBuilder html = new StringBuilder(MailTableHTML(EmailHistoryTable, inbox ? "发件人" : "收件人", inbox ? "FromAddress" : "MailTo", inbox ? "没有收到过该地址的邮件" : "没有发给该地址的邮件"));
            int pages = (TotalResult + PageSize - 1) / PageSize;
            if (pages > 1)
            {
                html.Append("<div class='Pager'>共 " + TotalResult + " 封，第 " + PageNo + "/" + pages + " 页");
                foreach (int n in new[] { PageNo - 1, PageNo + 1 }.Where(n => n >= 1 && n <= pages))
                {
                    html.Append(" <a href='javascript:void(0)' onclick=\"" + Html("AjaxPost('Ajax/ServiceFactory/WebMailEngine.aspx',{Action:'GetEmailHistory',MessageType:'" + MessageType
                        + "',EmailAddress:'" + HttpUtility.JavaScriptStringEncode(EmailAddress) + "',pageno:" + n + "},function(r){document.getElementById('EmailHistory_" + MessageType
                        + "').innerHTML=r.Result;});") + "\">" + (n < PageNo ? "上一页" : "下一页") + "</a>");
                }
                html.Append("</div>");
            }
            return html.ToString();
        }

        /// <summary>
        /// 与某地址来往邮件的查询条件（参数写入 Parameters）
        /// </summary>
        private static string HistoryWhere(MessageTypeEnum MessageType, string UserGuid, string EmailAddress, out Dictionary<string, object> Parameters)
        {
            string address = (EmailAddress ?? "").Trim();
            Parameters = new Dictionary<string, object> { { "@UserGuid", UserGuid }, { "@Address", address }, { "@Like", "%" + address + "%" } };
            return "UserGuid=@UserGuid and @Address<>'' and " + (MessageType == MessageTypeEnum.Inbox ? "FromAddress=@Address" : "Folder='Sent' and (MailTo like @Like or CC like @Like)");
        }

        /// <summary>
        /// 邮件列表查询的字段（含阅读链接所需的 RowIndex：邮件在其文件夹列表中的序号）
        /// </summary>
        private static string MailSelect(string Table)
        {
            return "select a.ID, a.MailGuid, a.Folder, a.Subject, a.FromAddress, a.MailTo, a.Date, (select count(*) from " + Table
                + " b where b.UserGuid=a.UserGuid and b.Folder=a.Folder and (b.Date>a.Date or (b.Date=a.Date and b.ID>=a.ID))) as RowIndex from " + Table + " a";
        }

        /// <summary>
        /// 邮件列表 HTML：主题（阅读链接）、发件人或收件人、日期
        /// </summary>
        private static string MailTableHTML(DataTable Table, string PartyTitle, string PartyColumn, string EmptyMsg)
        {
            if (Table.Rows.Count == 0)
            {
                return "<div class='EmptyMsg'>" + EmptyMsg + "</div>";
            }
            StringBuilder html = new StringBuilder("<table class='MailHistoryTable'><tr><th>主题</th><th>" + PartyTitle + "</th><th>日期</th></tr>");
            foreach (DataRow row in Table.Rows)
            {
                string guid = row["MailGuid"].ToString();
                string link = "ReadMail.aspx?Folder=" + HttpUtility.UrlEncode(row["Folder"].ToString()) + "&MailGuid=" + guid + "&RowIndex=" + row["RowIndex"]
                    + "&VerifyCode=" + ProjectSetting.BlindLink.GenerateViewMailVerifyCodeNotLogin(guid);
                html.Append("<tr><td><a href='" + Html(link) + "' target='_blank'>" + Html(row["Subject"].ToString()) + "</a></td><td>" + Html(row[PartyColumn].ToString())
                    + "</td><td>" + Html(row["Date"].ToString()) + "</td></tr>");
            }
            return html.Append("</table>").ToString();
        }

        #endregion

        #region 地址与签名

        /// <summary>
        /// 查看邮件地址：地址、通讯录中的联系人、收发邮件数
        /// </summary>
        public static AjaxResultModel ViewEmailAddress(UserInfoModel UserInfo, string EmailAddress)
        {
            Dictionary<string, object> p;
            string sql = "select (select Name from MailContact where UserGuid=@UserGuid and EmailAddress=@Address) as Name, (select count(*) from Inbox where "
                + HistoryWhere(MessageTypeEnum.Inbox, UserInfo.UserGuid, EmailAddress, out p) + ") as R, (select count(*) from Sent where " + HistoryWhere(MessageTypeEnum.Sent, UserInfo.UserGuid, EmailAddress, out p) + ") as S";
            Dictionary<string, string> row;
            using (var db = OpenDB())
            {
                row = db.GetCellRowDictionary(sql, p);
            }
            string address = p["@Address"].ToString();
            return new AjaxResultModel
            {
                IsSuccess = true,
                Result = "<div class='ViewEmailAddress'><div>邮件地址：" + Html(address) + "</div><div>联系人：" + (Check.IsNull(row["Name"]) ? "不在通讯录中" : Html(row["Name"]))
                    + "</div><div>收到邮件：" + row["R"] + " 封，发出邮件：" + row["S"] + " 封</div></div>"
            };
        }

        /// <summary>
        /// 联系人和来往地址中匹配关键字的邮件地址（最多 10 个）
        /// </summary>
        public static List<string> GetSuggestionEmailAddressList(UserInfoModel UserInfo, string Keyword)
        {
            if (UserInfo == null || !UserInfo.IsLoggin || Check.IsNull(Keyword))
            {
                return new List<string>();
            }
            Keyword = Keyword.Trim();
            DataTable table;
            using (var db = OpenDB())
            {
                table = db.GetDataTable("select EmailAddress as A, 1 as C from MailContact where UserGuid=@UserGuid and (EmailAddress like @Keyword or Name like @Keyword)"
                    + " union select FromAddress, 0 from Inbox where UserGuid=@UserGuid and FromAddress like @Keyword"
                    + " union select MailTo, 0 from Sent where UserGuid=@UserGuid and MailTo like @Keyword order by C desc limit 200",
                    new Dictionary<string, object> { { "@UserGuid", UserInfo.UserGuid }, { "@Keyword", "%" + Keyword + "%" } });
            }
            return table.Rows.Cast<DataRow>().SelectMany(row => row["A"].ToString().Split(',', ';')
                    .Select(x => x.Contains("<") ? x.Substring(x.IndexOf('<') + 1).TrimEnd(' ', '>') : x.Trim())
                    .Where(x => x.Length > 0 && (row["C"].ToString() == "1" || x.IndexOf(Keyword, StringComparison.OrdinalIgnoreCase) >= 0)))
                .Distinct(StringComparer.OrdinalIgnoreCase).Take(10).ToList();
        }

        /// <summary>
        /// 签名内容转为HTML（编码后换行变为 &lt;br /&gt;）
        /// </summary>
        public static AjaxResultModel GetSign(string Sign)
        {
            return new AjaxResultModel
            {
                IsSuccess = true,
                Result = "<div class='MailSignature'>" + Html(Sign).Replace("\r\n", "\n").Replace("\n", "<br />") + "</div>"
            };
        }

        #endregion

        #region 定时发送

        /// <summary>
        /// 服务器时区：TimeZone 为比 UTC 快的分钟数（东八区 480），TimeZoneID 为时区标识
        /// </summary>
        public static AjaxResultModel GetTimeZone()
        {
            return new AjaxResultModel
            {
                IsSuccess = true,
                Result = Serializer.SerializeJSON(new { TimeZone = (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMinutes, TimeZoneID = TimeZoneInfo.Local.Id })
            };
        }

        /// <summary>
        /// 保存定时发送设置：没有 ID 时新增，有 ID 时修改本人的设置；Result 为设置 ID
        /// </summary>
        public static AjaxResultModel SaveTimingSetting(UserInfoModel UserInfo, Dictionary<string, string> TimingSetting)
        {
            Func<string, string> value = key => (PublicFunctions.PublicFunctions.GetDataFromDictionary(key, TimingSetting, "") ?? "").Trim();
            DateTime sendTime;
            if (Check.IsNull(value("SendTime")) || Check.IsNull(value("收件人")))
            {
                return new AjaxResultModel { ErrorMsg = "必要参数缺失！" };
            }
            if (!DateTime.TryParse(value("SendTime"), out sendTime))
            {
                return new AjaxResultModel { ErrorMsg = "发送时间格式不正确！" };
            }
            string id = value("ID");
            string[] columns = { "TimeZone", "TimeZoneID", "SendTime", "收件人", "抄送人", "密送人", "主题", "邮件是否公开", "邮件内容", "跟进ID", "IsStart" };
            Dictionary<string, object> p = Enumerable.Range(0, columns.Length).ToDictionary(i => "@c" + i, i => (object)value(columns[i]));
            p["@c2"] = sendTime.ToString("yyyy-MM-dd HH:mm:ss");
            p["@c10"] = ConvertData.ConvertToBool(value("IsStart")) ? "true" : "false";
            p["@UserGuid"] = UserInfo.UserGuid;
            p["@ID"] = id;
            p["@AddDate"] = Now();
            string sql = Check.IsNull(id)
                ? "insert into MailTimingSetting (UserGuid, AddDate, " + string.Join(", ", columns) + ") values (@UserGuid, @AddDate, " + string.Join(", ", columns.Select((c, i) => "@c" + i)) + ")"
                : "update MailTimingSetting set " + string.Join(", ", columns.Select((c, i) => c + "=@c" + i)) + " where ID=@ID and UserGuid=@UserGuid";
            return ChangeOwnTimingSetting(sql, p, id);
        }

        /// <summary>
        /// 启动定时发送（只能启动本人的设置）
        /// </summary>
        public static AjaxResultModel StartTimingSetting(UserInfoModel UserInfo, string ID)
        {
            if (Check.IsNull(ID))
            {
                return new AjaxResultModel { ErrorMsg = "必要参数缺失！" };
            }
            return ChangeOwnTimingSetting("update MailTimingSetting set IsStart='true' where ID=@ID and UserGuid=@UserGuid",
                new Dictionary<string, object> { { "@ID", ID.Trim() }, { "@UserGuid", UserInfo.UserGuid } }, ID.Trim());
        }

        /// <summary>
        /// 执行定时发送设置的新增或修改；修改时没有改到本人的记录即拒绝；Result 为设置 ID
        /// </summary>
        private static AjaxResultModel ChangeOwnTimingSetting(string Sql, Dictionary<string, object> Parameters, string ID)
        {
            using (var db = OpenDB())
            {
                if (!db.ExecuteSQLBool(Sql, Parameters) || db.GetCellFieldValue("N", "select changes() as N") == "0")
                {
                    return new AjaxResultModel { ErrorMsg = "定时发送设置不存在或无权操作！" };
                }
                return new AjaxResultModel { IsSuccess = true, Result = Check.IsNull(ID) ? db.GetCellFieldValue("ID", "select last_insert_rowid() as ID") : ID };
            }
        }

        #endregion

        #region 用户与附件

        /// <summary>
        /// 用户信息：用户名、姓名、用户GUID、邮箱地址（JSON）
        /// </summary>
        public static AjaxResultModel GetUserInfo(UserInfoModel UserInfo)
        {
            return new AjaxResultModel
            {
                IsSuccess = true,
                Result = Serializer.SerializeJSON(new { UserInfo.Username, UserInfo.Realname, UserInfo.UserGuid, EmailAddress = MailServerInterface.GetEmailAddress(UserInfo.UserGuid) })
            };
        }

        /// <summary>
        /// 附件解析：附件的名称、大小、扩展名和地址（JSON）
        /// </summary>
        public static AjaxResultModel AnalysisAtt(long Attachmentid)
        {
            Dictionary<string, string> row;
            using (var db = OpenDB())
            {
                row = db.GetCellRowDictionary("select oldfilename, filesize, fileurl from AllFilesAttachment where attachmentid=@ID", new Dictionary<string, object> { { "@ID", Attachmentid } });
            }
            if (row.Count == 0)
            {
                return new AjaxResultModel { ErrorMsg = "附件不存在！" };
            }
            string name = row["oldfilename"];
            return new AjaxResultModel
            {
                IsSuccess = true,
                Result = Serializer.SerializeJSON(new { Name = name, Size = row["filesize"], Suffix = name.Contains(".") ? name.Substring(name.LastIndexOf('.') + 1).ToLower() : "", Url = row["fileurl"] })
            };
        }

        #endregion
    }
}
