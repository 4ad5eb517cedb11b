using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PublicFunctions;

namespace CustomizedWCFLogic.ServiceFactory
{
    /// <summary>
    /// 邮件处理引擎：邮件操作、文件夹、标签、检索、垃圾邮件举报
    /// </summary>
    public static partial class WebMailEngine
    {
        #region 邮件操作

        /// <summary>
        /// 删除邮件（移到已删除，或彻底删除）
        /// </summary>
        public static AjaxResultModel DeleteEmail(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo, string MailGuidList, bool IsRealDelete)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 全部标为已读
        /// </summary>
        public static AjaxResultModel MarkAllRead(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 标为已读/未读
        /// </summary>
        public static AjaxResultModel MarkRead(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo, string MailGuidList, bool MarkIsNew)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 标星/取消标星
        /// </summary>
        public static AjaxResultModel MarkStar(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo, string MailGuidList, bool MarkIsStar)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 移动到文件夹
        /// </summary>
        public static AjaxResultModel MoveFolder(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo, string MailGuidList, string MoveFolder)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 取消全部标签
        /// </summary>
        public static AjaxResultModel BulkCancelAllTag(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo, string MailGuidList)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 清空文件夹
        /// </summary>
        public static AjaxResultModel ClearFolder(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo, string ClearFolder)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region 管理页面

        /// <summary>
        /// 文件夹管理页面
        /// </summary>
        public static AjaxResultModel LoadMailFolderAdminPage(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 标签管理页面
        /// </summary>
        public static AjaxResultModel LoadMailTagNameAdminPage(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 全文检索页面
        /// </summary>
        public static AjaxResultModel LoadFullSearchPage(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region 垃圾邮件

        /// <summary>
        /// 垃圾邮件举报页面
        /// </summary>
        public static AjaxResultModel LoadMailSpamReportPage(UserInfoModel UserInfo, string MailGuidList)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 提交垃圾邮件举报
        /// </summary>
        public static AjaxResultModel SubmitMailSpamReport(UserInfoModel UserInfo, string MailGuidList)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
