namespace MailServer
{
    public partial class LoginAccount
    {
        protected global::MailServer.UserControls.MetaInfo MetaInfo;

        protected global::System.Web.UI.WebControls.Literal AllJSFunctionLiteral;
    }
}
