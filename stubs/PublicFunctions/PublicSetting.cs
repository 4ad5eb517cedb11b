// 替身：公共设置与应用缓存 PublicSetting、ApplicationCache、MailServerDomainModel（原为厂商共享库 PublicFunctions 的同名类）
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Web;
using PublicFunctions.DBHelper.RawDBHelper;

namespace PublicFunctions
{
    #region MailServerDomainModel

    /// <summary>
    /// 邮件服务器域名（表 MailServerDomain）
    /// </summary>
    public class MailServerDomainModel
    {
        /// <summary>
        /// 域名 ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 域名
        /// </summary>
        public string DomainName { get; set; }
    }

    #endregion

    #region PublicSetting

    /// <summary>
    /// 公共设置（取自 appSettings 与数据库）
    /// </summary>
    public static class PublicSetting
    {
        #region 缓存字段

        /// <summary>
        /// 缓存锁
        /// </summary>
        private static readonly object CacheLock = new object();

        /// <summary>
        /// 域名缓存
        /// </summary>
        private static Dictionary<int, MailServerDomainModel> mailServerDomainDictionary;

        /// <summary>
        /// 数据字典缓存
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> DictionaryCache = new Dictionary<string, Dictionary<string, string>>();

        #endregion

        #region appSettings

        /// <summary>
        /// MD5 加密串
        /// </summary>
        public static string MD5String { get { return AppSetting("MD5String"); } }

        /// <summary>
        /// 空 GUID
        /// </summary>
        public static string NullGuid { get { return "00000000-0000-0000-0000-000000000000"; } }

        /// <summary>
        /// 版权验证页面
        /// </summary>
        public static string VerifyCopyRightPage { get { return "~/VerifyCopyRight.aspx"; } }

        /// <summary>
        /// 应用数据库的连接字符串名称
        /// </summary>
        public static string RawDBHelper_ApplicationSetting_ConnectionStringKey { get { return AppSetting("RawDBHelper_ApplicationSetting_ConnectionStringKey"); } }

        /// <summary>
        /// CRM 数据库的连接字符串名称
        /// </summary>
        public static string RawDBHelper_CRM_ConnectionStringKey { get { return AppSetting("RawDBHelper_CRM_ConnectionStringKey"); } }

        /// <summary>
        /// 系统框架地址
        /// </summary>
        public static string SystemFrameWorkBaseURL { get { return AppSetting("SystemFrameWorkBaseURL"); } }

        /// <summary>
        /// 系统框架物理路径（未设置时为本站点目录，不带末尾斜杠）
        /// </summary>
        public static string SystemFrameWorkPhysicalPath
        {
            get
            {
                string path = AppSetting("SystemFrameWorkPhysicalPath");
                return string.IsNullOrWhiteSpace(path) ? (HttpRuntime.AppDomainAppPath ?? "").TrimEnd('/', '\\') : path;
            }
        }

        /// <summary>
        /// 邮件系统地址
        /// </summary>
        public static string MailServerSystemURL { get { return AppSetting("MailServerSystemURL"); } }

        /// <summary>
        /// 读取 appSettings（没有时为空字符串）
        /// </summary>
        private static string AppSetting(string key)
        {
            return ConfigurationManager.AppSettings[key] ?? "";
        }

        #endregion

        #region 数据库设置

        /// <summary>
        /// 系统管理员（appSettings AdministratorUserGuid 指定的帐号）
        /// </summary>
        public static UserInfoModel Administrator
        {
            get
            {
                string userGuid = AppSetting("AdministratorUserGuid");
                UserInfoModel administrator = new UserInfoModel
                {
                    UserGuid = userGuid,
                    Username = "",
                    Realname = "",
                    RoleCodeDictionary = new Dictionary<string, string>(),
                    MainJobDepartmentCodeDictionary = new Dictionary<string, string>()
                };

                using (SqlDataFactory db = new SqlDataFactory(RawDBHelper_ApplicationSetting_ConnectionStringKey))
                {
                    Dictionary<string, string> row = db.GetCellRowDictionary("select MailServerAccountName,Name from UserMailServerAccountMapping where UserGuid=@UserGuid",
                        new Dictionary<string, object> { { "@UserGuid", userGuid } }, true);
                    if (row.Count > 0)
                    {
                        administrator.Username = row["MailServerAccountName"];
                        administrator.Realname = row["Name"];
                    }
                }
                return administrator;
            }
        }

        /// <summary>
        /// 邮件服务器域名字典（ID -> 域名），缓存至 ApplicationCache.ClearApplicationCache()
        /// </summary>
        public static Dictionary<int, MailServerDomainModel> MailServerDomainDictionary
        {
            get
            {
                lock (CacheLock)
                {
                    if (mailServerDomainDictionary == null)
                    {
                        Dictionary<int, MailServerDomainModel> domains = new Dictionary<int, MailServerDomainModel>();
                        using (SqlDataFactory db = new SqlDataFactory(RawDBHelper_ApplicationSetting_ConnectionStringKey))
                        {
                            foreach (DataRow row in db.GetDataTable("select ID,DomainName from MailServerDomain order by ID", null).Rows)
                            {
                                int id = ConvertData.ConvertInt(row["ID"]);
                                domains[id] = new MailServerDomainModel { ID = id, DomainName = row["DomainName"] is DBNull ? "" : row["DomainName"].ToString() };
                            }
                        }
                        mailServerDomainDictionary = domains;
                    }
                    return mailServerDomainDictionary;
                }
            }
        }

        /// <summary>
        /// 数据字典：某分类下的 代码 -> 文本（表 SystemDictionary）
        /// </summary>
        /// <param name="name">分类名称</param>
        /// <param name="refresh">是否重新读取</param>
        public static Dictionary<string, string> GetDictionary(string name, bool refresh)
        {
            lock (CacheLock)
            {
                Dictionary<string, string> dictionary;
                if (refresh || !DictionaryCache.TryGetValue(name ?? "", out dictionary))
                {
                    dictionary = new Dictionary<string, string>();
                    using (SqlDataFactory db = new SqlDataFactory(RawDBHelper_ApplicationSetting_ConnectionStringKey))
                    {
                        DataTable table = db.GetDataTable("select Code,Text from SystemDictionary where Category=@Category order by ID",
                            new Dictionary<string, object> { { "@Category", name } });
                        foreach (DataRow row in table.Rows)
                        {
                            string code = row["Code"] is DBNull ? "" : row["Code"].ToString();
                            dictionary[code] = row["Text"] is DBNull ? "" : row["Text"].ToString();
                        }
                    }
                    DictionaryCache[name ?? ""] = dictionary;
                }
                return dictionary;
            }
        }

        /// <summary>
        /// 清空缓存
        /// </summary>
        internal static void ClearCache()
        {
            lock (CacheLock)
            {
                mailServerDomainDictionary = null;
                DictionaryCache.Clear();
            }
        }

        #endregion
    }

    #endregion

    #region ApplicationCache

    /// <summary>
    /// 应用缓存
    /// </summary>
    public static class ApplicationCache
    {
        /// <summary>
        /// 清空公共设置的缓存（域名、数据字典）
        /// </summary>
        public static void ClearApplicationCache()
        {
            PublicSetting.ClearCache();
        }
    }

    #endregion
}
