using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PublicFunctions;
using SqlDataFactory = PublicFunctions.DBHelper.RawDBHelper.SqlDataFactory;

namespace CustomizedWCFLogic.ServiceFactory
{
    /// <summary>
    /// 邮件处理引擎：Web 服务（手机版）
    /// </summary>
    public static partial class WebMailEngine
    {
        #region 统计

        /// <summary>
        /// 各文件夹未读邮件数
        /// </summary>
        public static Dictionary<string, int> SummaryUserEmail(string UserGuid, SqlDataFactory db)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 各标签邮件数
        /// </summary>
        public static Dictionary<string, int> SummaryUserEmailByTag(string UserGuid, SqlDataFactory db)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region 邮件列表

        /// <summary>
        /// 邮件列表（一页）
        /// </summary>
        public static DataTable GetEmailListForMobile(WebMailEngineParameterClass WebMailEngineParameter, out string ErrorMsg, out int TotalResult, out int TotalAttach, out int TotalMail)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 上一封、下一封邮件
        /// </summary>
        public static void GetPreviousNextMailGuidForMobile(SqlDataFactory db, WebMailEngineParameterClass WebMailEngineParameter, long RowIndex, out long PreviousMailRowIndex, out string PreviousMailGuid, out long NextMailRowIndex, out string NextMailGuid, out int Total)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 删除邮件
        /// </summary>
        public static AjaxResultModel DeleteEmailForMobile(WebMailEngineParameterClass WebMailEngineParameter, string UserGuid, string MailGuid, bool IsRealDelete)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
