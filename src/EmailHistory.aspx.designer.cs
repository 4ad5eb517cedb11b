namespace MailServer
{
    public partial class EmailHistory
    {
        protected global::System.Web.UI.WebControls.Literal AllJSFunctionLiteral;

        protected global::System.Web.UI.WebControls.Literal MainContentLiteral;

        protected global::System.Web.UI.WebControls.Literal PageBottomToolbarLiteral;
    }
}
