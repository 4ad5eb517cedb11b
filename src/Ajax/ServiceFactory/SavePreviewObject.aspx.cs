/*
 * Keeps every posted or queried value under a caller-supplied key in StateObjectClass and reports
 * the outcome of Set as text. This page derives from Page, not UserPageBaseClass, so no login is
 * required.
 */
using PublicFunctions;
using System;
using System.Collections.Generic;

namespace MailServer.Ajax.ServiceFactory
{
    public partial class SavePreviewObject : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            AjaxResultModel ajaxResultModel = new AjaxResultModel();
            string uniqueKey = PublicFunctions.PublicFunctions.GetClientData("UniqueKey", FormActionEnum.Request_QueryString, true);
            Dictionary<string, string> getPostDictionary = PublicFunctions.PublicFunctions.GetHttpContextRequestDictonary(FormActionEnum.Request_Form_or_QueryString);
            // Both a non-empty UniqueKey and at least one request value are needed; otherwise only
            // the missing-parameter error is written.
            if (!Check.IsNull(uniqueKey) && getPostDictionary.Count > 0)
            {
                ajaxResultModel.Result = PublicFunctions.StateObjectClass.Set<Dictionary<string, string>>(uniqueKey, getPostDictionary).ToString();
                ajaxResultModel.IsSuccess = true;
            }
            else
            {
                ajaxResultModel.ErrorMsg = "必要参数缺失！";
            }
            Response.Write(ajaxResultModel.ToString());
        }
    }
}
