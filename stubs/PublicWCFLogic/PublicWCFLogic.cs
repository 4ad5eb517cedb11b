// 替身：厂商共享库 PublicWCFLogic 的 ApplicationCache、ApplicationSetting.DictionaryClass 与 HRDataInterface.HRManagementClass.MailServerAccount（后者原对接邮件服务器的帐号库，此处为表 MailServerAccount）
using System.Collections.Generic;
using PublicFunctions;
using PublicFunctions.DBHelper.RawDBHelper;

namespace PublicWCFLogic
{
    /// <summary>
    /// 应用缓存
    /// </summary>
    public static class ApplicationCache
    {
        /// <summary>
        /// 清空缓存（连同 PublicFunctions 的缓存）
        /// </summary>
        public static void ClearApplicationCache()
        {
            PublicFunctions.ApplicationCache.ClearApplicationCache();
        }
    }
}

namespace PublicWCFLogic.ApplicationSetting
{
    /// <summary>
    /// 数据字典（表 SystemDictionary）
    /// </summary>
    public static class DictionaryClass
    {
        /// <summary>
        /// 某分类下某代码的文本（没有时为空字符串）
        /// </summary>
        public static string GetText(string category, string code)
        {
            string text;
            return PublicSetting.GetDictionary(category, false).TryGetValue(code ?? "", out text) ? text : "";
        }
    }
}

namespace PublicWCFLogic.HRDataInterface
{
    /// <summary>
    /// 人事数据接口
    /// </summary>
    public static class HRManagementClass
    {
        /// <summary>
        /// 邮件服务器帐号（表 MailServerAccount）
        /// </summary>
        public static class MailServerAccount
        {
            /// <summary>
            /// 新建邮箱帐号；同一域名下帐号名不可重复
            /// </summary>
            public static AjaxResultModel AddAccount(int domainId, string userGuid, string name, string accountName, string password, ref long accountId)
            {
                AjaxResultModel result = new AjaxResultModel();
                using (SqlDataFactory db = new SqlDataFactory(PublicSetting.RawDBHelper_ApplicationSetting_ConnectionStringKey))
                {
                    Dictionary<string, object> parameters = new Dictionary<string, object>
                    {
                        { "@DomainID", domainId },
                        { "@UserGuid", userGuid },
                        { "@Name", name },
                        { "@AccountName", accountName },
                        { "@Password", password }
                    };

                    if (ConvertData.ConvertLong(db.GetCellFieldValue("Total", "select count(*) as Total from MailServerAccount where DomainID=@DomainID and AccountName=@AccountName", parameters)) > 0)
                    {
                        result.ErrorMsg = "邮箱帐号已存在！";
                        return result;
                    }

                    if (!db.ExecuteSQLBool("insert into MailServerAccount(DomainID,UserGuid,Name,AccountName,Password) values(@DomainID,@UserGuid,@Name,@AccountName,@Password)", parameters))
                    {
                        result.ErrorMsg = "新建邮箱帐号失败！";
                        return result;
                    }

                    accountId = ConvertData.ConvertLong(db.GetCellFieldValue("ID", "select last_insert_rowid() as ID"));
                    result.IsSuccess = true;
                    result.Result = accountId.ToString();
                }
                return result;
            }

            /// <summary>
            /// 修改邮箱帐号密码
            /// </summary>
            public static AjaxResultModel ChangePassword(int domainId, string accountName, string password)
            {
                AjaxResultModel result = new AjaxResultModel();
                using (SqlDataFactory db = new SqlDataFactory(PublicSetting.RawDBHelper_ApplicationSetting_ConnectionStringKey))
                {
                    result.IsSuccess = db.ExecuteSQLBool("update MailServerAccount set Password=@Password where DomainID=@DomainID and AccountName=@AccountName",
                        new Dictionary<string, object> { { "@Password", password }, { "@DomainID", domainId }, { "@AccountName", accountName } });
                }
                if (!result.IsSuccess)
                {
                    result.ErrorMsg = "修改邮箱密码失败！";
                }
                return result;
            }

            /// <summary>
            /// 删除邮箱帐号
            /// </summary>
            public static AjaxResultModel DeleteAccount(string accountName)
            {
                AjaxResultModel result = new AjaxResultModel();
                using (SqlDataFactory db = new SqlDataFactory(PublicSetting.RawDBHelper_ApplicationSetting_ConnectionStringKey))
                {
                    result.IsSuccess = db.ExecuteSQLBool("delete from MailServerAccount where AccountName=@AccountName",
                        new Dictionary<string, object> { { "@AccountName", accountName } });
                }
                if (!result.IsSuccess)
                {
                    result.ErrorMsg = "删除邮箱帐号失败！";
                }
                return result;
            }
        }
    }
}
