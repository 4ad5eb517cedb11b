/*
 * Builds the settings and change-password dialogs as HTML and handles what they post. The settings
 * page takes the name and address from the passed mail server account and the signature from
 * MailUserSetting. Its save posts Name and Signature to SaveSetting, which writes the name into
 * UserMailServerAccountMapping and inserts or updates the signature. The password dialog posts its
 * form to ChangePassword. That method validates against the stored mapping and updates the
 * mapping's password. When the mapping links a mail server account, it also changes the password
 * there through the HR interface.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PublicFunctions;
using PublicFunctions.Button;
using SqlDataFactory = PublicFunctions.DBHelper.RawDBHelper.SqlDataFactory;
using static CustomizedWCFLogic.ServiceFactory.WebMailEngine;

namespace CustomizedWCFLogic.ServiceFactory
{
    /// <summary>
    /// 设置
    /// </summary>
    public static class SettingClass
    {
        #region 页面

        /// <summary>
        /// 设置页面
        /// </summary>
        public static AjaxResultModel LoadSettingPage(PublicFunctions.MailServer.Accounts.AccountClass Account, UserInfoModel UserInfo)
        {
            AjaxResultModel result = new AjaxResultModel();
            string signature;
            using (SqlDataFactory db = OpenDB())
            {
                // The signature lives in MailUserSetting, separate from the account name. A user
                // may have no row yet, a case SaveSetting handles by inserting one.
                signature = db.GetCellFieldValue("Signature", "select Signature from MailUserSetting where UserGuid=@UserGuid",
                    new Dictionary<string, object> { { "@UserGuid", UserInfo.UserGuid } });
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("<div class='SettingForm'><table>");
            // Values are HTML-encoded because they sit inside single-quoted attributes and element
            // text.
            sb.Append("<tr><td>姓名：</td><td><input type='text' id='SettingName' name='Name' value='" + Html(Account.Name) + "' /></td></tr>");
            sb.Append("<tr><td>邮箱地址：</td><td>" + Html(Account.Address) + "</td></tr>");
            sb.Append("<tr><td>签名：</td><td><textarea id='SettingSignature' name='Signature' rows='6' cols='60'>" + Html(signature) + "</textarea></td></tr>");
            sb.Append("<tr><td></td><td>");
            // The save script reads the two fields by id (SettingName, SettingSignature) instead
            // of posting a form, so those ids must stay in step. Its callback only alerts and does
            // not reload the page.
            sb.Append(new RoundButton(RoundButtonTypeEnum.保存)
            {
                Text = "保存",
                ClickEventSetting = "javascript:AjaxPost('Ajax/ServiceFactory/SettingClass.aspx?Action=SaveSetting',{Name:document.getElementById('SettingName').value,Signature:document.getElementById('SettingSignature').value},function(){alert('设置已保存！');});"
            }.ToHTML());
            // The password change opens as its own dialog, which PostDialogForm later submits as a
            // form.
            sb.Append(" <a href=\"javascript:LoadDialog('Ajax/ServiceFactory/SettingClass.aspx?Action=LoadChangePasswordPage',{});\">修改密码</a>");
            sb.Append("</td></tr></table></div>");

            result.Result = sb.ToString();
            result.IsSuccess = true;
            return result;
        }

        /// <summary>
        /// 修改密码页面
        /// </summary>
        public static AjaxResultModel LoadChangePasswordPage(UserInfoModel UserInfo)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<div class='ChangePasswordForm'><table>");
            sb.Append("<tr><td>原密码：</td><td><input type='password' name='OldPassword' /></td></tr>");
            sb.Append("<tr><td>新密码：</td><td><input type='password' name='NewPassword' /></td></tr>");
            sb.Append("<tr><td>确认新密码：</td><td><input type='password' name='ConfirmPassword' /></td></tr>");
            sb.Append("<tr><td></td><td>");
            // PostDialogForm posts the dialog's inputs, so their names must match the OldPassword,
            // NewPassword and ConfirmPassword keys that ChangePassword reads.
            sb.Append(new RoundButton(RoundButtonTypeEnum.保存)
            {
                Text = "修改密码",
                ClickEventSetting = "javascript:PostDialogForm('Ajax/ServiceFactory/SettingClass.aspx?Action=ChangePassword',{},function(){CloseDialog();alert('密码已修改！');});"
            }.ToHTML());
            sb.Append(" ").Append(new RoundButton(RoundButtonTypeEnum.Cancel) { Text = "取消", ClickEventSetting = "javascript:CloseDialog();" }.ToHTML());
            sb.Append("</td></tr></table></div>");

            return new AjaxResultModel { IsSuccess = true, Result = sb.ToString() };
        }

        #endregion

        #region 动作

        /// <summary>
        /// 保存设置（姓名、签名）
        /// </summary>
        public static AjaxResultModel SaveSetting(UserInfoModel UserInfo)
        {
            AjaxResultModel result = new AjaxResultModel();
            string name = PublicFunctions.PublicFunctions.GetClientData("Name", FormActionEnum.Form, true);
            string signature = PublicFunctions.PublicFunctions.GetClientData("Signature", FormActionEnum.Form);
            // Only the name is required; an empty signature is stored as given.
            if (Check.IsNull(name))
            {
                result.ErrorMsg = "必要参数缺失！";
                return result;
            }

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "@UserGuid", UserInfo.UserGuid }, { "@Name", name }, { "@Signature", signature }
            };
            using (SqlDataFactory db = OpenDB())
            {
                // This update's result is not checked. IsSuccess reflects only the signature write
                // below.
                db.ExecuteSQLBool("update UserMailServerAccountMapping set Name=@Name where UserGuid=@UserGuid", parameters);
                // The signature is written as an upsert: count the user's settings rows, then
                // update when one exists, otherwise insert.
                bool exists = ConvertData.ConvertLong(db.GetCellFieldValue("Total", "select count(*) as Total from MailUserSetting where UserGuid=@UserGuid", parameters)) > 0;
                result.IsSuccess = db.ExecuteSQLBool(exists
                    ? "update MailUserSetting set Signature=@Signature where UserGuid=@UserGuid"
                    : "insert into MailUserSetting(UserGuid,Signature) values(@UserGuid,@Signature)", parameters);
            }
            if (!result.IsSuccess)
            {
                result.ErrorMsg = "保存设置失败！";
            }
            return result;
        }

        /// <summary>
        /// 修改密码（用户映射与邮件服务器帐号）
        /// </summary>
        public static AjaxResultModel ChangePassword(UserInfoModel UserInfo)
        {
            AjaxResultModel result = new AjaxResultModel();
            string oldPassword = PublicFunctions.PublicFunctions.GetClientData("OldPassword", FormActionEnum.Form, true);
            string newPassword = PublicFunctions.PublicFunctions.GetClientData("NewPassword", FormActionEnum.Form, true);
            string confirmPassword = PublicFunctions.PublicFunctions.GetClientData("ConfirmPassword", FormActionEnum.Form, true);

            // The mapping supplies both the stored password to compare against and the mail server
            // account to update.
            PublicADONET.UserMailServerAccountMapping mapping = PublicFunctions.MailServer.MailServerInterface.GetUserMailServerAccountMapping(UserInfo.UserGuid);
            if (mapping == null)
            {
                result.ErrorMsg = "对不起，您还没有开通邮箱！";
            }
            else if (mapping.Password != oldPassword)
            {
                result.ErrorMsg = "原密码不正确！";
            }
            else if (Check.IsNull(newPassword))
            {
                result.ErrorMsg = "新密码不能为空！";
            }
            else if (newPassword != confirmPassword)
            {
                result.ErrorMsg = "两次输入的新密码不一致！";
            }
            // The checks run in order and the first failing one sets ErrorMsg. Any message ends
            // the call before anything is written.
            if (!Check.IsNull(result.ErrorMsg))
            {
                return result;
            }

            using (SqlDataFactory db = OpenDB())
            {
                // The mapping's password is changed first. The mail server is only touched after
                // this update succeeds.
                result.IsSuccess = db.ExecuteSQLBool("update UserMailServerAccountMapping set Password=@Password where UserGuid=@UserGuid",
                    new Dictionary<string, object> { { "@Password", newPassword }, { "@UserGuid", UserInfo.UserGuid } });
            }
            if (!result.IsSuccess)
            {
                result.ErrorMsg = "修改密码失败！";
            }
            else if (mapping.MailServerAccountID > 0)
            {
                // When the mapping links a mail server account (ID above zero), the returned
                // result is the one from the server-side change. A server failure is then reported
                // while the mapping already holds the new password.
                result = PublicWCFLogic.HRDataInterface.HRManagementClass.MailServerAccount.ChangePassword(mapping.MailServerDomainID, mapping.MailServerAccountName, newPassword);
            }
            return result;
        }

        #endregion
    }
}
