/*
 * Maintains tag names. This mirrors the folder class: add, edit and delete go to the shared
 * WebMailEngine name helpers with IsFolder false. Names are checked for being empty or duplicated,
 * but not against system folder names.
 */
using PublicFunctions;
using static CustomizedWCFLogic.ServiceFactory.WebMailEngine;

namespace CustomizedWCFLogic.ServiceFactory
{
    /// <summary>
    /// 标签名称（表 MailTagNameList）
    /// </summary>
    public static class MailTagNameListClass
    {
        /// <summary>
        /// 新建标签页面
        /// </summary>
        public static AjaxResultModel Load_AddNew_Page(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo)
        {
            return NameEditPage(UserInfo, false, false);
        }

        /// <summary>
        /// 新建标签
        /// </summary>
        public static AjaxResultModel AddNewEvent(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo)
        {
            return NameSaveEvent(UserInfo, false, false, null);
        }

        /// <summary>
        /// 编辑标签页面
        /// </summary>
        public static AjaxResultModel Load_Edit_Page(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo)
        {
            return NameEditPage(UserInfo, false, true);
        }

        /// <summary>
        /// 编辑标签
        /// </summary>
        public static AjaxResultModel EditEvent(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo)
        {
            // After the MailTagNameList row is renamed, this moves existing mail tag rows from
            // @Old to @Name, so tagged mails keep the tag.
            return NameSaveEvent(UserInfo, false, true, "update MailTagList set TagName=@Name where UserGuid=@UserGuid and TagName=@Old");
        }

        /// <summary>
        /// 删除标签（去掉邮件上的此标签）
        /// </summary>
        public static AjaxResultModel DeleteEvent(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo, string DeleteTag)
        {
            // Mail tag rows are removed before the name row. If the first delete reports failure,
            // the name row is kept.
            return ActionExecute(ActionParameters("@UserGuid", UserInfo.UserGuid, "@Name", DeleteTag),
                "delete from MailTagList where UserGuid=@UserGuid and TagName=@Name", "delete from MailTagNameList where UserGuid=@UserGuid and TagName=@Name");
        }
    }
}
