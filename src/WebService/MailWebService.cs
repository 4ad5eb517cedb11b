/*
 * Exposes the webmail back end as ASMX SOAP methods that answer with JSON text. Each web method
 * first passes TimeStamp and VerifyCode to SystemSettingClass.IsValidRequest (SendSystemEmail does
 * this through SendEmail) and works only when it returns true; the reply is always a serialized
 * AjaxResultModel, so payloads such as a mail record travel as a JSON string inside its Result.
 * Listing, viewing and deleting take a serialized WebMailEngineParameterClass and overwrite its
 * UserGuid with the argument. Queries made here open a DBHelper.SqlDataFactory per call inside a
 * using block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Configuration;
using System.Web.Services;
using System.Data;

using PublicFunctions;


using PublicADONET;

using DBHelper = PublicFunctions.DBHelper.RawDBHelper;

using CustomizedWCFLogic.ServiceFactory;

using PublicFunctions.MailServer.Message;

namespace MailServer.WebService
{
    /// <summary>
    /// 邮箱Web接口
    /// </summary>
    [WebService(Namespace = "http://mailserver.example/MailWebService/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class MailWebService : System.Web.Services.WebService
    {
        /// <summary>
        /// 发送邮件服务
        /// </summary>
        /// <param name="TimeStamp">时间戳</param>
        /// <param name="VerifyCode">安全验证码</param>
        /// <param name="SenderUserGuid">SenderUserGuid</param>
        /// <param name="SenderName">SenderName</param>
        /// <param name="IsDraft">IsDraft</param>
        /// <param name="DraftMailGuid">DraftMailGuid</param>
        /// <param name="IsReply">IsReply</param>
        /// <param name="IsForward">IsForward</param>
        /// <param name="RelatedMailGuid">RelatedMailGuid</param>
        /// <param name="MailTo">MailTo</param>
        /// <param name="CC">CC</param>
        /// <param name="BCC">BCC</param>
        /// <param name="Subject">Subject</param>
        /// <param name="HTMLBody">HTMLBody</param>
        /// <param name="AttachmentidList">附件</param>
        /// <returns>处理结果</returns>
        [WebMethod(Description = "<b>说明：</b>发送邮件服务<br />" +
            "public string SendEmail(string TimeStamp, string VerifyCode, string SenderUserGuid, string SenderName, bool IsDraft, string DraftMailGuid, bool IsReply, bool IsForward, string RelatedMailGuid, string MailTo, string CC, string BCC, string Subject, string HTMLBody, string AttachmentidList)")]
        public string SendEmail(string TimeStamp, string VerifyCode, string SenderUserGuid, string SenderName, bool IsDraft, 
            string DraftMailGuid, bool IsReply, bool IsForward, string RelatedMailGuid, string MailTo, string CC, string BCC, 
            string Subject, string HTMLBody, string AttachmentidList)
        {
            // The new model is only a placeholder: IsValidRequest's out parameter replaces it, and
            // when validation fails that replacement is what gets serialized.
            AjaxResultModel returnajax = new AjaxResultModel();
            // Filled by SendEmailCore through its out parameter and read only when the send
            // reports success.
            Sent SentMessageObject = null;
            if (SystemSettingClass.IsValidRequest(TimeStamp, VerifyCode, out returnajax))
            {
                // The attachment string is split on commas into id strings, e.g. "12,15" becomes
                // ["12","15"]; a null or empty string gives an empty list. SendEmailCore's model
                // replaces the validated one, so its IsSuccess and ErrorMsg are returned as they
                // are.
                returnajax = CustomizedWCFLogic.ServiceFactory.ComposeClass.SendEmailCore("", SenderUserGuid, SenderName, IsDraft,
                    DraftMailGuid, IsReply, IsForward, RelatedMailGuid, MailTo, CC, BCC, Subject, HTMLBody,
                    PublicFunctions.Check.IsNull(AttachmentidList) ? new List<string>() : AttachmentidList.Split(',').ToList(), out SentMessageObject);

                if (returnajax.IsSuccess)
                {
                    // On success Result carries the sent message as its own JSON string, so
                    // clients parse the reply twice: once for the model, then again for Result.
                    returnajax.Result = PublicFunctions.Serializer.SerializeJSON(SentMessageObject);
                }
            }
            return PublicFunctions.Serializer.SerializeJSON(returnajax);
        }


        /// <summary>
        /// 发送系统邮件服务
        /// </summary>
        /// <param name="TimeStamp">时间戳</param>
        /// <param name="VerifyCode">安全验证码</param>
        /// <param name="IsDraft">IsDraft</param>
        /// <param name="DraftMailGuid">DraftMailGuid</param>
        /// <param name="IsReply">IsReply</param>
        /// <param name="IsForward">IsForward</param>
        /// <param name="RelatedMailGuid">RelatedMailGuid</param>
        /// <param name="MailTo">MailTo</param>
        /// <param name="CC">CC</param>
        /// <param name="BCC">BCC</param>
        /// <param name="Subject">Subject</param>
        /// <param name="HTMLBody">HTMLBody</param>
        /// <param name="AttachmentidList">附件</param>
        /// <returns>处理结果</returns>
        [WebMethod(Description = "<b>说明：</b>发送系统邮件服务<br />" +
            "public string SendEmail(string TimeStamp, string VerifyCode, bool IsDraft, string DraftMailGuid, bool IsReply, bool IsForward, string RelatedMailGuid, string MailTo, string CC, string BCC, string Subject, string HTMLBody, string AttachmentidList)")]
        public string SendSystemEmail(string TimeStamp, string VerifyCode, bool IsDraft,
            string DraftMailGuid, bool IsReply, bool IsForward, string RelatedMailGuid, string MailTo, string CC, string BCC,
            string Subject, string HTMLBody, string AttachmentidList)
        {
            // Sends as the configured administrator, using its UserGuid and Realname as the
            // sender; the request check happens inside SendEmail, so it runs once.
            PublicFunctions.UserInfoModel Admin = PublicFunctions.PublicSetting.Administrator;
            return SendEmail(TimeStamp, VerifyCode, Admin.UserGuid, Admin.Realname, IsDraft,
                    DraftMailGuid, IsReply, IsForward, RelatedMailGuid, MailTo, CC, BCC, Subject, HTMLBody, AttachmentidList);
        }

        /// <summary>
        /// 查看邮件来往记录（邮箱左侧菜单）
        /// </summary>
        /// <param name="TimeStamp">时间戳</param>
        /// <param name="VerifyCode">安全验证码</param>
        /// <param name="UserGuid">用户的GUID</param>
        /// <param name="EmailAddress">邮件地址</param>
        /// <returns>处理结果</returns>
        [WebMethod(Description = "<b>说明：</b>查看邮件来往记录（生成容器）<br />" +
            "public string ViewEmailHistory(string TimeStamp, string VerifyCode, string UserGuid, string EmailAddress)")]
        public string ViewEmailHistory(string TimeStamp, string VerifyCode, string UserGuid, string EmailAddress)
        {
            AjaxResultModel returnajax = new AjaxResultModel();
            if (SystemSettingClass.IsValidRequest(TimeStamp, VerifyCode, out returnajax))
            {
                // The engine returns a whole AjaxResultModel that replaces the validated one; this
                // overload takes only the user and address, unlike the paged one used by
                // GetEmailHistory below.
                returnajax = CustomizedWCFLogic.ServiceFactory.WebMailEngine.GetEmailHistory(UserGuid, EmailAddress);
            }
            return PublicFunctions.Serializer.SerializeJSON(returnajax);
        }


        /// <summary>
        /// 查看邮件来往记录
        /// </summary>
        /// <param name="TimeStamp">时间戳</param>
        /// <param name="VerifyCode">安全验证码</param>
        /// <param name="UserGuid">用户的GUID</param>
        /// <param name="EmailAddress">邮件地址</param>
        /// <param name="MessageType">邮件类型</param>
        /// <param name="pageno">页码</param>
        /// <param name="pagesize">显示条数</param>
        /// <param name="TotalResult">总结果数</param>
        /// <returns>处理结果</returns>
        [WebMethod(Description = "<b>说明：</b>查看邮件来往记录<br />" +
            "public string GetEmailHistory(string TimeStamp, string VerifyCode, string UserGuid, string EmailAddress, string MessageType, int pageno, int pagesize, out int TotalResult)")]
        public string GetEmailHistory(string TimeStamp, string VerifyCode, string UserGuid, string EmailAddress,
            string MessageType, int pageno, int pagesize, out int TotalResult)
        {
            // An out parameter must be assigned on every path, so TotalResult starts at 0 and
            // stays 0 when validation fails.
            TotalResult = 0;
            AjaxResultModel returnajax = new AjaxResultModel();
            // Receives the engine's raw table; only the string result goes back to the caller and
            // the table is not used after the call.
            DataTable EmailHistoryTable=null;
            if (SystemSettingClass.IsValidRequest(TimeStamp, VerifyCode, out returnajax))
            {
                // IsSuccess is set before the engine call, so the reply reports success for
                // whatever string comes back; the MessageType text is turned into a
                // MessageTypeEnum by ConvertStringToEnum first.
                returnajax.IsSuccess = true;
                returnajax.Result = CustomizedWCFLogic.ServiceFactory.WebMailEngine.GetEmailHistory(UserGuid, EmailAddress,
                ConvertData.ConvertStringToEnum<MessageTypeEnum>(MessageType), pageno, pagesize, out TotalResult,out EmailHistoryTable);
            }
            return PublicFunctions.Serializer.SerializeJSON(returnajax);
        }

        #region 邮件  public

        /// <summary>
        /// 加载文件夹列表（邮箱首页）
        /// </summary>
        /// <param name="TimeStamp">时间戳</param>
        /// <param name="VerifyCode">安全验证码</param>
        /// <param name="UserGuid">用户的GUID</param>
        /// <returns>处理结果</returns>
        [WebMethod(Description = "<b>说明：</b>加载文件夹列表（邮箱首页）<br />" +
            "public string LoadMailFolderList(string TimeStamp, string VerifyCode, string UserGuid)")]
        public string LoadMailFolderList(string TimeStamp, string VerifyCode, string UserGuid)
        {
            AjaxResultModel returnajax = new AjaxResultModel();
            if (SystemSettingClass.IsValidRequest(TimeStamp, VerifyCode, out returnajax))
            {
                // IsSuccess is set before the queries; if any of them throws, the exception leaves
                // the web method and no JSON reply is built.
                returnajax.IsSuccess = true;
                // One connection serves all four queries and is disposed when the using block
                // ends.
                using (DBHelper.SqlDataFactory conn = new DBHelper.SqlDataFactory(PublicSetting.RawDBHelper_ApplicationSetting_ConnectionStringKey))
                {
                    //加载文件夹列表
                    Dictionary<string, int> FolderCount = CustomizedWCFLogic.ServiceFactory.WebMailEngine.SummaryUserEmail(UserGuid, conn);
                    //加载文件夹列表
                    List<string> MyFolderList = CustomizedWCFLogic.ServiceFactory.MailFolderListClass.GetFolderNameList(UserGuid, conn);
                    //加载标签列表
                    List<string> MyMailTagList = CustomizedWCFLogic.ServiceFactory.MailTagListClass.GetMailTagList(UserGuid, conn);
                    //加载标签邮件统计
                    Dictionary<string, int> TagCount = CustomizedWCFLogic.ServiceFactory.WebMailEngine.SummaryUserEmailByTag(UserGuid, conn);

                    // The anonymous object takes its property names from the variables, so the
                    // client sees FolderCount, MyFolderList, MyMailTagList and TagCount.
                    returnajax.Result = PublicFunctions.Serializer.SerializeJSON(new { FolderCount, MyFolderList, MyMailTagList, TagCount });
                }
            }
            return PublicFunctions.Serializer.SerializeJSON(returnajax);
        }


        /// <summary>
        /// 加载邮件列表 （邮箱首页）
        /// </summary>
        /// <param name="TimeStamp">时间戳</param>
        /// <param name="VerifyCode">安全验证码</param>
        /// <param name="UserGuid">用户的GUID</param>
        /// <param name="WebMailEngineParameterJSON">WebMailEngineParameterJSON</param>
        /// <returns>处理结果</returns>
        [WebMethod(Description = "<b>说明：</b>加载邮件列表 <br />" +
            "public string LoadMailList(string TimeStamp, string VerifyCode, string UserGuid, string WebMailEngineParameterJSON)")]
        public string LoadMailList(string TimeStamp, string VerifyCode, string UserGuid, 
            string WebMailEngineParameterJSON)
        {
            AjaxResultModel returnajax = new AjaxResultModel();
            string errmsg;
            if (SystemSettingClass.IsValidRequest(TimeStamp, VerifyCode, out returnajax))
            {
                CustomizedWCFLogic.ServiceFactory.WebMailEngine.WebMailEngineParameterClass WebMailEngineParameter = PublicFunctions.Serializer.DeSerializeJSON<CustomizedWCFLogic.ServiceFactory.WebMailEngine.WebMailEngineParameterClass>(WebMailEngineParameterJSON, out errmsg);
                // A null result means the JSON could not be turned into
                // WebMailEngineParameterClass; the errmsg from this step is later overwritten by
                // the list query.
                if (WebMailEngineParameter == null)
                {
                    returnajax.ErrorMsg = "无效的邮箱加载参数！";
                }
                else
                {
                    // The UserGuid argument overrides any UserGuid carried in the JSON, so the
                    // listing runs for the user named in the call.
                    WebMailEngineParameter.UserGuid = UserGuid;
                    int TotalResult, TotalAttach, TotalMail;
                    //加载邮件列表
                    System.Data.DataTable EmailListTable = CustomizedWCFLogic.ServiceFactory.WebMailEngine.GetEmailListForMobile(WebMailEngineParameter, out errmsg, out TotalResult, out TotalAttach, out TotalMail);
                    // An empty table is still answered with IsSuccess true below; the engine's
                    // errmsg then goes into ErrorMsg and Result is left unset.
                    if (EmailListTable.Rows.Count == 0)
                    {
                        returnajax.ErrorMsg = errmsg;
                    }
                    else
                    {
                        // Runs before the loop because the loop replaces each Date value with the
                        // display text from GetDisplayDate.
                        MyDataTableClass.ConvertColumnType("Date", ref EmailListTable);

                        DateTime DateValue;
                        foreach (DataRow row in EmailListTable.Rows)
                        {
                            // DateTime.Parse uses the server's current culture and throws
                            // FormatException on text it cannot read, which ends the whole call.
                            DateValue = DateTime.Parse(row["Date"].ToString());
                            row["Date"] = PublicFunctions.ConvertData.GetDisplayDate(DateValue);
                        }
                        returnajax.Result = JSONClass.DataTableToJSON(EmailListTable);
                        // On this success path ErrorMsg carries the counts as a JSON object with
                        // TotalResult, TotalAttach and TotalMail, so clients read the totals from
                        // ErrorMsg rather than treat it as an error.
                        returnajax.ErrorMsg = PublicFunctions.Serializer.SerializeJSON(new { TotalResult, TotalAttach, TotalMail });
                    }
                    returnajax.IsSuccess = true;
                }
            }
            return PublicFunctions.Serializer.SerializeJSON(returnajax);
        }

        /// <summary>
        /// 查看邮件详细信息
        /// </summary>
        /// <param name="TimeStamp">时间戳</param>
        /// <param name="VerifyCode">安全验证码</param>
        /// <param name="UserGuid">用户的GUID</param>
        /// <param name="MailGuid">邮箱代码</param>
        /// <param name="RowIndex">行号</param>
        /// <param name="WebMailEngineParameterJSON">WebMailEngineParameterJSON</param>
        /// <returns>处理结果，返回HTML结果</returns>
        [WebMethod(Description = "<b>说明：</b>查看邮件详细信息 <br />" +
            "public string ViewMailInfo(string TimeStamp, string VerifyCode, string UserGuid, string MailGuid, int RowIndex, string WebMailEngineParameterJSON)")]
        public string ViewMailInfo(string TimeStamp, string VerifyCode, string UserGuid, string MailGuid, long RowIndex, string WebMailEngineParameterJSON)
        {
            AjaxResultModel returnajax = new AjaxResultModel();
            string errmsg;
            if (SystemSettingClass.IsValidRequest(TimeStamp, VerifyCode, out returnajax))
            {

                CustomizedWCFLogic.ServiceFactory.WebMailEngine.WebMailEngineParameterClass WebMailEngineParameter = PublicFunctions.Serializer.DeSerializeJSON<CustomizedWCFLogic.ServiceFactory.WebMailEngine.WebMailEngineParameterClass>(WebMailEngineParameterJSON, out errmsg);
                if (WebMailEngineParameter == null)
                {
                    returnajax.ErrorMsg = "无效的邮箱加载参数！";
                }
                else
                {
                    WebMailEngineParameter.UserGuid = UserGuid;
                    // The folder in the parameter names the table to query: its enum name goes
                    // straight into the SQL, e.g. MessageTypeEnum.Inbox gives "select * from
                    // Inbox".
                    MessageTypeEnum CurrentFolder = WebMailEngineParameter.MessageType;
                    using (DBHelper.SqlDataFactory conn = new DBHelper.SqlDataFactory(PublicSetting.RawDBHelper_ApplicationSetting_ConnectionStringKey))
                    {
                        // MailGuid is escaped into the SQL text while UserGuid is passed as the
                        // @UserGuid parameter; both must match, so another user's mail is not
                        // found.
                        Dictionary<string, string> MailModel = conn.GetCellRowDictionary("select * from " + CurrentFolder + " where MailGuid='" + EscapeSqlValue(MailGuid) + "' and UserGuid=@UserGuid",
                            new Dictionary<string, object> { { "@UserGuid", UserGuid } });

                        // An empty dictionary means no matching row, and the else branch reports
                        // that the mail does not exist.
                        if (MailModel.Count > 0)
                        {
                            // An empty subject is shown as "(无主题)", meaning no subject.
                            if (PublicFunctions.Check.IsNull(MailModel["Subject"]))
                            {
                                MailModel["Subject"] = "(无主题)";
                            }

                            // The stored body passes through MailHTMLBodyFilter before it is
                            // returned; a missing HTMLBody key gives an empty string instead of an
                            // exception.
                            MailModel["HTMLBody"] = CustomizedWCFLogic.ServiceFactory.WebMailEngine.MailHTMLBodyFilter(PublicFunctions.PublicFunctions.GetDataFromDictionary("HTMLBody", MailModel, ""));

                            // Date is rewritten as yyyy年MM月dd日 HH:mm plus the Chinese weekday in
                            // full-width brackets; DateTime.Parse throws if the stored value is
                            // not a date.
                            DateTime DateValue = DateTime.Parse(MailModel["Date"]);
                            MailModel["Date"] = DateValue.ToString("yyyy年MM月dd日 HH:mm") + "（" + PublicFunctions.PublicFunctions.GetWeekDayCN(DateValue) + "）";
                            //附件列表
                            string AttachmentListStr = PublicFunctions.PublicFunctions.GetDataFromDictionary("Attachments", MailModel, "");

                            // Attachments holds a JSON array of ids; only a non-empty array that
                            // parses is replaced by the output of LoadAllFilesAttachmentList,
                            // otherwise the raw column text is returned unchanged.
                            if (!PublicFunctions.Check.IsNull(AttachmentListStr))
                            {    //附件
                                List<long> AttachmentList = PublicFunctions.Serializer.DeSerializeJSON<List<long>>(AttachmentListStr, out errmsg);
                                if (AttachmentList != null&&AttachmentList.Count>0)
                                {
                                    string TargetDIVTag = "AllMailAttachmentsDIV";
                                    // Attachments are keyed by the row ID for Inbox mail and by
                                    // MailServerMessageID for any other folder; the folder name
                                    // and the SubSystemCode app setting are passed along with it.
                                    string BusinessKey = CurrentFolder == MessageTypeEnum.Inbox ? MailModel["ID"] : MailModel["MailServerMessageID"];
                                    MailModel["Attachments"] = PublicFunctions.AllFilesAttachment.AllFilesAttachmentClass.LoadAllFilesAttachmentList(TargetDIVTag, ConfigurationManager.AppSettings["SubSystemCode"], CurrentFolder.ToString(), BusinessKey, false, "", "List", "");
                                }
                            }

                            long PreviousMailRowIndex, NextMailRowIndex; string PreviousMailGuid, NextMailGuid; int Total;
                            // Finds the neighbours of RowIndex under the same listing parameters,
                            // with their row indexes, Guids and the listing total; it runs before
                            // the read flag is set, so it sees the mail as it was.
                            CustomizedWCFLogic.ServiceFactory.WebMailEngine.GetPreviousNextMailGuidForMobile(conn, WebMailEngineParameter, RowIndex, out PreviousMailRowIndex, out PreviousMailGuid, out NextMailRowIndex, out NextMailGuid, out Total);

                            //更新邮件为已读
                            conn.ExecuteSQLBool("update " + CurrentFolder + " set IsNew='false',IsRead='true',LastReadDate='" + DateTime.Now.ToString() + "' where MailGuid='" + EscapeSqlValue(MailGuid) + "' and IsApproved='true'");

                            //上一封
                            MailModel["PreviousMailRowIndex"] = PreviousMailRowIndex.ToString();
                            MailModel["NextMailRowIndex"] = NextMailRowIndex.ToString();
                            MailModel["PreviousMailGuid"] = PreviousMailGuid;
                            MailModel["NextMailGuid"] = NextMailGuid;
                            // Neighbour subjects are looked up only when a Guid came back; an
                            // empty Guid means there is no such neighbour and the title stays
                            // empty.
                            MailModel["PreviousMailTitle"] = PublicFunctions.Check.IsNull(PreviousMailGuid) ? "" : conn.GetCellFieldValue("Subject", "select Subject from " + CurrentFolder + " where MailGuid='" + EscapeSqlValue(PreviousMailGuid) + "'");
                            MailModel["NextMailTitle"] = PublicFunctions.Check.IsNull(NextMailGuid) ? "" : conn.GetCellFieldValue("Subject", "select Subject from " + CurrentFolder + " where MailGuid='" + EscapeSqlValue(NextMailGuid) + "'");
                            // Every value in MailModel is a string, so Result is a flat JSON
                            // object of strings, neighbour indexes and Total included.
                            MailModel["Total"] = Total.ToString();
                            returnajax.IsSuccess = true;
                            returnajax.Result = PublicFunctions.Serializer.SerializeJSON(MailModel);
                        }
                        else
                        {
                            returnajax.ErrorMsg = "对不起，邮件记录不存在！";
                        }

                    }



                }
            }
            return PublicFunctions.Serializer.SerializeJSON(returnajax);
        }


        /// <summary>
        /// 删除邮件
        /// </summary>
        /// <param name="TimeStamp">时间戳</param>
        /// <param name="VerifyCode">安全验证码</param>
        /// <param name="UserGuid">用户的GUID</param>
        /// <param name="MailGuid">邮箱代码</param>
        /// <param name="WebMailEngineParameterJSON">WebMailEngineParameterJSON</param>
        /// <returns>处理结果</returns>
        [WebMethod(Description = "<b>说明：</b>删除邮件 <br />" +
            "public string DeleteEmail(string TimeStamp, string VerifyCode, string UserGuid, string MailGuid, string WebMailEngineParameterJSON)")]
        public string DeleteEmail(string TimeStamp, string VerifyCode, string UserGuid, string MailGuid, string WebMailEngineParameterJSON)
        {
            AjaxResultModel returnajax = new AjaxResultModel();
            string errmsg;
            if (SystemSettingClass.IsValidRequest(TimeStamp, VerifyCode, out returnajax))
            {
                CustomizedWCFLogic.ServiceFactory.WebMailEngine.WebMailEngineParameterClass WebMailEngineParameter = PublicFunctions.Serializer.DeSerializeJSON<CustomizedWCFLogic.ServiceFactory.WebMailEngine.WebMailEngineParameterClass>(WebMailEngineParameterJSON, out errmsg);
                // Bad JSON is reported and nothing is deleted.
                if (WebMailEngineParameter == null)
                {
                    returnajax.ErrorMsg = "无效的邮箱加载参数！";
                }
                else
                {
                    WebMailEngineParameter.UserGuid = UserGuid;
                    // DeleteEmailForMobile does the work, and its model replaces the validated
                    // one.
                    returnajax = CustomizedWCFLogic.ServiceFactory.WebMailEngine.DeleteEmailForMobile(WebMailEngineParameter, UserGuid, MailGuid, false);
                }
            }
            return PublicFunctions.Serializer.SerializeJSON(returnajax);
        }

        /// <summary>
        /// 恢复邮件
        /// </summary>
        /// <param name="TimeStamp">时间戳</param>
        /// <param name="VerifyCode">安全验证码</param>
        /// <param name="UserGuid">用户的GUID</param>
        /// <param name="MailGuid">邮箱代码</param>
        /// <returns>处理结果</returns>
        [WebMethod(Description = "<b>说明：</b>恢复邮件 <br />" +
            "public string RestoreEmail(string TimeStamp, string VerifyCode, string UserGuid, string MailGuid)")]
        public string RestoreEmail(string TimeStamp, string VerifyCode, string UserGuid, string MailGuid)
        {
            AjaxResultModel returnajax = new AjaxResultModel();
            if (SystemSettingClass.IsValidRequest(TimeStamp, VerifyCode, out returnajax))
            {
                using (DBHelper.SqlDataFactory conn = new DBHelper.SqlDataFactory(PublicSetting.RawDBHelper_ApplicationSetting_ConnectionStringKey))
                {
                    // Moves the matching Inbox row back to the folder named by
                    // SystemFolderEnum.InBox; only rows of the Inbox table that belong to UserGuid
                    // are touched, and IsSuccess is the raw outcome of the update.
                    returnajax.IsSuccess = conn.ExecuteSQLBool("update Inbox set Folder='" + CustomizedWCFLogic.ProjectSetting.SystemFolderEnum.InBox.ToString() + "' where MailGuid='" + EscapeSqlValue(MailGuid) + "' and UserGuid='" + EscapeSqlValue(UserGuid) + "'");
                }
            }
            return PublicFunctions.Serializer.SerializeJSON(returnajax);
        }
        #endregion
        #region 发送邮件

        /// <summary>
        /// 发送邮件服务（手机版）
        /// </summary>
        /// <param name="TimeStamp">时间戳</param>
        /// <param name="VerifyCode">安全验证码</param>
        /// <param name="SenderUserGuid">SenderUserGuid</param>
        /// <param name="SenderName">SenderName</param>
        /// <param name="IsDraft">IsDraft</param>
        /// <param name="DraftMailGuid">DraftMailGuid</param>
        /// <param name="IsReply">IsReply</param>
        /// <param name="RelatedMailGuid">RelatedMailGuid</param>
        /// <param name="MailTo">MailTo</param>
        /// <param name="CC">CC</param>
        /// <param name="BCC">BCC</param>
        /// <param name="Subject">Subject</param>
        /// <param name="HTMLBody">HTMLBody</param>
        /// <param name="AttachmentidList">附件</param>
        /// <returns>处理结果</returns>
        [WebMethod(Description = "<b>说明：</b>发送邮件服务（手机版）<br />" +
            "public string SendEmailForMobile(string TimeStamp, string VerifyCode, string SenderUserGuid, string SenderName, bool IsDraft, string DraftMailGuid, bool IsReply, string RelatedMailGuid, string MailTo, string CC, string BCC, string Subject, string HTMLBody, string AttachmentidList)")]
        public string SendEmailForMobile(string TimeStamp, string VerifyCode, string SenderUserGuid, string SenderName, bool IsDraft, 
            string DraftMailGuid, bool IsReply, string RelatedMailGuid, string MailTo, string CC, string BCC, 
            string Subject, string HTMLBody, string AttachmentidList)
        {
            AjaxResultModel returnajax = new AjaxResultModel();
            Sent SentMessageObject = null;
            if (SystemSettingClass.IsValidRequest(TimeStamp, VerifyCode, out returnajax))
            {
                // The signature is appended before any quoted text, so a reply reads: new text,
                // signature, then the original mail.
                HTMLBody += CustomizedWCFLogic.ServiceFactory.ComposeClass.GetSignatureHTML(SenderUserGuid);

                // Only replies with a RelatedMailGuid quote the original, which must be a valid
                // Inbox mail of the sender; if it is not found the reply goes out unquoted.
                if (IsReply && !PublicFunctions.Check.IsNull(RelatedMailGuid))
                {
                    using (DBHelper.SqlDataFactory conn = new DBHelper.SqlDataFactory(PublicSetting.RawDBHelper_ApplicationSetting_ConnectionStringKey))
                    {
                        Dictionary<string, string> EmailModel = conn.GetCellRowDictionary("select * from Inbox where MailGuid='" + EscapeSqlValue(RelatedMailGuid) + "' and IsValid='true' and UserGuid='" + EscapeSqlValue(SenderUserGuid) + "'");
                        if (EmailModel.Count > 0)
                        {
                            HTMLBody += CustomizedWCFLogic.ServiceFactory.ComposeClass.GetReplyForwardMailHTML(SenderUserGuid, MessageTypeEnum.Inbox.ToString(), EmailModel, true);
                        }
                    }
                }
                // Unlike SendEmail, forwarding is fixed to false; the attachment split and the
                // success handling match SendEmail.
                returnajax = CustomizedWCFLogic.ServiceFactory.ComposeClass.SendEmailCore("", SenderUserGuid, SenderName, IsDraft,
                        DraftMailGuid, IsReply, false, RelatedMailGuid, MailTo, CC, BCC, Subject, HTMLBody,
                        PublicFunctions.Check.IsNull(AttachmentidList) ? new List<string>() : AttachmentidList.Split(',').ToList(), 
                        out SentMessageObject);

                if (returnajax.IsSuccess)
                {
                    returnajax.Result = PublicFunctions.Serializer.SerializeJSON(SentMessageObject);
                }
            }
            return PublicFunctions.Serializer.SerializeJSON(returnajax);
        }


        /// <summary>
        /// 加载回复邮件的内容
        /// </summary>
        /// <param name="TimeStamp">时间戳</param>
        /// <param name="VerifyCode">安全验证码</param>
        /// <param name="UserGuid">用户的GUID</param>
        /// <param name="MailGuid">邮箱代码</param>
        /// <returns>处理结果</returns>
        [WebMethod(Description = "<b>说明：</b>加载回复邮件的内容<br />" +
            "public string GetReplyEmailContent(string TimeStamp, string VerifyCode, string UserGuid, string MailGuid)")]
        public string GetReplyEmailContent(string TimeStamp, string VerifyCode, string UserGuid, string MailGuid)
        {
            AjaxResultModel returnajax = new AjaxResultModel();
            if (SystemSettingClass.IsValidRequest(TimeStamp, VerifyCode, out returnajax))
            {
                // IsSuccess is set before the lookup, so an unknown MailGuid still reports success
                // and Result is the JSON of whatever dictionary came back; a matching row gives
                // only FromAddress and Subject.
                returnajax.IsSuccess = true;
                using (DBHelper.SqlDataFactory conn = new DBHelper.SqlDataFactory(PublicSetting.RawDBHelper_ApplicationSetting_ConnectionStringKey))
                {
                    Dictionary<string, string> MailModel = conn.GetCellRowDictionary("select FromAddress,Subject from Inbox where MailGuid='" + EscapeSqlValue(MailGuid) + "' and UserGuid='" + EscapeSqlValue(UserGuid) + "'");
                    returnajax.Result = PublicFunctions.Serializer.SerializeJSON(MailModel);
                }
            }
            return PublicFunctions.Serializer.SerializeJSON(returnajax);
        }
        #endregion

        #region SQL转义
        /// <summary>
        /// Doubles each single quote so a value can sit inside a '...' SQL literal, e.g. O'Neil
        /// becomes O''Neil; null stays null, and string concatenation turns that into an empty
        /// literal ''.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion

    }
}
