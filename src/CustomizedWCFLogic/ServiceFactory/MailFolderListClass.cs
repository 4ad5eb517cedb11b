/*
 * Maintains the user's custom mail folders. Each entry point forwards to the shared WebMailEngine
 * name helpers with IsFolder set to true, so folders and tags share one form, save, duplicate
 * check and list query. Renaming a folder also renames it on the user's Inbox rows. Deleting a
 * folder returns its mails to the Inbox before the folder record is removed.
 */
using System.Collections.Generic;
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
            return NameEditPage(UserInfo, true, false);
        }

        /// <summary>
        /// 新建文件夹
        /// </summary>
        public static AjaxResultModel AddNewEvent(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo)
        {
            return NameSaveEvent(UserInfo, true, false, null);
        }

        /// <summary>
        /// 编辑文件夹页面
        /// </summary>
        public static AjaxResultModel Load_Edit_Page(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo)
        {
            return NameEditPage(UserInfo, true, true);
        }

        /// <summary>
        /// 编辑文件夹
        /// </summary>
        public static AjaxResultModel EditEvent(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo)
        {
            // After the MailFolderList row is updated, this statement runs with @Old set to the
            // stored name, so mail filed under the old name follows the rename.
            return NameSaveEvent(UserInfo, true, true, "update Inbox set Folder=@Name where UserGuid=@UserGuid and Folder=@Old");
        }

        /// <summary>
        /// 删除文件夹（其中的邮件回到收件箱）
        /// </summary>
        public static AjaxResultModel DeleteEvent(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo, string DeleteFolder)
        {
            // The Inbox update runs first, while the folder row still exists. Its subquery limits
            // the move to names the user owns, so passing a system name such as Trash moves
            // nothing. If the update reports failure, ActionExecute skips the delete.
            return ActionExecute(ActionParameters("@UserGuid", UserInfo.UserGuid, "@Name", DeleteFolder),
                "update Inbox set Folder='Inbox' where UserGuid=@UserGuid and Folder=@Name and Folder in (select FolderName from MailFolderList where UserGuid=@UserGuid)",
                "delete from MailFolderList where UserGuid=@UserGuid and FolderName=@Name");
        }

        /// <summary>
        /// 用户的文件夹名称列表
        /// </summary>
        public static List<string> GetFolderNameList(string UserGuid, SqlDataFactory db)
        {
            // Names come back in ID order, read through the connection the caller passes in.
            return OwnNameList(UserGuid, db, true);
        }
    }
}
