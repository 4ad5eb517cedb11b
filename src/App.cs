/*
 * Redirects every request for this page to ~/WebMail.aspx.
 */
using System;


namespace MailServer
{
    public class App : UserPageBaseClass
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Redirect("~/WebMail.aspx");
        }
    }
}
