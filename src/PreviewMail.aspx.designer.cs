namespace MailServer
{
    public partial class PreviewMail
    {
        protected global::System.Web.UI.WebControls.Literal AllJSFunctionLiteral;

        protected global::System.Web.UI.WebControls.Literal PageLogoLiteral;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainContentDIV;
    }
}
