/*
 * Holds the mail center's settings and small helpers: login mode from appSettings, the header menu
 * categories with their display names, a user's mailbox role, the mail site's base URL, the
 * print-page logo block and the verify code for viewing a mail without logging in. All members are
 * static and keep no state between calls. Each value is read or rebuilt from configuration,
 * PublicSetting or the mail server interface when it is accessed.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using PublicFunctions;

namespace CustomizedWCFLogic
{
    /// <summary>
    /// 邮件中心项目设置
    /// </summary>
    public static class ProjectSetting
    {
        #region 枚举

        /// <summary>
        /// 页面头部菜单分类
        /// </summary>
        public enum PageHeaderMenuCategoryEnum
        {
            Mail,
            Email,
            通讯录,
            邮件检索,
            More
        }

        /// <summary>
        /// 用户邮箱权限
        /// </summary>
        public enum UserMailServerRoleEnum
        {
            Normal,
            User,
            邮件
        }

        /// <summary>
        /// 登录账号模式
        /// </summary>
        public enum UserLoginModeEnum
        {
            MailServer,
            HRSystem,
            HRManagement
        }

        /// <summary>
        /// 系统文件夹
        /// </summary>
        public enum SystemFolderEnum
        {
            InBox,
            Draft,
            Sent,
            Trash,
            Spam
        }

        #endregion

        #region 设置

        /// <summary>
        /// 登录账号模式（appSettings: UserLoginMode，默认 MailServer）
        /// </summary>
        public static UserLoginModeEnum UserLoginMode
        {
            // Parses the raw UserLoginMode appSetting through ConvertData.ConvertStringToEnum on
            // every read, so a changed config value takes effect without restarting anything in
            // this class.
            get { return ConvertData.ConvertStringToEnum<UserLoginModeEnum>(ConfigurationManager.AppSettings["UserLoginMode"]); }
        }

        /// <summary>
        /// 页面头部菜单分类及显示名称
        /// </summary>
        public static Dictionary<PageHeaderMenuCategoryEnum, string> PageHeaderMenuCategoryDictionary
        {
            get
            {
                // A new dictionary is built on every read, so a caller that edits the returned
                // instance changes nothing seen by later callers.
                return new Dictionary<PageHeaderMenuCategoryEnum, string>
                {
                    { PageHeaderMenuCategoryEnum.Mail, "邮件" },
                    { PageHeaderMenuCategoryEnum.Email, "写信" },
                    { PageHeaderMenuCategoryEnum.通讯录, "通讯录" },
                    { PageHeaderMenuCategoryEnum.邮件检索, "邮件检索" },
                    { PageHeaderMenuCategoryEnum.More, "设置" }
                };
            }
        }

        /// <summary>
        /// 用户有权访问的页面头部菜单分类
        /// </summary>
        public static List<PageHeaderMenuCategoryEnum> GetPermissionPageHeaderMenuCategoryList(string UserGuid)
        {
            // Returns all five dictionary keys, so every caller gets the full menu.
            return PageHeaderMenuCategoryDictionary.Keys.ToList();
        }

        /// <summary>
        /// 用户邮箱权限：开通了邮箱的为 User，否则为 Normal
        /// </summary>
        public static UserMailServerRoleEnum GetUserMailServerRole(string UserGuid)
        {
            // Only two roles come out of this check: Normal when the user has no mail server
            // account mapping, and User when one exists.
            return PublicFunctions.MailServer.MailServerInterface.GetUserMailServerAccountMapping(UserGuid) == null ? UserMailServerRoleEnum.Normal : UserMailServerRoleEnum.User;
        }

        /// <summary>
        /// 邮箱系统的地址（MailServerSystemURL 所在的目录）
        /// </summary>
        public static string WebsiteBaseURL
        {
            get { return PublicSetting.MailServerSystemURL.Substring(0, PublicSetting.MailServerSystemURL.LastIndexOf("/")) + "/"; }
        }

        /// <summary>
        /// 打印页面的网站标志
        /// </summary>
        public static string GetWebsiteLogoPrint(string LogoURL = "")
        {
            // With no logo URL, the PageTitle appSetting is shown as HTML-encoded text. Otherwise
            // the URL is attribute-encoded into an img tag.
            return Check.IsNull(LogoURL)
                ? "<div class='WebsiteLogoPrint'>" + System.Web.HttpUtility.HtmlEncode(ConfigurationManager.AppSettings["PageTitle"]) + "</div>"
                : "<div class='WebsiteLogoPrint'><img src=\"" + System.Web.HttpUtility.HtmlAttributeEncode(LogoURL) + "\" alt=\"\" /></div>";
        }

        #endregion

        #region 免登录链接

        /// <summary>
        /// 免登录链接
        /// </summary>
        public static class BlindLink
        {
            /// <summary>
            /// 免登录查看邮件的验证码
            /// </summary>
            public static string GenerateViewMailVerifyCodeNotLogin(string MailGuid)
            {
                // Hashes the configured MD5String followed by the lower-cased mail guid.
                // Lower-casing makes upper- and lower-case forms of one guid give the same code,
                // and a null guid is hashed as an empty string.
                return MD5.MD5Data(PublicSetting.MD5String + (MailGuid ?? "").ToLower());
            }
        }

        #endregion
    }
}
