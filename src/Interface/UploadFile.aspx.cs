/*
 * Receives multipart uploads and replies with a script. Each posted file gets a new name built
 * from its cleaned base name, the current date and a GUID. It is saved under a
 * year/month/subsystem/folder path inside UserUploadFiles and recorded through
 * AllFilesAttachmentClass.Save. Each saved record adds an entry to a comma-joined list, while any
 * failure marks the shared result unsuccessful without stopping the loop. The reply calls a named
 * function on the parent window with the FormID and the result's ToString text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using PublicFunctions;
using System.Text.RegularExpressions;
using PublicADONET;
using CustomizedWCFLogic;
using CustomizedWCFLogic.ServiceFactory;

namespace MailServer.Interface
{
    /// <summary>
    /// 接收文件
    /// </summary>
    public partial class UploadFile : UserPageBaseClass
    {
        /// <summary>
        /// 页面加载时指定的动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // All parameters are read in 搜索 mode. CallBack and FormID shape only the reply,
            // SubSystemCode and FileSaveFolder choose the folder, and SubSystemCode and TableName
            // go into the record.
            string callBack = PublicFunctions.PublicFunctions.GetClientData("CallBack", FormActionEnum.搜索);
            string formID = PublicFunctions.PublicFunctions.GetClientData("FormID", FormActionEnum.搜索);
            string objectID = PublicFunctions.PublicFunctions.GetClientData("ObjectID", FormActionEnum.搜索);
            string fileSaveFolder = PublicFunctions.PublicFunctions.GetClientData("FileSaveFolder", FormActionEnum.搜索);
            string subSystemCode = PublicFunctions.PublicFunctions.GetClientData("SubSystemCode", FormActionEnum.搜索);
            string tableName = PublicFunctions.PublicFunctions.GetClientData("TableName", FormActionEnum.搜索);
            // This flag is always false here, so every returned entry ends in "|false".
            bool needJudgeViewPermission = false;

            AjaxResultModel customerReturnInfo = new AjaxResultModel();
            HttpFileCollection uploadFilesCollection = System.Web.HttpContext.Current.Request.Files;
            List<string> attachmentidList = new List<string>();
            // Each posted file is handled on its own; a failure sets IsSuccess false and ErrorMsg,
            // and the loop moves on to the next file.
            for (int fileCount = uploadFilesCollection.Count, uploadFilesCollectionIndex = 0; uploadFilesCollectionIndex < fileCount; uploadFilesCollectionIndex++)
            {
                //从集合中获取一个文件实例
                HttpPostedFile file = uploadFilesCollection[uploadFilesCollectionIndex];
                int fileSize = file.ContentLength;
                string oldfileName = file.FileName;
                // For FileName "C:\docs\my report.v2.pdf", the suffix is ".pdf" (the text after
                // the last dot, or empty when there is no dot) and fileNameStr is "my
                // report.v2.pdf". The stored name becomes "myreport-" + yyyyMMdd + "-" + 32 hex
                // digits + ".pdf", because only the part before the first dot is kept and its
                // symbols are stripped.
                string[] arrayStr = oldfileName.Split('.');
                string fileSuffix = "";
                if (arrayStr.Length > 1)
                {
                    fileSuffix = "." + arrayStr.Last();
                }
                string[] arrayStrFile = file.FileName.Split('\\');
                string fileNameStr = arrayStrFile.Last();
                string date = DateTime.Now.ToString("yyyyMMdd");
                string strFileNewName = RemoveAllSymbol(fileNameStr.Split('.').First()) + "-" + date + "-" + Guid.NewGuid().ToString("N") + fileSuffix;
                if (file.FileName != null)
                {
                    // Files go under UserUploadFiles/year/month/subSystemCode/fileSaveFolder/,
                    // with the month written without a leading zero. saveFolder is the relative
                    // form later stored as fileurl.
                    string saveFolder = "UserUploadFiles/" + DateTime.Now.Year +"/" + DateTime.Now.Month +"/"+ subSystemCode+"/" + fileSaveFolder + "/";
                    string saveFolderPath = PublicFunctions.PublicSetting.SystemFrameWorkPhysicalPath + "/" + saveFolder;
                    string uploadRootFullPath = System.IO.Path.GetFullPath(PublicFunctions.PublicSetting.SystemFrameWorkPhysicalPath + "/UserUploadFiles/");
                    // GetFullPath resolves any ".." segments, so a path that resolves outside
                    // UserUploadFiles fails the prefix test. Files whose suffix
                    // IsServerExecutableFile flags are refused too. In both cases no folder or
                    // record is created.
                    string saveFileFullPath = System.IO.Path.GetFullPath(saveFolderPath + strFileNewName);
                    if (!saveFileFullPath.StartsWith(uploadRootFullPath, StringComparison.OrdinalIgnoreCase) || SystemSettingClass.IsServerExecutableFile(fileSuffix))
                    {
                        customerReturnInfo.IsSuccess = false;
                        customerReturnInfo.ErrorMsg = "保存附件失败";
                        continue;
                    }
                    // The folder is created on demand, and CreateDirectory also creates any
                    // missing parent levels.
                    if (!System.IO.Directory.Exists(saveFolderPath))
                    {
                        System.IO.Directory.CreateDirectory(saveFolderPath);
                    }

                    saveFolderPath = saveFolderPath + strFileNewName;

                    file.SaveAs(saveFolderPath);
                    //新建附件记录
                    PublicADONET.AllFilesAttachment allFilesAttachment = new PublicADONET.AllFilesAttachment()
                    {
                        SubSystemCode = subSystemCode,
                        TableName = tableName,
                        fileurl = saveFolder + strFileNewName,
                        uploadtime = DateTime.Now,
                        filesize = fileSize,
                        oldfilename = fileNameStr,
                        Initiateuserguid = UserInfo == null ? PublicSetting.NullGuid : UserInfo.UserGuid,
                        Initiateusername = UserInfo == null ? "" : UserInfo.Realname,
                        downloadtimes = 0
                    };
                    // The record is saved after the file is written. On success, IsSuccess becomes
                    // true only if no earlier file left an ErrorMsg, so one failure keeps the
                    // whole reply unsuccessful.
                    if (PublicFunctions.AllFilesAttachment.AllFilesAttachmentClass.Save(allFilesAttachment))
                    {
                        customerReturnInfo.IsSuccess = Check.IsNull(customerReturnInfo.ErrorMsg);
                        // Each entry has the form objectID|attachmentid|false; for example,
                        // ObjectID "Att" with a new id of 17 gives "Att|17|false".
                        attachmentidList.Add(objectID + "|" + allFilesAttachment.attachmentid + "|" + needJudgeViewPermission.ToString().ToLower());
                    }
                    else
                    {
                        customerReturnInfo.IsSuccess = false;
                        customerReturnInfo.ErrorMsg = "保存附件失败";
                    }
                }
                else
                {
                    customerReturnInfo.IsSuccess = false;
                    customerReturnInfo.ErrorMsg = "文件名为空";
                }
            }
            // Entries are joined with commas, e.g. "Att|17|false,Att|18|false". With no files,
            // Result is empty and IsSuccess keeps the AjaxResultModel default.
            customerReturnInfo.Result = string.Join(",", attachmentidList);
            //回调函数名只能是（可带点号的）标识符，表单ID按脚本字符串编码
            if (Regex.IsMatch(callBack ?? "", @"^[A-Za-z_$][\w$]*(\.[A-Za-z_$][\w$]*)*$"))
            {
                // The reply calls the parent window's function with the script-encoded FormID. A
                // missing callback, or one that fails the identifier pattern, gets an empty
                // response.
                Response.Write("<script>window.parent." + callBack + "('" + HttpUtility.JavaScriptStringEncode(formID) + "'," + customerReturnInfo.ToString() + ")</script>");
            }

        }
        /// <summary>
        /// 去掉指定字符串中的所有非法字符
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string RemoveAllSymbol(string source)
        {
            // Keeps only ASCII letters, digits and characters from 一 to 龥, so "my report(1)"
            // becomes "myreport1". A name made only of symbols becomes empty, and the stored name
            // then starts with "-".
            source = Regex.Replace(source, "[^0-9a-zA-Z一-龥]", string.Empty);
            return source;
        }

    }

}
