// 替身：外部服务器（CRM 的人事接口 CRMAPI.HRDataInterface.HRManagementClass）的简易替代；登录核对与统一登录服务替身相同，IP 段限制读表 CommonDataMapping
using System.Collections.Generic;
using PublicFunctions;
using PublicFunctions.DBHelper.RawDBHelper;

namespace CRMAPI.HRDataInterface
{
    /// <summary>
    /// CRM 人事接口
    /// </summary>
    public class HRManagementClass
    {
        /// <summary>
        /// 核对登录
        /// </summary>
        /// <param name="username">登录名</param>
        /// <param name="password">密码</param>
        /// <param name="systemCode">系统代码</param>
        public UserInfoModel CheckUserLogin(string username, string password, string systemCode)
        {
            return WCFUI.SystemFrameworkService.CheckAccount(username, password);
        }

        /// <summary>
        /// 该用户是否启用了 IP 段访问限制（CommonDataMapping 中有其 IPRangeSecurityVerify 记录）
        /// </summary>
        public static bool CheckIsEnableSecurityVerify(string userGuid)
        {
            using (SqlDataFactory db = new SqlDataFactory(PublicSetting.RawDBHelper_ApplicationSetting_ConnectionStringKey))
            {
                return ConvertData.ConvertLong(db.GetCellFieldValue("Total",
                    "select count(*) as Total from CommonDataMapping where MappingType='IPRangeSecurityVerify' and MappingKey=@UserGuid",
                    new Dictionary<string, object> { { "@UserGuid", userGuid } })) > 0;
            }
        }
    }
}
