/*
 * Test page whose load handler only sets a local SSL flag and writes nothing to the response.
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

namespace MailServer.Test
{
    /// <summary>
    /// TestReceiveMail 的摘要说明
    /// </summary>
    public class TestReceiveMail : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            bool EnableSSL = true;
        }
    }
}
