/*
 * User control whose load handler is empty, adding no behavior to its markup.
 */
using System;
using MailServer.Class;

namespace MailServer.UserControls
{
    /// <summary>
    /// 最底加载的内容
    /// 一般来说,存放的是关统计统的一些内容
    /// </summary>
    public class PageBottom : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
