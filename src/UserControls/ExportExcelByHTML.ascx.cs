/*
 * User control whose load handler is empty, so it adds no code-behind behavior to its markup.
 */
using System;
using MailServer.Class;

namespace MailServer.UserControls
{
    /// <summary>
    /// ExportExcelByHTML 的摘要说明
    /// </summary>
    public class ExportExcelByHTML : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
