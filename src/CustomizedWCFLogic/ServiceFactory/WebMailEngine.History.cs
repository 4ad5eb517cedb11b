using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using PublicFunctions;
using PublicFunctions.MailServer.Message;

namespace CustomizedWCFLogic.ServiceFactory
{
    /// <summary>
    /// 邮件处理引擎：来往记录、地址、签名、定时发送、用户与附件信息
    /// </summary>
    public static partial class WebMailEngine
    {
        #region 来往记录

        /// <summary>
        /// 历史回复（通过 RelatedMailGuid 关联的邮件）
        /// </summary>
        public static AjaxResultModel GetReplyHistory(UserInfoModel UserInfo, string MailGuid)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 邮件来往记录（收到的和发出的）
        /// </summary>
        public static AjaxResultModel GetEmailHistory(string UserGuid, string EmailAddress)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 邮件来往记录（一页）
        /// </summary>
        public static string GetEmailHistory(string UserGuid, string EmailAddress, MessageTypeEnum MessageType, int PageNo, int PageSize, out int TotalResult, out DataTable EmailHistoryTable)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region 地址与签名

        /// <summary>
        /// 查看邮件地址
        /// </summary>
        public static AjaxResultModel ViewEmailAddress(UserInfoModel UserInfo, string EmailAddress)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 联系人和来往地址中匹配关键字的邮件地址
        /// </summary>
        public static List<string> GetSuggestionEmailAddressList(UserInfoModel UserInfo, string Keyword)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 签名内容转为HTML
        /// </summary>
        public static AjaxResultModel GetSing(string Sign)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region 定时发送

        /// <summary>
        /// 服务器时区
        /// </summary>
        public static AjaxResultModel GetTimeZone()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 保存定时发送设置
        /// </summary>
        public static AjaxResultModel SaveTimingSetting(UserInfoModel UserInfo, Dictionary<string, string> TimingSetting)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 启动定时发送
        /// </summary>
        public static AjaxResultModel StartTimingSetting(UserInfoModel UserInfo, string ID)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region 用户与附件

        /// <summary>
        /// 用户信息
        /// </summary>
        public static AjaxResultModel GetUserInfo(UserInfoModel UserInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 附件解析
        /// </summary>
        public static AjaxResultModel AnalysisAtt(long Attachmentid)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
