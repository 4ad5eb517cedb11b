using System;
using MailServer.Class;

namespace MailServer.UserControls
{
    /// <summary>
    /// 左侧菜单
    /// </summary>
    public class PageLeftMenu : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
