/*
 * Sets tags on one or more of the user's mails. The dialog shows every tag name the user has
 * defined as a checkbox. Saving replaces the selected mails' tags with the checked set. Both steps
 * take the mail guid list string through SplitList. The save depends on ActionMailCondition and
 * ActionInList filling one shared parameter dictionary.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using PublicFunctions;
using SqlDataFactory = PublicFunctions.DBHelper.RawDBHelper.SqlDataFactory;
using static CustomizedWCFLogic.ServiceFactory.WebMailEngine;

namespace CustomizedWCFLogic.ServiceFactory
{
    /// <summary>
    /// 邮件标签（表 MailTagList）
    /// </summary>
    public static class MailTagListClass
    {
        /// <summary>
        /// 邮件标签管理页面
        /// </summary>
        public static AjaxResultModel LoadAdminMailTagPage(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo, string AdminMailGuid)
        {
            List<string> guids = SplitList(AdminMailGuid);
            StringBuilder sb = new StringBuilder("<div>设置标签</div>");
            using (SqlDataFactory db = OpenDB())
            {
                // Current tags are pre-checked only when exactly one mail is selected. With
                // several mails, @MailGuid is empty, so the counts match no real mail.
                Dictionary<string, object> p = ActionParameters("@UserGuid", UserInfo.UserGuid, "@MailGuid", guids.Count == 1 ? guids[0] : "");
                // The second column counts this mail's rows carrying each tag name. Tags are
                // listed in ID order.
                foreach (DataRow row in db.GetDataTable("select TagName, (select count(*) from MailTagList t where t.UserGuid=@UserGuid and t.MailGuid=@MailGuid and t.TagName=n.TagName) from MailTagNameList n where UserGuid=@UserGuid order by ID", p).Rows)
                {
                    // A count above zero renders the box checked. The tag name is HTML-encoded
                    // both as the value and as the label.
                    sb.Append("<label><input type='checkbox' name='TagName' value='" + Html(row[0].ToString()) + "'" + (Convert.ToInt64(row[1]) > 0 ? " checked='checked'" : "") + " />" + Html(row[0].ToString()) + "</label> ");
                }
            }
            // The guid list is JavaScript-string encoded because it sits inside a single-quoted
            // script literal.
            return ActionPage(sb + ActionButton("保存", "PostDialogForm", "Action:'SaveMailTagListEvent',AdminMailGuid:'" + System.Web.HttpUtility.JavaScriptStringEncode(AdminMailGuid) + "'"));
        }

        /// <summary>
        /// 保存邮件标签
        /// </summary>
        public static AjaxResultModel SaveMailTagListEvent(WebMailEngineParameterClass WebMailEngineParameter, UserInfoModel UserInfo, string AdminMailGuid)
        {
            Dictionary<string, object> p = new Dictionary<string, object>();
            // The condition adds @UserGuid and @g0, @g1… to p, and the tag list adds @t0, @t1….
            // Because the prefixes differ, both lists can live in one dictionary.
            string where = ActionMailCondition(UserInfo, AdminMailGuid, p);
            string tags = ActionInList("t", SplitList(PublicFunctions.PublicFunctions.GetClientData("TagName", FormActionEnum.Form, true)), p);
            // The method deletes, then inserts. The insert crosses the selected mails found in
            // Inbox or Sent with those of the user's tag names that were checked, so names the
            // user does not own are dropped. For example, 2 mails and 2 checked tags insert 4
            // rows. With nothing checked, the list is in (null), so the insert adds nothing and
            // every tag on those mails is cleared.
            return ActionExecute(p, "delete from MailTagList where " + where,
                "insert into MailTagList (UserGuid, MailGuid, TagName) select @UserGuid, m.MailGuid, n.TagName from (select MailGuid from Inbox where " + where + " union select MailGuid from Sent where " + where + ") m, MailTagNameList n where n.UserGuid=@UserGuid and n.TagName" + tags);
        }

        /// <summary>
        /// 用户的标签名称列表
        /// </summary>
        public static List<string> GetMailTagList(string UserGuid, SqlDataFactory db)
        {
            return OwnNameList(UserGuid, db, false);
        }
    }
}
