namespace MailServer
{
    public partial class Error
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        protected global::MailServer.UserControls.MetaInfo MetaInfo;

        protected global::System.Web.UI.WebControls.Literal AllJSFunctionLiteral;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainContentDIV;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ToolBarDIV;
    }
}
