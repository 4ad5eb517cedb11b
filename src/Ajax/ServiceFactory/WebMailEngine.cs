/*
 * Serves the web mail client's AJAX requests. Page_Load requires a logged-in user, reads the
 * Action value and routes it to one handler, which fills a single AjaxResultModel that is written
 * to the response as text at the end. Most handlers first read their own form fields. If a
 * required field is empty, the handler only sets the shared missing-parameter message and does not
 * call the logic layer. Mail, folder, tag, spam, history and timing actions are passed to the
 * WebMailEngine logic class and the folder, tag and compose helper classes, together with a
 * parameter object built from the user's guid and the posted form. Attachment upload is handled
 * inline: it saves files to disk and returns a JSON list of UploadResultModel entries, logging
 * failures through 写入日志, while SqlValue and SqlName shape client values before they are spliced
 * into the one inline SQL query used by the timed-send setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using PublicFunctions;
using Newtonsoft.Json;
using System.Data;
using PublicFunctions.MailServer.Message;
using PublicFunctions.Communication;
using CustomizedWCFLogic.ServiceFactory;
using WebMailEngineLogic = CustomizedWCFLogic.ServiceFactory.WebMailEngine;
using System.IO;

namespace MailServer.Ajax.ServiceFactory
{

    /// <summary>
    /// 常用邮件处理类
    /// </summary>
    public class WebMailEngine : UserPageBaseClass
    {
        /// <summary>
        /// Handles one request from start to finish. Every branch only assigns AjaxResultObject, so
        /// the single Response.Write at the end sends whatever the chosen branch left there. An
        /// Action that matches no branch sends the object as it was constructed. Branches without
        /// their own try/catch let exceptions escape Page_Load, which skips that write.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            #region 检验是否登陆

            AjaxResultModel AjaxResultObject = new AjaxResultModel();
            // UserInfo comes from UserPageBaseClass. A null or not-logged-in user gets only the
            // not-logged-in message, and no action runs.
            if (UserInfo != null && UserInfo.IsLoggin)
            {

                // Action is read with FormActionEnum.Both, while most fields below are read with
                // FormActionEnum.Form.
                string Action = PublicFunctions.PublicFunctions.GetClientData("Action", FormActionEnum.Both, true);
                if (Check.IsNull(Action))
                {
                    AjaxResultObject.ErrorMsg = "必要参数缺失！";
                }
                else
                {
                    //创建邮件处理参数
                    WebMailEngineLogic.WebMailEngineParameterClass WebMailEngineParameter = new WebMailEngineLogic.WebMailEngineParameterClass(UserInfo.UserGuid, PublicFunctions.PublicFunctions.GetHttpContextRequestDictonary(FormActionEnum.Form));

                    #region 邮件处理


                    // The parameter object built above carries the user's guid and the whole
                    // posted form, so helpers that receive it can use fields this page never reads
                    // itself. DeleteEmail and RealDeleteEmail make the same call and differ only
                    // in the last flag: false here, true for RealDeleteEmail.
                    if (Action == "DeleteEmail")
                    {
                        string MailGuidList = PublicFunctions.PublicFunctions.GetClientData("MailGuidList", FormActionEnum.Form, true);
                        if (Check.IsNull(MailGuidList))
                        {
                            AjaxResultObject.ErrorMsg = "必要参数缺失！";
                        }
                        else
                        {
                            AjaxResultObject = WebMailEngineLogic.DeleteEmail(WebMailEngineParameter, UserInfo, MailGuidList, false);
                        }
                    }
                    else if (Action == "RealDeleteEmail")
                    {
                        string MailGuidList = PublicFunctions.PublicFunctions.GetClientData("MailGuidList", FormActionEnum.Form, true);
                        if (Check.IsNull(MailGuidList))
                        {
                            AjaxResultObject.ErrorMsg = "必要参数缺失！";
                        }
                        else
                        {
                            // Same call as the DeleteEmail branch, with the final flag set to
                            // true.
                            AjaxResultObject = WebMailEngineLogic.DeleteEmail(WebMailEngineParameter, UserInfo, MailGuidList, true);
                        }
                    }
                    else if (Action == "MarkAllRead")
                    {
                        AjaxResultObject = WebMailEngineLogic.MarkAllRead(WebMailEngineParameter, UserInfo);
                    }
                    else if (Action == "MarkRead")
                    {

                        // MarkIsNew arrives as a string and is converted with
                        // ConvertData.ConvertToBool only after both fields pass the empty check.
                        // The converted value is passed as the read flag for the mails listed in
                        // MailGuidList.
                        string MarkIsNew = PublicFunctions.PublicFunctions.GetClientData("MarkIsNew", FormActionEnum.Form, true);
                        string MailGuidList = PublicFunctions.PublicFunctions.GetClientData("MailGuidList", FormActionEnum.Form, true);
                        if (Check.IsNull(MarkIsNew) || Check.IsNull(MailGuidList))
                        {
                            AjaxResultObject.ErrorMsg = "必要参数缺失！";
                        }
                        else
                        {
                            AjaxResultObject = WebMailEngineLogic.MarkRead(WebMailEngineParameter, UserInfo, MailGuidList, ConvertData.ConvertToBool(MarkIsNew));
                           
                        }
                    }
                    else if (Action == "MarkStar")
                    {
                        // Same pattern as MarkRead: the MarkIsStar string becomes the bool star
                        // flag once both fields are non-empty.
                        string MarkIsStar = PublicFunctions.PublicFunctions.GetClientData("MarkIsStar", FormActionEnum.Form, true);
                        string MailGuidList = PublicFunctions.PublicFunctions.GetClientData("MailGuidList", FormActionEnum.Form, true);
                        if (Check.IsNull(MarkIsStar) || Check.IsNull(MailGuidList))
                        {
                            AjaxResultObject.ErrorMsg = "必要参数缺失！";
                        }
                        else
                        {
                            AjaxResultObject = WebMailEngineLogic.MarkStar(WebMailEngineParameter, UserInfo, MailGuidList, ConvertData.ConvertToBool(MarkIsStar));

                        }
                    }
                    else if (Action == "MoveFolder")
                    {
                        // MoveFolder holds the target folder value. Both it and the guid list must
                        // be non-empty before the logic call.
                        string MoveFolder = PublicFunctions.PublicFunctions.GetClientData("MoveFolder", FormActionEnum.Form, true);
                        string MailGuidList = PublicFunctions.PublicFunctions.GetClientData("MailGuidList", FormActionEnum.Form, true);
                        if (Check.IsNull(MoveFolder) || Check.IsNull(MailGuidList))
                        {
                            AjaxResultObject.ErrorMsg = "必要参数缺失！";
                        }
                        else
                        {
                            AjaxResultObject = WebMailEngineLogic.MoveFolder(WebMailEngineParameter, UserInfo, MailGuidList,MoveFolder);

                        }
                    }
                    else if (Action == "BulkCancelAllTag")
                    {
                        
                        string MailGuidList = PublicFunctions.PublicFunctions.GetClientData("MailGuidList", FormActionEnum.Form, true);
                        if (Check.IsNull(MailGuidList))
                        {
                            AjaxResultObject.ErrorMsg = "必要参数缺失！";
                        }
                        else
                        {
                            AjaxResultObject = WebMailEngineLogic.BulkCancelAllTag(WebMailEngineParameter, UserInfo, MailGuidList);

                        }
                    }
                    else if (Action == "ClearFolder")
                    {
                        // ClearFolder names the folder to empty. This action takes no mail guid
                        // list.
                        string ClearFolder = PublicFunctions.PublicFunctions.GetClientData("ClearFolder", FormActionEnum.Form, true);
                        if (Check.IsNull(ClearFolder))
                        {
                            AjaxResultObject.ErrorMsg = "必要参数缺失！";
                        }
                        else
                        {
                            AjaxResultObject = WebMailEngineLogic.ClearFolder(WebMailEngineParameter, UserInfo, ClearFolder);

                        }
                    }

                    #endregion

                    #region 文件夹管理

                    else if (Action == "LoadMailFolderAdminPage")
                    {
                        // The folder admin list page comes from the logic class, while add, edit
                        // and delete go through MailFolderListClass. The add and edit calls get
                        // nothing from this page beyond the parameter object and UserInfo.
                        AjaxResultObject = WebMailEngineLogic.LoadMailFolderAdminPage(WebMailEngineParameter, UserInfo);
                    }
                    else if (Action == "LoadMailFolderAddNewPage")
                    {
                        AjaxResultObject = MailFolderListClass.Load_AddNew_Page(WebMailEngineParameter, UserInfo);
                    }
                    else if (Action == "MailFolderAddNewEvent")
                    {
                        AjaxResultObject = MailFolderListClass.AddNewEvent(WebMailEngineParameter, UserInfo);
                    }
                    else if (Action == "LoadMailFolderEditPage")
                    {
                        AjaxResultObject = MailFolderListClass.Load_Edit_Page(WebMailEngineParameter, UserInfo);
                    }
                    else if (Action == "MailFolderEditEvent")
                    {
                        AjaxResultObject = MailFolderListClass.EditEvent(WebMailEngineParameter, UserInfo);
                    }
                    else if (Action == "MailFolderDeleteEvent")
                    {
                        // Only delete needs an explicit field here, the folder to remove.
                        string DeleteFolder = PublicFunctions.PublicFunctions.GetClientData("DeleteFolder", FormActionEnum.Form, true);
                        if (Check.IsNull(DeleteFolder))
                        {
                            AjaxResultObject.ErrorMsg = "必要参数缺失！";
                        }
                        else
                        {
                            AjaxResultObject = MailFolderListClass.DeleteEvent(WebMailEngineParameter, UserInfo, DeleteFolder);
                        }
                    }

                    #endregion

                    #region 标签管理

                    else if (Action == "LoadMailTagNameAdminPage")
                    {
                        // Tag management follows the folder pattern: the list page comes from the
                        // logic class, and add, edit and delete go through MailTagNameListClass.
                        AjaxResultObject = WebMailEngineLogic.LoadMailTagNameAdminPage(WebMailEngineParameter, UserInfo);
                    }
                    else if (Action == "LoadMailTagNameAddNewPage")
                    {
                        AjaxResultObject = MailTagNameListClass.Load_AddNew_Page(WebMailEngineParameter, UserInfo);
                    }
                    else if (Action == "MailTagNameAddNewEvent")
                    {
                        AjaxResultObject = MailTagNameListClass.AddNewEvent(WebMailEngineParameter, UserInfo);
                    }
                    else if (Action == "LoadMailTagNameEditPage")
                    {
                        AjaxResultObject = MailTagNameListClass.Load_Edit_Page(WebMailEngineParameter, UserInfo);
                    }
                    else if (Action == "MailTagNameEditEvent")
                    {
                        AjaxResultObject = MailTagNameListClass.EditEvent(WebMailEngineParameter, UserInfo);
                    }
                    else if (Action == "MailTagNameDeleteEvent")
                    {
                        // As with folders, only delete reads an explicit field, the tag to remove.
                        string DeleteTag = PublicFunctions.PublicFunctions.GetClientData("DeleteTag", FormActionEnum.Form, true);
                        if (Check.IsNull(DeleteTag))
                        {
                            AjaxResultObject.ErrorMsg = "必要参数缺失！";
                        }
                        else
                        {
                            AjaxResultObject = MailTagNameListClass.DeleteEvent(WebMailEngineParameter, UserInfo, DeleteTag);
                        }
                    }
                    #endregion

                    #region 邮件标签


                    else if (Action == "LoadAdminMailTagPage")
                    {
                        // AdminMailGuid identifies the single mail whose tags are shown or saved.
                        // The tag selection for saving is not read by this page.
                        string AdminMailGuid = PublicFunctions.PublicFunctions.GetClientData("AdminMailGuid", FormActionEnum.Form, true);
                        if (Check.IsNull(AdminMailGuid))
                        {
                            AjaxResultObject.ErrorMsg = "必要参数缺失！";
                        }
                        else
                        {
                            AjaxResultObject = MailTagListClass.LoadAdminMailTagPage(WebMailEngineParameter, UserInfo, AdminMailGuid);
                        }
                    }
                    else if (Action == "SaveMailTagListEvent")
                    {
                        string AdminMailGuid = PublicFunctions.PublicFunctions.GetClientData("AdminMailGuid", FormActionEnum.Form, true);
                        if (Check.IsNull(AdminMailGuid))
                        {
                            AjaxResultObject.ErrorMsg = "必要参数缺失！";
                        }
                        else
                        {
                            AjaxResultObject = MailTagListClass.SaveMailTagListEvent(WebMailEngineParameter, UserInfo, AdminMailGuid);
                        }
                    }
                    #endregion

                    #region 全文检索
                    else if (Action == "LoadFullSearchPage")
                    {
                        AjaxResultObject = WebMailEngineLogic.LoadFullSearchPage(WebMailEngineParameter, UserInfo);
                    }
                    #endregion

                    #region 写邮件

                    else if (Action == "SendEmail")
                    {
                        // SendEmail receives only UserInfo, not the parameter object.
                        AjaxResultObject = ComposeClass.SendEmail(UserInfo);
                    }

                    #endregion

                    #region 垃圾邮件

                    else if (Action == "LoadMailSpamReportPage")
                    {
                        // Both spam report actions take UserInfo and the guid list only, without
                        // the parameter object.
                        string MailGuidList = PublicFunctions.PublicFunctions.GetClientData("MailGuidList", FormActionEnum.Form, true);
                        if (Check.IsNull(MailGuidList))
                        {
                            AjaxResultObject.ErrorMsg = "必要参数缺失！";
                        }
                        else
                        {
                            AjaxResultObject = WebMailEngineLogic.LoadMailSpamReportPage(UserInfo, MailGuidList);
                        }
                    }
                    else if (Action == "SubmitMailSpamReport")
                    {
                        string MailGuidList = PublicFunctions.PublicFunctions.GetClientData("MailGuidList", FormActionEnum.Form, true);
                        if (Check.IsNull(MailGuidList))
                        {
                            AjaxResultObject.ErrorMsg = "必要参数缺失！";
                        }
                        else
                        {
                            AjaxResultObject = WebMailEngineLogic.SubmitMailSpamReport(UserInfo, MailGuidList);
                        }
                    }
                    #endregion

                    #region 历史回复
                    else if (Action == "GetReplyHistory")
                    {
                        // Reply history is looked up for one mail guid, which must be non-empty.
                        string MailGuid = PublicFunctions.PublicFunctions.GetClientData("MailGuid", FormActionEnum.Form, true);
                        if (Check.IsNull(MailGuid))
                        {
                            AjaxResultObject.ErrorMsg = "必要参数缺失！";
                        }
                        else
                        {
                            AjaxResultObject = WebMailEngineLogic.GetReplyHistory(UserInfo, MailGuid);
                        }
                    }
                    #endregion

                    #region 写邮件历史
                    else if (Action == "ViewEmailHistory")
                    {
                        // The address is read straight from Request.Form without the empty check
                        // the other branches make, so it goes to the logic call as read, null
                        // included.
                        string EmailAddress = Request.Form["EmailAddress"];
                        AjaxResultObject = WebMailEngineLogic.GetEmailHistory(UserInfo.UserGuid, EmailAddress);
                    }

                    else if (Action == "GetEmailHistory")
                    {
                        // MessageType is parsed from its string name by ConvertStringToEnum. The
                        // lower-case pageno field is converted to an int, and the page size is
                        // fixed at 10 rows.
                        MessageTypeEnum MessageType = ConvertData.ConvertStringToEnum<MessageTypeEnum>(PublicFunctions.PublicFunctions.GetClientData("MessageType", FormActionEnum.Form, true));
                        string EmailAddress = PublicFunctions.PublicFunctions.GetClientData("EmailAddress", FormActionEnum.Form, true);
                        int PageNo = ConvertData.ConvertInt(PublicFunctions.PublicFunctions.GetClientData("pageno", FormActionEnum.Form, true));
                        // dt and DataCount exist only to receive the out values. The response
                        // carries only the call's return value.
                        DataTable dt = null;
                        int DataCount = 0;
                        // IsSuccess is set before the call, so if the call throws, the exception
                        // escapes Page_Load instead of producing an error result.
                        AjaxResultObject.IsSuccess = true;
                        AjaxResultObject.Result = WebMailEngineLogic.GetEmailHistory(UserInfo.UserGuid, EmailAddress, MessageType, PageNo, 10, out DataCount, out dt);
                    }
                    #endregion

                    #region  写邮件选择地址
                    else if (Action == "ViewEmailAddress")
                    {
                        string EmailAddress = PublicFunctions.PublicFunctions.GetClientData("EmailAddress", FormActionEnum.Form, true);
                        if (Check.IsNull(EmailAddress))
                        {
                            AjaxResultObject.ErrorMsg = "必要参数缺失！";
                        }
                        else
                        {
                            AjaxResultObject = WebMailEngineLogic.ViewEmailAddress(UserInfo, EmailAddress);
                        }

                    }
                    #endregion
                    #region 添加签名
                    else if (Action == "AddSign")
                    {
                        // This branch and the ones after it catch any exception and report its
                        // message with IsSuccess false, so errors still reach the single write at
                        // the end.
                        try
                        {
                            string Sign = PublicFunctions.PublicFunctions.GetClientData("Sign", FormActionEnum.Form, true);
                            if (Check.IsNull(Sign))
                            {
                                AjaxResultObject.ErrorMsg = "必要参数缺失！";
                            }
                            else
                            {
                                AjaxResultObject = WebMailEngineLogic.GetSign(Sign);
                            }
                        }
                        catch (Exception ex)
                        {
                            AjaxResultObject.IsSuccess = false;
                            AjaxResultObject.ErrorMsg = ex.Message;
                        }

                    }

                    #endregion
                    #region 获取用户时区offset
                    else if (Action == "GETTIMEZONE")
                    {
                        try
                        {
                          
                            AjaxResultObject = WebMailEngineLogic.GetTimeZone();
                           
                        }
                        catch (Exception ex)
                        {
                            AjaxResultObject.IsSuccess = false;
                            AjaxResultObject.ErrorMsg = ex.Message;
                        }

                    }

                    #endregion
                    #region 保存定时发送时区offset和发送时间
                    else if (Action == "SAVETIMEZHONE")
                    {
                        try
                        {

                           // The timed-send setup reads many fields. Source, MainTable,
                           // RelationColumn, 来源, 来源ID, 主题 and 收件人 drive the lookup query, and most
                           // of the rest are forwarded unchanged.
                           string  TimeZone = PublicFunctions.PublicFunctions.GetClientData("TimeZone", FormActionEnum.Form, true);
                           string TimeZoneID = PublicFunctions.PublicFunctions.GetClientData("TimeZoneID", FormActionEnum.Form, true);
                           string SendTime = PublicFunctions.PublicFunctions.GetClientData("SendTime", FormActionEnum.Form, true);
                           string Source= PublicFunctions.PublicFunctions.GetClientData("Source", FormActionEnum.Form, true);
                           // MainTable and RelationColumn are spliced into the SQL as table and
                           // column names, so they pass through SqlName. For any other characters
                           // SqlName throws, and this branch's catch reports the message.
                           string MainTable = PublicFunctions.PublicFunctions.GetClientData("MainTable", FormActionEnum.Form, true);
                           string RelationColumn = PublicFunctions.PublicFunctions.GetClientData("RelationColumn", FormActionEnum.Form, true);
                           string 来源 = PublicFunctions.PublicFunctions.GetClientData("来源", FormActionEnum.Form, true);
                           string 来源ID = PublicFunctions.PublicFunctions.GetClientData("来源ID", FormActionEnum.Form, true);
                           string ID = PublicFunctions.PublicFunctions.GetClientData("ID", FormActionEnum.Form, true);
                           string 收件人 = PublicFunctions.PublicFunctions.GetClientData("收件人", FormActionEnum.Form, true);
                           string 抄送人 = PublicFunctions.PublicFunctions.GetClientData("抄送人", FormActionEnum.Form, true);
                           string 密送人 = PublicFunctions.PublicFunctions.GetClientData("密送人", FormActionEnum.Form, true);
                           string 主题 = PublicFunctions.PublicFunctions.GetClientData("主题", FormActionEnum.Form, true);
                           string 邮件是否公开 = PublicFunctions.PublicFunctions.GetClientData("邮件是否公开", FormActionEnum.Form, true);
                           string 邮件内容 = PublicFunctions.PublicFunctions.GetClientData("邮件内容", FormActionEnum.Form, true);
                           string IsStart= PublicFunctions.PublicFunctions.GetClientData("IsStart", FormActionEnum.Form, true);

                           string 跟进ID = "";
                           // The data helper is opened for one lookup and disposed by the using
                           // block. The connection key comes from PublicSetting.
                           using (PublicFunctions.DBHelper.RawDBHelper.SqlDataFactory DATA = new PublicFunctions.DBHelper.RawDBHelper.SqlDataFactory(PublicSetting.RawDBHelper_CRM_ConnectionStringKey, true))
                           {
                               // Finds the newest 跟进记录 row of type 邮件 linked to the T1 row whose
                               // RelationColumn equals 来源ID, with matching 来源, 主题 and 收件人. Source
                               // '客户' joins on T1.CustomerID and any other value joins on T1.ID.
                               // Quoted values pass through SqlValue, so O'Neil becomes O''Neil.
                               // The inner TOP 1 with ORDER BY AddDate DESC picks the latest row,
                               // and the outer select returns its ID.
                               跟进ID = DATA.GetCellFieldValue("ID", @"select top 1 ID from (SELECT TOP 1 t2.ID FROM " + SqlName(MainTable) + @" T1 INNER JOIN 跟进记录 t2 ON t1." + (Source == "客户" ? "CustomerID" : "ID") + @" = t2.来源ID AND t2.来源 = '" + SqlValue(来源) + @"' WHERE t2.类型 = '邮件' AND t1." + SqlName(RelationColumn) + @" = '"+ SqlValue(来源ID) + @"' and t2.邮件主题='"+ SqlValue(主题) + @"' and t2.收件人='"+ SqlValue(收件人) + @"' ORDER BY t2.AddDate DESC)tt");
                           }
                     
                          
                           // Twelve distinct fixed keys, each added once, so Add never meets a
                           // duplicate. Source, MainTable, RelationColumn, 来源 and 来源ID are used
                           // only by the lookup and are not forwarded.
                           Dictionary<string, string> JsonObj = new Dictionary<string, string>();
                           JsonObj.Add("TimeZone", TimeZone);
                           JsonObj.Add("TimeZoneID", TimeZoneID);
                           JsonObj.Add("SendTime", SendTime);
                           JsonObj.Add("ID", ID);
                           JsonObj.Add("收件人", 收件人);
                           JsonObj.Add("抄送人", 抄送人);
                           JsonObj.Add("密送人", 密送人);
                           JsonObj.Add("主题", 主题);
                           JsonObj.Add("邮件是否公开", 邮件是否公开);
                           JsonObj.Add("邮件内容", 邮件内容);
                           JsonObj.Add("IsStart", IsStart);
                           JsonObj.Add("跟进ID", 跟进ID);
                            
                            AjaxResultObject = WebMailEngineLogic.SaveTimingSetting(UserInfo, JsonObj);

                        }
                        catch (Exception ex)
                        {
                            AjaxResultObject.IsSuccess = false;
                            AjaxResultObject.ErrorMsg = ex.Message;
                        }

                    }

                    #endregion
                    #region 定时发送邮件
                    else if (Action == "STARTEMAILSETTING")
                    {
                        try
                        {

                            // The ID goes to StartTimingSetting without an empty check.
                            string ID = PublicFunctions.PublicFunctions.GetClientData("ID", FormActionEnum.Form, true);
                          

                            AjaxResultObject = WebMailEngineLogic.StartTimingSetting(UserInfo, ID);

                        }
                        catch (Exception ex)
                        {
                            AjaxResultObject.IsSuccess = false;
                            AjaxResultObject.ErrorMsg = ex.Message;
                        }

                    }

                    #endregion
                    #region 上传附件

                    else if (Action == "UPLOADATTC")
                    {
                        try
                        {
                            // WebsiteBaseURL prefixes each returned absolute URL, and the Guid
                            // value is written into each link's data-guid attribute.
                            string WebsiteBaseURL =  PublicFunctions.PublicFunctions.GetClientData("WebsiteBaseURL", FormActionEnum.Both, false);
                            string ID = PublicFunctions.PublicFunctions.GetClientData("Guid", FormActionEnum.Both, false);

                            StringBuilder sb2 = new StringBuilder();
                            // Result gets one entry per saved file, in Request.Files order, and is
                            // returned as the JSON result.
                            List<UploadResultModel> Result = new List<UploadResultModel>();
                            try
                            {
                                for (int i = 0; i < Request.Files.Count; i++)
                                {
                                    StringBuilder htmlSB = new StringBuilder();
                                    HttpPostedFile file = Request.Files[i]; //获取上传文件
                                    if (Check.IsNull(file)) { return; }
                                    // Only the text before the first '*' of the posted name is
                                    // kept. For 'report.v2.pdf*x', FileName is 'report.v2.pdf',
                                    // NameHZ is 'pdf' (after the last dot, lower-cased), and
                                    // FileAddName is the 18-digit timestamp followed by 'report'
                                    // (before the first dot). With no dot, LastIndexOf gives -1,
                                    // so NameHZ is the whole name lower-cased.
                                    string[] trueFileName = file.FileName.Split('*');
                                    string FileName = trueFileName[0];//获取真实文件名 
                                    string NameHZ = FileName.Substring(FileName.LastIndexOf(".") + 1).ToLower();//扩展名      
                                    // A rejected extension throws and ends the loop. The inner
                                    // catch logs and rethrows, and the outer catch reports the
                                    // message, so no file list is returned for that request.
                                    if (SystemSettingClass.IsServerExecutableFile(NameHZ)) { throw new Exception("不允许上传此类型的文件！"); }
                                    int Size = file.ContentLength;//文件大小
                                    // The yyyyMMddHHmmssffff prefix gives repeat uploads of one
                                    // name different stored names unless they share the same
                                    // ten-thousandth of a second.
                                    string FileAddName = DateTime.Now.ToString("yyyyMMddHHmmssffff") + FileName.Split('.')[0];

                                
                                    // Creates the ~/UploadFiles folder on first use.
                                    if (!Directory.Exists(HttpContext.Current.Server.MapPath("~/UploadFiles")))
                                    {
                                        Directory.CreateDirectory(HttpContext.Current.Server.MapPath("~/UploadFiles"));

                                    }


                                    // filepath is the site path mapped to disk for saving, and
                                    // indexPath is the public URL built on WebsiteBaseURL. Both
                                    // end in the same FileAddName.NameHZ file name.
                                    string filepath = string.Format("/SystemFrameWorkV3/UploadFiles/{0}.{1}", FileAddName, NameHZ);
                                    string indexPath = string.Format("{2}/UploadFiles/{0}.{1}", FileAddName, NameHZ, WebsiteBaseURL);
                                    file.SaveAs(System.Web.HttpContext.Current.Server.MapPath(filepath)); //在指定路径创建文件
                                    sb2.Append(indexPath);
                                    // The link text is the original file name, and data-guid
                                    // carries the posted Guid.
                                    htmlSB.Append(@"<div><a href=""" + indexPath + @""" data-guid=""" + ID + @""">" + FileName + @"</a></div>");


                                    UploadResultModel ResultObj = new UploadResultModel();
                                    ResultObj.Url = indexPath;
                                    ResultObj.Name = FileName;
                                    ResultObj.Size = Size.ToString();
                                    ResultObj.UrlHtml = htmlSB.ToString();
                                    // RelativeUrl has no base URL. The format uses only its first
                                    // two arguments.
                                    ResultObj.RelativeUrl = string.Format("UploadFiles/{0}.{1}", FileAddName, NameHZ, WebsiteBaseURL);
                                    ResultObj.Suffix = NameHZ;
                                    Result.Add(ResultObj);          
                                }
                            }
                            catch (Exception ex)
                            {
                                // Logs the message to the shared text file, then rethrows so the
                                // outer catch still builds the error result.
                                写入日志(ex.Message);
                                throw;
                            }
                            AjaxResultObject.IsSuccess = true;
                            // Json.NET turns the list into a JSON string stored as Result, so the
                            // client receives JSON text inside the result object.
                            AjaxResultObject.Result = JsonConvert.SerializeObject(Result);
                        }
                        catch (Exception ex)
                        {
                            AjaxResultObject.IsSuccess = false;
                            AjaxResultObject.ErrorMsg = ex.Message;
                        }

                    }

                    #endregion
                    #region 获取用户信息 "GETUSERINFO"

                    else if (Action == "GETUSERINFO")
                    {
                        try
                        {


                            AjaxResultObject = WebMailEngineLogic.GetUserInfo(UserInfo);

                        }
                        catch (Exception ex)
                        {
                            AjaxResultObject.IsSuccess = false;
                            AjaxResultObject.ErrorMsg = ex.Message;
                        }

                    }
                    #endregion
                    #region 附件解析

                    else if (Action == "AnalysisAtt")
                    {

                        // Attachmentid is read with FormActionEnum.Both, converted to long and
                        // passed on with no empty check.
                        long Attachmentid = ConvertData.ConvertLong(PublicFunctions.PublicFunctions.GetClientData("Attachmentid", FormActionEnum.Both, false));
                        AjaxResultObject=WebMailEngineLogic.AnalysisAtt(Attachmentid);
                    }
                    #endregion
                }
            }
            else
            {
                AjaxResultObject.ErrorMsg = "用户未登录！";
            }
            // Single output point: the result object's ToString text is written for every path
            // that reaches here.
            Response.Write(AjaxResultObject.ToString());
            #endregion

        }

        /// <summary>
        /// One uploaded file as reported to the client. Json.NET serializes its public properties,
        /// so Url, Size, Name, UrlHtml, RelativeUrl and Suffix become the JSON keys. Every value is
        /// a string, including Size, which is the byte count as text.
        /// </summary>
        public class UploadResultModel
        {
            string url;
            string size;
            string name;
            string urlHtml;
            string relativeUrl;
            string suffix;
            /// <summary>
            /// 文件访问地址（含域名）
            /// </summary>
            public string Url
            {
                get { return url; }
                set { url = value; }
            }
            /// <summary>
            /// 文件大小（字节）
            /// </summary>
            public string Size
            {
                get { return size; }
                set { size = value; }
            }
            /// <summary>
            /// 文件名称
            /// </summary>
            public string Name
            {
                get { return name; }
                set { name = value; }
            }
            /// <summary>
            /// 原始html内容
            /// </summary>
            public string UrlHtml
            {
                get { return urlHtml; }
                set { urlHtml = value; }
            }
            /// <summary>
            /// 相对路径
            /// </summary>
            public string RelativeUrl
            {
                get { return relativeUrl; }
                set { relativeUrl = value; }
            }
            /// <summary>
            /// 后缀名
            /// </summary>
            public string Suffix
            {
                get { return suffix; }
                set { suffix = value; }
            }
        }
        #region 写日志的方法
        /// <summary>
        /// Appends a separator line and the message to 错误日志.txt in the application base directory.
        /// FileMode.Append creates the file if it is missing. Closing the StreamWriter also closes
        /// the FileStream. Being static, the method writes to one file shared by all requests.
        /// </summary>
        public static void 写入日志(string str)
        {
            string path = System.AppDomain.CurrentDomain.BaseDirectory + "\\错误日志.txt";
            FileStream stream = new FileStream(path, System.IO.FileMode.Append);
            StreamWriter writer = new StreamWriter(stream);
            writer.WriteLine("======================================");
            writer.WriteLine(str);
            writer.Close();

        }
        #endregion

        #region SQL拼接转义
        /// <summary>
        /// 转义SQL字符串值中的单引号
        /// </summary>
        private static string SqlValue(string value)
        {
            // Null becomes an empty string, and each single quote is doubled so the value stays
            // inside its quoted SQL literal; for example it's becomes it''s.
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// 校验表名、列名只含字母、数字、下划线和点
        /// </summary>
        private static string SqlName(string name)
        {
            // Accepts only names made of word characters and dots, such as dbo.Customer. Null,
            // empty strings, spaces or quotes throw ArgumentException. A valid name is returned
            // unchanged, without brackets or quotes.
            if (name == null || !System.Text.RegularExpressions.Regex.IsMatch(name, @"^[\w\.]+$"))
            {
                throw new ArgumentException("非法参数！");
            }
            return name;
        }
        #endregion
    }
}
