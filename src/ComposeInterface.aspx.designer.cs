namespace MailServer
{
    public partial class ComposeInterface
    {
        protected global::System.Web.UI.WebControls.Literal AllJSFunctionLiteral;

        protected global::System.Web.UI.WebControls.Literal MainContentLiteral;

        protected global::System.Web.UI.WebControls.Literal PageTopToolbarLiteral;
    }
}
