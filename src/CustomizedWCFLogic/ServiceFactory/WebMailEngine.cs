using System;
using System.Collections.Generic;
using System.Linq;
using PublicFunctions;
using PublicFunctions.MailServer.Message;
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
                this.Folder = SystemFolder(ProjectSetting.SystemFolderEnum.InBox);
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
                if (!Check.IsNull(folder))
                {
                    this.Folder = folder;
                }
                this.Tag = PublicFunctions.PublicFunctions.GetDataFromDictionary("Tag", RequestDictionary, "", true);
                this.Keyword = PublicFunctions.PublicFunctions.GetDataFromDictionary("Keyword", RequestDictionary, "", true);
                this.PageNo = Math.Max(1, ConvertData.ConvertInt(PublicFunctions.PublicFunctions.GetDataFromDictionary("PageNo", RequestDictionary, "1", true)));
                int pagesize = ConvertData.ConvertInt(PublicFunctions.PublicFunctions.GetDataFromDictionary("PageSize", RequestDictionary, "20", true));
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
            return Folder == ProjectSetting.SystemFolderEnum.InBox ? "Inbox" : Folder.ToString();
        }

        /// <summary>
        /// 是否存放在 Sent 表中的文件夹（发件箱、草稿箱）
        /// </summary>
        internal static bool IsSentFolder(string Folder)
        {
            return string.Equals(Folder, "Sent", StringComparison.OrdinalIgnoreCase) || string.Equals(Folder, "Draft", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 打开应用数据库
        /// </summary>
        internal static SqlDataFactory OpenDB()
        {
            return new SqlDataFactory(PublicSetting.RawDBHelper_ApplicationSetting_ConnectionStringKey);
        }

        /// <summary>
        /// 当前时间（数据库格式）
        /// </summary>
        internal static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// 拆分以逗号分隔的邮件GUID列表
        /// </summary>
        internal static List<string> SplitList(string List)
        {
            return (List ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).Where(x => x.Length > 0).Distinct().ToList();
        }

        /// <summary>
        /// 邮件列表的查询条件（用户、文件夹或标签、关键字），参数写入 Parameters；列表按 MailListOrder 排序
        /// </summary>
        internal static string MailListWhere(WebMailEngineParameterClass WebMailEngineParameter, Dictionary<string, object> Parameters)
        {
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
                Parameters["@Keyword"] = "%" + WebMailEngineParameter.Keyword + "%";
                where += " and (Subject like @Keyword or MailFrom like @Keyword or FromAddress like @Keyword or MailTo like @Keyword or HTMLBody like @Keyword)";
            }
            return where;
        }

        /// <summary>
        /// 邮件列表的排序（新邮件在前）；RowIndex 是邮件在此排序中从 1 开始的序号
        /// </summary>
        internal const string MailListOrder = " order by Date desc, ID desc";

        /// <summary>
        /// HTML 编码
        /// </summary>
        internal static string Html(string Text)
        {
            return System.Web.HttpUtility.HtmlEncode(Text ?? "");
        }

        #endregion

        #region 邮箱页面

        /// <summary>
        /// 邮件左侧菜单
        /// </summary>
        public static string GetPageLeftMenuMailHTML(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 邮件列表工具栏
        /// </summary>
        public static string GetToolBarHTML(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 邮件列表
        /// </summary>
        public static string GetEmailList(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo, out string ErrorMsg)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 查看邮件
        /// </summary>
        public static AjaxResultModel ViewMail(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo, string MailGuid, string VerifyCode, long RowIndex, out string ContactHTML, out bool IsOtherFolderMail, bool IsPrint, bool IsMailOnly)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 查看邮件工具栏
        /// </summary>
        public static string GetReadEmailToolBarHTML(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo, string MailGuid, string VerifyCode, long RowIndex, out string ContactHTML)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 显示邮件内容
        /// </summary>
        public static AjaxResultModel DisplayEmail(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo, string MailGuid, string VerifyCode, Dictionary<string, string> MailDictionary, List<string> AttachmentIdList, out string BriefHTML, out bool IsAllImage, bool IsPrint)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 过滤邮件HTML内容（去掉脚本、框架和事件属性）
        /// </summary>
        public static string MailHTMLBodyFilter(string HTMLBody)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 检查新邮件
        /// </summary>
        public static AjaxResultModel CheckNewMessage(UserInfoModel UserInfo)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
