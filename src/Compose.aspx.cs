/*
 * Renders the compose-mail page for a logged-in user. Page_Load sets up the master page and passes
 * the user and the mail engine parameters to the left menu. It then loads the body and toolbar
 * through LoadComposePage, and when that call returns script it emits the script together with the
 * serialized engine parameters.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using PublicFunctions;
using static CustomizedWCFLogic.ServiceFactory.WebMailEngine;

namespace MailServer
{
    public partial class Compose : UserPageBaseClass
    {
        public Compose()
        {
            this.RequiredUserMailServerRole = CustomizedWCFLogic.ProjectSetting.UserMailServerRoleEnum.User;
        }


        protected void Page_Load(object sender, EventArgs e)
        {
            if (this.UserInfo.IsLoggin)
            {
                this.PageSetting();

                WebMailEngineParameterClass _webmailengineparameter = new WebMailEngineParameterClass(this.UserInfo.UserGuid, PublicFunctions.PublicFunctions.GetHttpContextRequestDictonary(FormActionEnum.QueryString));

                this.PageLeftMenu.CheckUserObject = this.CheckUserObject;
                this.PageLeftMenu.UserInfo = this.UserInfo;

                // Folder is cleared before the menu gets the parameters, so any Folder value taken
                // from the query string is dropped on this page.
                _webmailengineparameter.Folder = "";
                this.PageLeftMenu.WebMailEngineParameter = _webmailengineparameter;

                string toolbarStr = "";
                AjaxResultModel _ajaxresult = CustomizedWCFLogic.ServiceFactory.ComposeClass.LoadComposePage(UserInfo, ref toolbarStr, false);

                StringBuilder _out = new StringBuilder();
                if (_ajaxresult.IsSuccess)
                {
                    this.PageTopToolbarLiteral.Text = toolbarStr;
                    _out.Append(_ajaxresult.Result);
                }
                else
                {
                    // On failure only the error box is shown, and the toolbar literal is left
                    // unset.
                    _out.Append("<div class='AlertMsgDIVNew'>" + _ajaxresult.ErrorMsg + "</div>");
                }

                this.PageMainContentInfo.Text = _out.ToString();
                if (!PublicFunctions.Check.IsNull(_ajaxresult.Script))
                {
                    // This block is written only when script came back. Without it,
                    // WebMailEngineParameter is not defined on the page either.
                    this.AllJSFunctionLiteral.Text = "<script type=\"text/javascript\">var WebMailEngineParameter=" + Serializer.SerializeJSON(_webmailengineparameter) + ";" + _ajaxresult.Script + "DomReady(function(){});</script>";
                }
            }
        }

        private void PageSetting()
        {
            WebContentMasterPageParameterClass webcontentmasterpageparameter = new WebContentMasterPageParameterClass();
            webcontentmasterpageparameter.NeedCheckUserIsLoggin = true;
            // The empty keywords and description make MetaContentClass fill them from the
            // PageKeywords and PageDescription app settings.
            webcontentmasterpageparameter.MetaContentObject = new MetaContentClass("写信 - 最好用的企业邮箱", "", "");

            // The cast requires this page's master to be the MasterPage class.
            // NeedCheckUserIsLoggin set to true makes the master's PreRender redirect visitors who
            // are not logged in.
            MailServer.MasterPage.MasterPage _masterpage = (MailServer.MasterPage.MasterPage)this.Master;
            _masterpage.WebContentMasterPageParameter = webcontentmasterpageparameter;
            _masterpage.PageHeaderMenuCategory = CustomizedWCFLogic.ProjectSetting.PageHeaderMenuCategoryEnum.Email;
        }
    }
}
