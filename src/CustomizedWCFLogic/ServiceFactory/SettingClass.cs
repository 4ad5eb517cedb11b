using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using PublicFunctions;
using SqlDataFactory = PublicFunctions.DBHelper.RawDBHelper.SqlDataFactory;
using static CustomizedWCFLogic.ServiceFactory.WebMailEngine;

namespace CustomizedWCFLogic.ServiceFactory
{
    /// <summary>
    /// 设置
    /// </summary>
    public static class SettingClass
    {
        /// <summary>
        /// 设置页面
        /// </summary>
        public static AjaxResultModel LoadSettingPage(PublicFunctions.MailServer.Accounts.AccountClass Account, UserInfoModel UserInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 保存设置
        /// </summary>
        public static AjaxResultModel SaveSetting(UserInfoModel UserInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 修改密码页面
        /// </summary>
        public static AjaxResultModel LoadChangePasswordPage(UserInfoModel UserInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        public static AjaxResultModel ChangePassword(UserInfoModel UserInfo)
        {
            throw new NotImplementedException();
        }
    }
}
