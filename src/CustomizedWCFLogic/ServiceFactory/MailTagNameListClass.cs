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
    /// 标签名称（表 MailTagNameList）
    /// </summary>
    public static class MailTagNameListClass
    {
        /// <summary>
        /// 新建标签页面
        /// </summary>
        public static AjaxResultModel Load_AddNew_Page(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 新建标签
        /// </summary>
        public static AjaxResultModel AddNewEvent(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 编辑标签页面
        /// </summary>
        public static AjaxResultModel Load_Edit_Page(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 编辑标签
        /// </summary>
        public static AjaxResultModel EditEvent(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 删除标签（去掉邮件上的此标签）
        /// </summary>
        public static AjaxResultModel DeleteEvent(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo, string DeleteTag)
        {
            throw new NotImplementedException();
        }
    }
}
