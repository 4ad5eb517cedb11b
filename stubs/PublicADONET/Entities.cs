// 替身：应用数据库实体（原为厂商共享库 PublicADONET 的实体类与数据上下文 ApplicationSettingEntities；此处经 SqlDataFactory 从 SQLite 读取）
using System;
using System.Collections.Generic;
using System.Data;
using PublicFunctions;
using PublicFunctions.DBHelper.RawDBHelper;

namespace PublicADONET
{
    #region UserMailServerAccountMapping

    /// <summary>
    /// 用户与邮箱帐号的对应（表 UserMailServerAccountMapping）
    /// </summary>
    public class UserMailServerAccountMapping
    {
        /// <summary>
        /// 用户 GUID
        /// </summary>
        public Guid UserGuid { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 邮箱帐号名
        /// </summary>
        public string MailServerAccountName { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 邮箱域名 ID
        /// </summary>
        public int MailServerDomainID { get; set; }

        /// <summary>
        /// 邮件服务器上的帐号 ID
        /// </summary>
        public long MailServerAccountID { get; set; }

        /// <summary>
        /// 是否有效
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// 按条件读取（条件为空时读取全部）
        /// </summary>
        internal static List<UserMailServerAccountMapping> Load(SqlDataFactory db, string where, Dictionary<string, object> parameters)
        {
            List<UserMailServerAccountMapping> list = new List<UserMailServerAccountMapping>();
            DataTable table = db.GetDataTable("select UserGuid,Name,MailServerAccountName,Password,MailServerDomainID,MailServerAccountID,IsValid from UserMailServerAccountMapping"
                + (string.IsNullOrEmpty(where) ? "" : " where " + where) + " order by ID", parameters);
            foreach (DataRow row in table.Rows)
            {
                Guid userGuid;
                Guid.TryParse(row["UserGuid"].ToString(), out userGuid);
                list.Add(new UserMailServerAccountMapping
                {
                    UserGuid = userGuid,
                    Name = row["Name"].ToString(),
                    MailServerAccountName = row["MailServerAccountName"].ToString(),
                    Password = row["Password"].ToString(),
                    MailServerDomainID = ConvertData.ConvertInt(row["MailServerDomainID"]),
                    MailServerAccountID = ConvertData.ConvertLong(row["MailServerAccountID"]),
                    IsValid = ConvertData.ConvertToBool(row["IsValid"])
                });
            }
            return list;
        }
    }

    #endregion

    #region AllFilesAttachment

    /// <summary>
    /// 附件（表 AllFilesAttachment）
    /// </summary>
    public class AllFilesAttachment
    {
        /// <summary>
        /// 附件 ID
        /// </summary>
        public long attachmentid { get; set; }

        /// <summary>
        /// 子系统代码
        /// </summary>
        public string SubSystemCode { get; set; }

        /// <summary>
        /// 所属表名
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// 业务键
        /// </summary>
        public string BusinessKey { get; set; }

        /// <summary>
        /// 文件地址
        /// </summary>
        public string fileurl { get; set; }

        /// <summary>
        /// 原文件名
        /// </summary>
        public string oldfilename { get; set; }

        /// <summary>
        /// 上传人 GUID
        /// </summary>
        public string Initiateuserguid { get; set; }

        /// <summary>
        /// 上传人姓名
        /// </summary>
        public string Initiateusername { get; set; }

        /// <summary>
        /// 上传时间
        /// </summary>
        public DateTime uploadtime { get; set; }

        /// <summary>
        /// 文件大小（字节）
        /// </summary>
        public int filesize { get; set; }

        /// <summary>
        /// 下载次数
        /// </summary>
        public int downloadtimes { get; set; }
    }

    #endregion

    #region ApplicationSettingEntities

    /// <summary>
    /// 应用数据库的数据上下文
    /// </summary>
    public class ApplicationSettingEntities : IDisposable
    {
        /// <summary>
        /// 已读取的对应表
        /// </summary>
        private List<UserMailServerAccountMapping> userMailServerAccountMapping;

        /// <summary>
        /// 表 UserMailServerAccountMapping 的全部行（首次访问时读取）
        /// </summary>
        public List<UserMailServerAccountMapping> UserMailServerAccountMapping
        {
            get
            {
                if (userMailServerAccountMapping == null)
                {
                    using (SqlDataFactory db = new SqlDataFactory(PublicSetting.RawDBHelper_ApplicationSetting_ConnectionStringKey))
                    {
                        userMailServerAccountMapping = PublicADONET.UserMailServerAccountMapping.Load(db, null, null);
                    }
                }
                return userMailServerAccountMapping;
            }
        }

        /// <summary>
        /// 释放（数据已在读取时关闭连接）
        /// </summary>
        public void Dispose()
        {
            userMailServerAccountMapping = null;
        }
    }

    #endregion
}
