/*
 * Routes Ajax requests for contact categories and contacts by the Action query value and writes
 * one AjaxResultModel to the response. The page runs only for a signed-in user. The category
 * actions also read an IsPublic flag and pass it to MailContactCategoryClass with the user. The
 * contact actions pass only the user to MailContactClass, which reads any other request data
 * itself. LoadPageLeftMenu alone builds its result here.
 */
using PublicFunctions;
using System;
using MailContactCategoryClass = CustomizedWCFLogic.ServiceFactory.ContactClass.MailContactCategoryClass;
using MailContactClass = CustomizedWCFLogic.ServiceFactory.ContactClass.MailContactClass;

namespace MailServer.Ajax.ServiceFactory
{
    public partial class ContactClass : UserPageBaseClass
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            AjaxResultModel resultModel = new AjaxResultModel();
            // The base page's Init has already run by now, but this check still decides between
            // dispatching and the not-logged-in error.
            if (this.UserInfo != null && this.UserInfo.IsLoggin)
            {
                // Action is read from the query string only, while IsPublic, ID and
                // NoMailContactCategory may come from the form or the query string, so a client
                // must put Action in the URL even when it posts.
                string action = PublicFunctions.PublicFunctions.GetClientData("Action", FormActionEnum.Request_QueryString, true);
                if (Check.IsNull(action))
                {
                    resultModel.ErrorMsg = "必要参数缺失！";
                }
                else
                {
                    // Matching uses C# string equality, which is exact and case-sensitive, so
                    // "Action=loadpageleftmenu" matches no branch. An Action that matches nothing
                    // leaves the new model untouched and writes it with no ErrorMsg.
                    if (action == "LoadMailContactCategoryAdminPage")
                    {
                        // The flag goes to each category call, so the same actions serve both the
                        // public and the personal category sets.
                        bool isPublic = ConvertData.ConvertToBool(PublicFunctions.PublicFunctions.GetClientData("IsPublic", FormActionEnum.Request_Form_or_QueryString, true));
                        resultModel = MailContactCategoryClass.LoadMailContactCategoryAdminPage(this.UserInfo, isPublic);
                    }
                    else if (action == "LoadMailContactCategoryAddNewPage")
                    {
                        bool isPublic = ConvertData.ConvertToBool(PublicFunctions.PublicFunctions.GetClientData("IsPublic", FormActionEnum.Request_Form_or_QueryString, true));
                        resultModel = MailContactCategoryClass.Load_AddNew_Page(this.UserInfo, isPublic);
                    }
                    else if (action == "MailContactCategoryAddNewEvent")
                    {
                        bool isPublic = ConvertData.ConvertToBool(PublicFunctions.PublicFunctions.GetClientData("IsPublic", FormActionEnum.Request_Form_or_QueryString, true));
                        resultModel = MailContactCategoryClass.AddNewEvent(this.UserInfo, isPublic);
                    }
                    else if (action == "LoadMailContactCategoryEditPage")
                    {
                        bool isPublic = ConvertData.ConvertToBool(PublicFunctions.PublicFunctions.GetClientData("IsPublic", FormActionEnum.Request_Form_or_QueryString, true));
                        resultModel = MailContactCategoryClass.Load_Edit_Page(this.UserInfo, isPublic);
                    }
                    else if (action == "MailContactCategoryEditEvent")
                    {
                        bool isPublic = ConvertData.ConvertToBool(PublicFunctions.PublicFunctions.GetClientData("IsPublic", FormActionEnum.Request_Form_or_QueryString, true));
                        resultModel = MailContactCategoryClass.EditEvent(this.UserInfo, isPublic);
                    }
                    else if (action == "MailContactCategoryDeleteEvent")
                    {
                        bool isPublic = ConvertData.ConvertToBool(PublicFunctions.PublicFunctions.GetClientData("IsPublic", FormActionEnum.Request_Form_or_QueryString, true));
                        resultModel = MailContactCategoryClass.DeleteEvent(this.UserInfo, isPublic);
                    }
                    else if (action == "MailContactCategoryClearEvent")
                    {
                        bool isPublic = ConvertData.ConvertToBool(PublicFunctions.PublicFunctions.GetClientData("IsPublic", FormActionEnum.Request_Form_or_QueryString, true));
                        resultModel = MailContactCategoryClass.ClearEvent(this.UserInfo, isPublic);
                    }
                    else if (action == "LoadPageLeftMenu")
                    {
                        // Unlike the other branches, this one marks success itself. It fills
                        // Result with the string from GetPageLeftMenuContactHTML, built from the
                        // ID value and the NoMailContactCategory flag.
                        resultModel.IsSuccess = true;
                        resultModel.Result = CustomizedWCFLogic.ServiceFactory.ContactClass.GetPageLeftMenuContactHTML(this.UserInfo, PublicFunctions.PublicFunctions.GetClientData("ID", FormActionEnum.Request_Form_or_QueryString, true), ConvertData.ConvertToBool(PublicFunctions.PublicFunctions.GetClientData("NoMailContactCategory", FormActionEnum.Request_Form_or_QueryString, true)));
                    }
                    //mail contact
                    else if (action == "LoadMailContactAddNewPage")
                    {
                        // From here on, each branch replaces the whole model with the one
                        // MailContactClass returns, so success and error text come from that call.
                        resultModel = MailContactClass.Load_AddNew_Page(this.UserInfo);
                    }
                    else if (action == "MailContactAddNewEvent")
                    {
                        resultModel = MailContactClass.AddNewEvent(this.UserInfo);
                    }
                    else if (action == "LoadMailContactEditPage")
                    {
                        resultModel = MailContactClass.Load_Edit_Page(this.UserInfo);
                    }
                    else if (action == "MailContactEditEvent")
                    {
                        resultModel = MailContactClass.EditEvent(this.UserInfo);
                    }
                    else if (action == "MailContactDeleteEvent")
                    {
                        resultModel = MailContactClass.DeleteEvent(this.UserInfo);
                    }
                    else if (action == "MailContactBulkDeleteEvent")
                    {
                        resultModel = MailContactClass.BulkDeleteEvent(this.UserInfo);
                    }
                    else if (action == "MoveFolder")
                    {
                        resultModel = MailContactClass.MoveFolder(this.UserInfo);
                    }
                    else if (action == "CopyFolder")
                    {
                        resultModel = MailContactClass.CopyFolder(this.UserInfo);
                    }
                    else if (action == "MailContactExportExcel")
                    {
                        resultModel = MailContactClass.ExportExcel(this.UserInfo);
                    }
                    else if (action == "DeleteFromContactCategory")
                    {
                        resultModel = MailContactClass.DeleteFromContactCategory(this.UserInfo);
                    }
                }
            }
            else
            {
                resultModel.ErrorMsg = "用户未登录！";
            }
            // Every path reaches this write, including the missing-Action, unmatched-Action and
            // not-logged-in cases, so the client always gets one serialized model.
            Response.Write(resultModel.ToString());

        }
    }
}
