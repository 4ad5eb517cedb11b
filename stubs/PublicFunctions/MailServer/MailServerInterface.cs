// 替身：邮件服务器接口 MailServer.MailServerInterface、MailServer.Accounts.AccountClass、MailServer.Message.MessageTypeEnum（原为厂商共享库 PublicFunctions 中对接邮件服务器的部分；此处读应用数据库）
using System.Collections.Generic;
using System.Linq;
using PublicFunctions.DBHelper.RawDBHelper;
using PublicFunctions.MailServer.Accounts;

namespace PublicFunctions.MailServer.Message
{
    /// <summary>
    /// 邮件类型（同时也是表名）
    /// </summary>
    public enum MessageTypeEnum
    {
        /// <summary>收件</summary>
        Inbox,
        /// <summary>发件</summary>
        Sent
    }
}

namespace PublicFunctions.MailServer.Accounts
{
    /// <summary>
    /// 用户的邮箱帐号
    /// </summary>
    public class AccountClass
    {
        /// <summary>
        /// 邮件服务器上的帐号 ID
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// 域名 ID
        /// </summary>
        public int DomainID { get; set; }

        /// <summary>
        /// 帐号名
        /// </summary>
        public string AccountName { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 邮箱地址（帐号名@域名）
        /// </summary>
        public string Address { get; set; }
    }
}

namespace PublicFunctions.MailServer
{
    /// <summary>
    /// 邮件服务器接口
    /// </summary>
    public static class MailServerInterface
    {
        #region 设置

        /// <summary>
        /// 邮件服务器是否已设置域名
        /// </summary>
        public static bool IsValidMailServerSetting(ref AjaxResultModel ajaxResult)
        {
            if (ajaxResult == null)
            {
                ajaxResult = new AjaxResultModel();
            }

            using (SqlDataFactory db = new SqlDataFactory(PublicSetting.RawDBHelper_ApplicationSetting_ConnectionStringKey))
            {
                if (ConvertData.ConvertLong(db.GetCellFieldValue("Total", "select count(*) as Total from MailServerDomain")) > 0)
                {
                    return true;
                }
            }

            ajaxResult.IsSuccess = false;
            ajaxResult.ErrorMsg = "邮件服务器域名未设置！";
            return false;
        }

        #endregion

        #region 帐号

        /// <summary>
        /// 用户有效的邮箱对应记录（没有或已冻结时为 null）
        /// </summary>
        public static PublicADONET.UserMailServerAccountMapping GetUserMailServerAccountMapping(string userGuid)
        {
            using (SqlDataFactory db = new SqlDataFactory(PublicSetting.RawDBHelper_ApplicationSetting_ConnectionStringKey))
            {
                return PublicADONET.UserMailServerAccountMapping.Load(db, "UserGuid=@UserGuid and IsValid='true'",
                    new Dictionary<string, object> { { "@UserGuid", userGuid } }).FirstOrDefault();
            }
        }

        /// <summary>
        /// 按邮箱地址（帐号名@域名，或只有帐号名）取对应记录（没有时为 null）
        /// </summary>
        public static PublicADONET.UserMailServerAccountMapping GetUserMailServerAccountMappingByEmailAddress(string emailAddress)
        {
            string address = (emailAddress ?? "").Trim();
            using (SqlDataFactory db = new SqlDataFactory(PublicSetting.RawDBHelper_ApplicationSetting_ConnectionStringKey))
            {
                int at = address.LastIndexOf('@');
                if (at < 0)
                {
                    return PublicADONET.UserMailServerAccountMapping.Load(db, "MailServerAccountName=@Name and IsValid='true'",
                        new Dictionary<string, object> { { "@Name", address } }).FirstOrDefault();
                }

                string domainId = db.GetCellFieldValue("ID", "select ID from MailServerDomain where DomainName=@DomainName",
                    new Dictionary<string, object> { { "@DomainName", address.Substring(at + 1) } });
                if (Check.IsNull(domainId))
                {
                    return null;
                }

                return PublicADONET.UserMailServerAccountMapping.Load(db, "MailServerAccountName=@Name and MailServerDomainID=@DomainID and IsValid='true'",
                    new Dictionary<string, object> { { "@Name", address.Substring(0, at) }, { "@DomainID", ConvertData.ConvertInt(domainId) } }).FirstOrDefault();
            }
        }

        /// <summary>
        /// 用户的邮箱地址（没有时为空字符串）
        /// </summary>
        public static string GetEmailAddress(string userGuid)
        {
            AjaxResultModel ajaxResult;
            AccountClass account = GetAccountClass(userGuid, out ajaxResult);
            return account == null ? "" : account.Address;
        }

        /// <summary>
        /// 用户的邮箱帐号（没有开通时为 null，并给出错误信息）
        /// </summary>
        public static AccountClass GetAccountClass(string userGuid, out AjaxResultModel ajaxResult)
        {
            ajaxResult = new AjaxResultModel();
            PublicADONET.UserMailServerAccountMapping mapping = GetUserMailServerAccountMapping(userGuid);
            MailServerDomainModel domain;
            if (mapping == null || !PublicSetting.MailServerDomainDictionary.TryGetValue(mapping.MailServerDomainID, out domain))
            {
                ajaxResult.ErrorMsg = "对不起，您还没有开通邮箱！";
                return null;
            }

            ajaxResult.IsSuccess = true;
            return new AccountClass
            {
                ID = mapping.MailServerAccountID,
                DomainID = mapping.MailServerDomainID,
                AccountName = mapping.MailServerAccountName,
                Name = mapping.Name,
                Address = mapping.MailServerAccountName + "@" + domain.DomainName
            };
        }

        #endregion
    }
}
