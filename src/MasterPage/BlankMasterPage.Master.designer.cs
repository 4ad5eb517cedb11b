namespace MailServer.MasterPage
{
    public partial class BlankMasterPage
    {
        protected global::MailServer.UserControls.MetaInfo MetaInfo;

        protected global::System.Web.UI.WebControls.Literal AllJSFunctionLiteral;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder ScriptContentPlaceHolder;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder PageMainContentPlaceHolder;

        protected global::MailServer.UserControls.ExportExcelByHTML ExportExcelByHTML;
    }
}
