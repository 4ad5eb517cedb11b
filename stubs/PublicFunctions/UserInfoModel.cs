// 替身：登录用户信息模型（原为厂商共享库 PublicFunctions 的 UserInfoModel）
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace PublicFunctions
{
    /// <summary>
    /// 登录用户信息（存于 Cookie，以 CookieVerifyCode 防伪）
    /// </summary>
    public class UserInfoModel
    {
        #region 属性

        /// <summary>
        /// 是否已登录
        /// </summary>
        public bool IsLoggin { get; set; }

        /// <summary>
        /// 用户 GUID
        /// </summary>
        public string UserGuid { get; set; }

        /// <summary>
        /// 登录名
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public string Realname { get; set; }

        /// <summary>
        /// 最后登录时间
        /// </summary>
        public string LastLoginDate { get; set; }

        /// <summary>
        /// 角色代码字典
        /// </summary>
        public Dictionary<string, string> RoleCodeDictionary { get; set; }

        /// <summary>
        /// 主职部门代码字典
        /// </summary>
        public Dictionary<string, string> MainJobDepartmentCodeDictionary { get; set; }

        /// <summary>
        /// Cookie 校验码
        /// </summary>
        public string CookieVerifyCode { get; set; }

        /// <summary>
        /// 操作结果信息（登录失败原因）
        /// </summary>
        public string ActionResultMsg { get; set; }

        /// <summary>
        /// 是否有效：已登录且校验码与身份信息相符（伪造的 Cookie 不通过）
        /// </summary>
        [ScriptIgnore]
        public bool IsValid
        {
            get { return IsLoggin && !string.IsNullOrEmpty(CookieVerifyCode) && CookieVerifyCode == GenerateCookieVerifyCode(); }
        }

        #endregion

        #region 方法

        /// <summary>
        /// 生成 Cookie 校验码：MD5(MD5String + 身份字段)
        /// </summary>
        public string GenerateCookieVerifyCode()
        {
            return MD5.MD5Data(PublicSetting.MD5String + UserGuid + Username + Realname + LastLoginDate);
        }

        #endregion
    }
}
