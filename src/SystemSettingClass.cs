/*
 * Static helpers for client mode, client request verification and checking whether an upload file
 * type is allowed.
 */
using System;
using System.Linq;

using PublicFunctions;
using PublicWCFLogic;

namespace MailServer
{
    public class SystemSettingClass
    {
        /// <summary>
        /// 客户端模式
        /// </summary>
        public static bool IsClientMode
        {
            // Client mode is kept per browser in the IsClientMode cookie, written as lower-case
            // "true" or "false".
            get { return PublicFunctions.ConvertData.ConvertToBool(PublicFunctions.Cookie.Read("IsClientMode")); }
            set { PublicFunctions.Cookie.Write("IsClientMode", value.ToString().ToLower()); }
        }


        /// <summary>
        /// 验证client的请求是否有效
        /// </summary>
        public static bool IsValidRequest(string TimeStamp, string VerifyCode, out AjaxResultModel AjaxResultObject)
        {
            AjaxResultObject = new AjaxResultModel();
            // The request is valid only when VerifyCode exactly equals the MD5 of the MD5String
            // setting followed by TimeStamp.
            bool _isvalid = (MD5.MD5Data(PublicFunctions.PublicSetting.MD5String + TimeStamp) == VerifyCode);
            if (!_isvalid)
            {
                AjaxResultObject.ErrorMsg = "无效的验证码，您无权访问此服务！";
            }
            return _isvalid;
        }

        /// <summary>
        /// 是否为服务器端会编译或执行的文件类型（这类文件不允许上传）
        /// </summary>
        public static bool IsServerExecutableFile(string Suffix)
        {
            // A leading dot and letter case are ignored, so ".ASPX" and "aspx" both match; a null
            // Suffix throws.
            return new[] { "aspx", "asmx", "ashx", "asax", "ascx", "master", "svc", "cshtml", "vbhtml", "config" }.Contains(Suffix.TrimStart('.').ToLower());
        }
    }
}
