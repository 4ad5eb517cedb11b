// 替身：外部服务器（套件的统一登录服务 WCFUI.SystemFrameworkService）的简易替代；用应用数据库的 UserMailServerAccountMapping 核对帐号与密码
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using PublicFunctions;
using PublicFunctions.DBHelper.RawDBHelper;

namespace WCFUI
{
    /// <summary>
    /// 统一登录服务
    /// </summary>
    public class SystemFrameworkService
    {
        /// <summary>
        /// 核对登录，返回 UserInfoModel 的 JSON
        /// </summary>
        /// <param name="subSystemCode">子系统代码</param>
        /// <param name="username">登录名（帐号名，或邮箱地址）</param>
        /// <param name="password">密码</param>
        public string Check_UserLogin(string subSystemCode, string username, string password)
        {
            return new JavaScriptSerializer().Serialize(CheckAccount(username, password));
        }

        /// <summary>
        /// 核对帐号名（或 @ 前的部分）与密码
        /// </summary>
        internal static UserInfoModel CheckAccount(string username, string password)
        {
            UserInfoModel userInfo = new UserInfoModel();
            string accountName = (username ?? "").Trim();
            if (accountName.Contains("@"))
            {
                accountName = accountName.Split('@').First();
            }

            PublicADONET.UserMailServerAccountMapping mapping = null;
            if (accountName.Length > 0)
            {
                using (SqlDataFactory db = new SqlDataFactory(PublicSetting.RawDBHelper_ApplicationSetting_ConnectionStringKey))
                {
                    mapping = PublicADONET.UserMailServerAccountMapping.Load(db, "MailServerAccountName=@Name",
                        new Dictionary<string, object> { { "@Name", accountName } }).FirstOrDefault();
                }
            }

            if (mapping == null || mapping.Password != (password ?? ""))
            {
                userInfo.IsLoggin = false;
                userInfo.ActionResultMsg = "对不起，用户名或密码错误！";
                return userInfo;
            }

            userInfo.IsLoggin = true;
            userInfo.UserGuid = mapping.UserGuid.ToString();
            userInfo.Username = mapping.MailServerAccountName;
            userInfo.Realname = mapping.Name;
            userInfo.LastLoginDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            userInfo.RoleCodeDictionary = new Dictionary<string, string>();
            userInfo.MainJobDepartmentCodeDictionary = new Dictionary<string, string>();
            userInfo.CookieVerifyCode = userInfo.GenerateCookieVerifyCode();
            return userInfo;
        }
    }
}
