using System;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PublicFunctions;
using PublicFunctions.CopyRight;

namespace MailServer
{
    #region 校验版权
    public class VerifyCopyRight : System.Web.UI.Page
    {
        #region 控件
        protected System.Web.UI.WebControls.Literal AllJSFunctionLiteral;

        protected System.Web.UI.HtmlControls.HtmlGenericControl MainContentDIV;
        #endregion

        #region 方法
        protected void Page_Load(object sender, EventArgs e)
        {
            if (PublicFunctions.CopyRight.Verification.IsValidAuthorization())
            {
                MainContentDIV.InnerHtml = PublicFunctions.CopyRight.Verification.GetCopyRightInfo();
            }
            else
            {
                MainContentDIV.InnerHtml = PublicFunctions.CopyRight.Verification.GetVerifyCopyRightForm();
            }
        }
        #endregion
    }
    #endregion
}
