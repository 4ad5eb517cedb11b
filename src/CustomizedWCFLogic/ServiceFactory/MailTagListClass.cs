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
    /// 邮件标签（表 MailTagList）
    /// </summary>
    public static class MailTagListClass
    {
        /// <summary>
        /// 邮件标签管理页面
        /// </summary>
        public static AjaxResultModel LoadAdminMailTagPage(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo, string AdminMailGuid)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 保存邮件标签
        /// </summary>
        public static AjaxResultModel SaveMailTagListEvent(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo, string AdminMailGuid)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 用户的标签名称列表
        /// </summary>
        public static List<string> GetMailTagList(string UserGuid, SqlDataFactory db)
        {
            throw new NotImplementedException();
        }
    }
}
