/*
 * Reports new messages as an Ajax result for a signed-in user, asking
 * WebMailEngine.CheckNewMessage; otherwise it answers with a not-logged-in error.
 */
using CustomizedWCFLogic.ServiceFactory;
using PublicFunctions;
using System;

namespace MailServer.Ajax.ServiceFactory
{
    public partial class CheckNewMessage : UserPageBaseClass
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            AjaxResultModel resultModel = new AjaxResultModel();
            if (this.UserInfo != null && this.UserInfo.IsLoggin)
            {
                resultModel = CustomizedWCFLogic.ServiceFactory.WebMailEngine.CheckNewMessage(this.UserInfo);
            }
            else
            {
                // The fresh model is sent with only ErrorMsg set, so the client can tell this case
                // from an engine result.
                resultModel.ErrorMsg = "用户未登录！";
            }
            Response.Write(resultModel.ToString());
        }
    }
}
