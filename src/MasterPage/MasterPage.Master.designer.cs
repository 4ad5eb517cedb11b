namespace MailServer.MasterPage
{
    public partial class MasterPage
    {
        protected global::MailServer.UserControls.MetaInfo MetaInfo;

        protected global::System.Web.UI.WebControls.Literal AllJSFunctionLiteral;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder ScriptContentPlaceHolder;

        protected global::MailServer.UserControls.PageHeader PageHeader;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder PageLeftMenuContentPlaceHolder;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder PageMainContentPlaceHolder;

        protected global::MailServer.UserControls.PageBottom PageBottom;

        protected global::MailServer.UserControls.ExportExcelByHTML ExportExcelByHTML;
    }
}
