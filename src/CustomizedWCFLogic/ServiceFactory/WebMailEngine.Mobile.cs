using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PublicFunctions;
using SqlDataFactory = PublicFunctions.DBHelper.RawDBHelper.SqlDataFactory;

namespace CustomizedWCFLogic.ServiceFactory
{
    /// <summary>
    /// 邮件处理引擎：Web 服务（手机版）
    /// </summary>
    public static partial class WebMailEngine
    {
        #region 统计

        /// <summary>
        /// 各文件夹未读邮件数（系统文件夹和自定义文件夹，没有未读邮件的为 0）
        /// </summary>
        public static Dictionary<string, int> SummaryUserEmail(string UserGuid, SqlDataFactory db)
        {
            Dictionary<string, object> p = new Dictionary<string, object> { { "@UserGuid", UserGuid } };
            Dictionary<string, int> result = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            foreach (ProjectSetting.SystemFolderEnum folder in Enum.GetValues(typeof(ProjectSetting.SystemFolderEnum)))
            {
                result[SystemFolder(folder)] = 0;
            }
            foreach (DataRow row in db.GetDataTable("select FolderName from MailFolderList where UserGuid=@UserGuid order by ID", p).Rows)
            {
                result[row["FolderName"].ToString()] = 0;
            }
            foreach (string table in new[] { "Inbox", "Sent" })
            {
                foreach (DataRow row in db.GetDataTable("select Folder, count(*) as N from " + table + " where UserGuid=@UserGuid and IsNew='true' group by Folder", p).Rows)
                {
                    string folder = row["Folder"].ToString();
                    if (result.ContainsKey(folder) && IsSentFolder(folder) == (table == "Sent"))
                    {
                        result[folder] = Convert.ToInt32(row["N"]);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 各标签邮件数
        /// </summary>
        public static Dictionary<string, int> SummaryUserEmailByTag(string UserGuid, SqlDataFactory db)
        {
            Dictionary<string, int> result = new Dictionary<string, int>();
            DataTable table = db.GetDataTable("select n.TagName, (select count(*) from MailTagList t where t.UserGuid=n.UserGuid and t.TagName=n.TagName) as N from MailTagNameList n where n.UserGuid=@UserGuid order by n.ID",
                new Dictionary<string, object> { { "@UserGuid", UserGuid } });
            foreach (DataRow row in table.Rows)
            {
                result[row["TagName"].ToString()] = Convert.ToInt32(row["N"]);
            }
            return result;
        }

        #endregion

        #region 邮件列表

        /// <summary>
        /// 邮件列表（一页），RowIndex 为邮件在整个列表中的序号
        /// </summary>
        public static DataTable GetEmailListForMobile(WebMailEngineParameterClass WebMailEngineParameter, out string ErrorMsg, out int TotalResult, out int TotalAttach, out int TotalMail)
        {
            string table = WebMailEngineParameter.MessageType.ToString();
            Dictionary<string, object> p = new Dictionary<string, object>();
            string from = " from " + table + " where " + MailListWhere(WebMailEngineParameter, p);
            int pageSize = WebMailEngineParameter.PageSize;
            int offset = (Math.Max(1, WebMailEngineParameter.PageNo) - 1) * pageSize;
            DataTable result;
            using (SqlDataFactory db = OpenDB())
            {
                TotalResult = ConvertData.ConvertInt(db.GetCellFieldValue("N", "select count(*) as N" + from, p));
                TotalAttach = ConvertData.ConvertInt(db.GetCellFieldValue("N", "select count(*) as N" + from + " and ifnull(Attachments,'') not in ('','[]')", p));
                TotalMail = ConvertData.ConvertInt(db.GetCellFieldValue("N", "select count(*) as N from " + table + " where UserGuid=@UserGuid", p));
                p["@PageSize"] = pageSize;
                p["@Offset"] = offset;
                result = db.GetDataTable("select *" + from + MailListOrder + " limit @PageSize offset @Offset", p);
            }
            result.Columns.Add("RowIndex", typeof(long));
            for (int i = 0; i < result.Rows.Count; i++)
            {
                result.Rows[i]["RowIndex"] = offset + i + 1;
            }
            ErrorMsg = result.Rows.Count == 0 ? "此文件夹中没有邮件！" : "";
            return result;
        }

        /// <summary>
        /// 上一封、下一封邮件（同一列表中 RowIndex 前后的邮件；没有时为 "" 和 0）
        /// </summary>
        public static void GetPreviousNextMailGuidForMobile(SqlDataFactory db, WebMailEngineParameterClass WebMailEngineParameter, long RowIndex, out long PreviousMailRowIndex, out string PreviousMailGuid, out long NextMailRowIndex, out string NextMailGuid, out int Total)
        {
            Dictionary<string, object> p = new Dictionary<string, object>();
            string from = " from " + WebMailEngineParameter.MessageType + " where " + MailListWhere(WebMailEngineParameter, p);
            Total = ConvertData.ConvertInt(db.GetCellFieldValue("N", "select count(*) as N" + from, p));
            Func<long, string> guidAt = index =>
            {
                if (index < 1)
                {
                    return "";
                }
                p["@Offset"] = index - 1;
                return db.GetCellFieldValue("MailGuid", "select MailGuid" + from + MailListOrder + " limit 1 offset @Offset", p);
            };
            PreviousMailGuid = guidAt(RowIndex - 1);
            PreviousMailRowIndex = Check.IsNull(PreviousMailGuid) ? 0 : RowIndex - 1;
            NextMailGuid = guidAt(RowIndex + 1);
            NextMailRowIndex = Check.IsNull(NextMailGuid) ? 0 : RowIndex + 1;
        }

        /// <summary>
        /// 删除邮件：收件表的邮件移入废件箱（已在废件箱或彻底删除时删除记录），发件表的邮件删除记录；同时删除其标签
        /// </summary>
        public static AjaxResultModel DeleteEmailForMobile(WebMailEngineParameterClass WebMailEngineParameter, string UserGuid, string MailGuid, bool IsRealDelete)
        {
            using (SqlDataFactory db = OpenDB())
            {
                if (Check.IsNull(MailGuid) || Check.IsNull(db.GetCellFieldValue("ID", "select ID from " + WebMailEngineParameter.MessageType + " where MailGuid=@MailGuid and UserGuid=@UserGuid",
                    new Dictionary<string, object> { { "@UserGuid", UserGuid }, { "@MailGuid", MailGuid } })))
                {
                    return new AjaxResultModel { ErrorMsg = "对不起，邮件记录不存在！" };
                }
            }
            return DeleteEmail(WebMailEngineParameter, new UserInfoModel { UserGuid = UserGuid }, MailGuid, IsRealDelete);
        }

        #endregion
    }
}
