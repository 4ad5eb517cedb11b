/*
 * Handles the settings Ajax actions for a signed-in user. SaveSetting saves basic profile data;
 * LoadChangePasswordPage and ChangePassword handle the password change. The action name comes from
 * the query string and picks one CustomizedWCFLogic.ServiceFactory.SettingClass call, whose model
 * is written back.
 */
using PublicFunctions;
using System;

namespace MailServer.Ajax.ServiceFactory
{
    public partial class SettingClass : UserPageBaseClass
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            /*
                包含
                基本資料|密碼變更

            */
            AjaxResultModel resultModel = new AjaxResultModel();
            if (this.UserInfo != null && this.UserInfo.IsLoggin)
            {
                // The Action name is compared with exact, case-sensitive equality, and only the
                // query string is read for it.
                string action = PublicFunctions.PublicFunctions.GetClientData("Action", FormActionEnum.Request_QueryString, true);
                if (Check.IsNull(action))
                {
                    resultModel.ErrorMsg = "必要参数缺失！";
                }
                else
                {
                    //基本資料 儲存設定
                    if (action == "SaveSetting")
                    {
                        resultModel = CustomizedWCFLogic.ServiceFactory.SettingClass.SaveSetting(this.UserInfo);
                    }
                    //加載變更密碼頁
                    else if (action == "LoadChangePasswordPage")
                    {
                        resultModel = CustomizedWCFLogic.ServiceFactory.SettingClass.LoadChangePasswordPage(this.UserInfo);
                    }
                    //變更密碼
                    else if (action == "ChangePassword")
                    {
                        // An unknown Action matches no branch, so the blank model is written with
                        // no ErrorMsg and the client gets no hint of the cause.
                        resultModel = CustomizedWCFLogic.ServiceFactory.SettingClass.ChangePassword(this.UserInfo);
                    }

                }
            }
            else
            {
                resultModel.ErrorMsg = "用户未登录！";
            }
            Response.Write(resultModel.ToString());
        }
    }
}
