/*
 * Code-behind for the administrator left menu; Page_Load is empty, so the control adds nothing at
 * run time beyond its markup.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using PublicFunctions;

namespace MailServer.UserControls.PageLeftMenuType
{
    #region 管理员
    public class PageLeftMenuAdmin : UserControl
    {
        #region 方法
        protected void Page_Load(object sender, EventArgs e)
        {

        }
        #endregion
    }
    #endregion
}
