/*
 * Any request to this page clears the application's cache through ClearCacheClass, then writes a
 * success result model to the response.
 */
using System;
using MailServer.Class;

namespace MailServer
{
    /// <summary>
    /// UpdateApplication 的摘要说明
    /// </summary>
    public class UpdateApplication : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            ClearCacheClass.ClearCache();
            Response.Write(new PublicFunctions.AjaxResultModel() { IsSuccess = true });
        }
    }
}
