namespace MailServer
{
    public partial class Contact
    {
        protected global::System.Web.UI.WebControls.Literal AllJSFunctionLiteral;

        protected global::MailServer.UserControls.PageLeftMenuType.PageLeftMenuContact PageLeftMenu;

        protected global::System.Web.UI.WebControls.Literal PageTopToolbarLiteral;

        protected global::System.Web.UI.WebControls.Literal MainContentLiteral;
    }
}
