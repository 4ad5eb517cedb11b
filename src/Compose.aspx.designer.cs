namespace MailServer
{
    public partial class Compose
    {
        protected global::System.Web.UI.WebControls.Literal AllJSFunctionLiteral;

        protected global::MailServer.UserControls.PageLeftMenuType.PageLeftMenuMail PageLeftMenu;

        protected global::System.Web.UI.WebControls.Literal PageTopToolbarLiteral;

        protected global::System.Web.UI.WebControls.Literal PageMainContentInfo;
    }
}
