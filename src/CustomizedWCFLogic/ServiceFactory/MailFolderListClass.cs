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
    /// 自定义文件夹（表 MailFolderList）
    /// </summary>
    public static class MailFolderListClass
    {
        /// <summary>
        /// 新建文件夹页面
        /// </summary>
        public static AjaxResultModel Load_AddNew_Page(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 新建文件夹
        /// </summary>
        public static AjaxResultModel AddNewEvent(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 编辑文件夹页面
        /// </summary>
        public static AjaxResultModel Load_Edit_Page(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 编辑文件夹
        /// </summary>
        public static AjaxResultModel EditEvent(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 删除文件夹（其中的邮件回到收件箱）
        /// </summary>
        public static AjaxResultModel DeleteEvent(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo, string DeleteFolder)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 用户的文件夹名称列表
        /// </summary>
        public static List<string> GetFolderNameList(string UserGuid, SqlDataFactory db)
        {
            throw new NotImplementedException();
        }
    }
}
