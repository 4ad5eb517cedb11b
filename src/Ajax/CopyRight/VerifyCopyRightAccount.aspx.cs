using PublicFunctions;
using System;

namespace MailServer.Ajax.CopyRight
{
    public partial class VerifyCopyRightAccount : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //檢驗版權正確性
            string serialNumber = PublicFunctions.PublicFunctions.GetClientData("SerialNumber", FormActionEnum.Request_Form_or_QueryString, true);
            // The serial number may come from the form or the query string, and the engine's
            // result is written back unchanged.
            AjaxResultModel ajaxResultModel = new VerifyCopyRightEngine().Verify(serialNumber);
            Response.Write(ajaxResultModel.ToString());
        }
    }
}
