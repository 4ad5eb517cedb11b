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
    /// 写信
    /// </summary>
    public static class ComposeClass
    {
        /// <summary>
        /// 写信页面
        /// </summary>
        public static AjaxResultModel LoadComposePage(UserInfoModel UserInfo, ref string ToolBarHTML, bool IsClientMode)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 写信页面（客户端模式）
        /// </summary>
        public static AjaxResultModel LoadComposePage(UserInfoModel UserInfo, out string ToolBarHTML, bool IsClientMode, string TimeStamp, string VerifyCode, string SenderUserGuid, string SenderName)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 发送邮件（读取表单）
        /// </summary>
        public static AjaxResultModel SendEmail(UserInfoModel UserInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 发送邮件
        /// </summary>
        public static AjaxResultModel SendEmailCore(string FromAddress, string SenderUserGuid, string SenderName, bool IsDraft, string DraftMailGuid, bool IsReply, bool IsForward, string RelatedMailGuid, string MailTo, string CC, string BCC, string Subject, string HTMLBody, List<string> AttachmentidList, out MailServer.Sent SentMessageObject)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 用户签名HTML
        /// </summary>
        public static string GetSignatureHTML(string UserGuid)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 回复、转发时引用的原邮件HTML
        /// </summary>
        public static string GetReplyForwardMailHTML(string UserGuid, string MessageType, Dictionary<string, string> MailDictionary, bool IsReply)
        {
            throw new NotImplementedException();
        }
    }
}
