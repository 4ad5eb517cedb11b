/*
 * Runs one mail-user action per request. MailUserInterfaceClass reads the action itself, the
 * matching method runs, and its result is written to the response as text. Any action other than
 * AddUser, ChangePassword or DeleteUser writes a fresh default AjaxResultModel.
 */
using System;
using System.Web;
using MailServer.Class;
using PublicFunctions;

namespace MailServer.Interface
{
    /// <summary>
    /// 邮件服务的Ajax调用接口
    /// </summary> 
    public partial class User : System.Web.UI.Page
    {
        /// <summary>
        /// 页面加载时指定的动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            MailUserInterfaceClass tmpOperation = new MailUserInterfaceClass();

            AjaxResultModel tmpResult = new AjaxResultModel();
            if (tmpOperation.Action == ActionEnum.AddUser)
            {
                tmpResult = tmpOperation.AddUser();
            }
            else if (tmpOperation.Action == ActionEnum.ChangePassword)
            {
                tmpResult = tmpOperation.ChangePassword();
            }
            else if (tmpOperation.Action == ActionEnum.DeleteUser)
            {
                tmpResult = tmpOperation.DeleteUser();
            }
            // Every path writes exactly one result string.
            Response.Write(tmpResult.ToString());
        }
    }
}
