/*
 * Local-only helper that writes a sample ComposeInterface.aspx query string. It takes the current
 * tick count as a timestamp and derives the verify code as the MD5 of PublicSetting.MD5String
 * followed by that timestamp.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Security.Cryptography;
using System.Web.Configuration;
using System.Net.Mail;
using MailServer.Test;
using PublicFunctions;
using CustomizedWCFLogic;
using PublicADONET;
using PublicFunctions.MailServer.Accounts;

namespace MailServer.Test
{
    /// <summary>
    /// test 的摘要说明
    /// </summary>
    public class test : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //测试链接只给本机的请求
            if (!Request.IsLocal)
            {
                return;
            }
            string SenderUserGuid = "2971ABC5-AC17-455C-AC33-C91066707F9C";
            string SenderName = "李明";
            string TimeStamp = DateTime.Now.Ticks.ToString();
            // Each code is tied to its timestamp, so the printed TimeStamp and VerifyCode values
            // belong together.
            string VerifyCode = PublicFunctions.MD5.MD5Data(PublicSetting.MD5String + TimeStamp);

            Response.Write("ComposeInterface.aspx?TimeStamp="+TimeStamp+"&VerifyCode="+VerifyCode+"&SenderUserGuid="+ SenderUserGuid + "&SenderName="+ SenderName);


        }
    }
}
