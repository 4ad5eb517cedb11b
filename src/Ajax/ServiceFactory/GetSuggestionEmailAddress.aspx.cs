/*
 * Returns email address suggestions for the jQuery-style "term" query value as a bare JSON array
 * of strings, not an AjaxResultModel.
 */
using CustomizedWCFLogic.ServiceFactory;
using PublicFunctions;
using System;
using System.Collections.Generic;

namespace MailServer.Ajax.ServiceFactory
{
    public partial class GetSuggestionEmailAddress : UserPageBaseClass
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string keyword = PublicFunctions.PublicFunctions.GetClientData("term", FormActionEnum.Request_QueryString, true);
            // No login check is made here; the page relies on the base class Init redirect, and
            // the current UserInfo is passed through.
            List<string> resultList = CustomizedWCFLogic.ServiceFactory.WebMailEngine.GetSuggestionEmailAddressList(this.UserInfo, keyword);
            Response.Write(Serializer.SerializeJSON(resultList));
        }
    }
}
