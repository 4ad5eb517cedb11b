/*
 * Ends a web mail session. Unless RemoveUserFromOnlineList converts to true, it removes the socket
 * online-list entry for the posted ClientSocketIP, if one was given, and clears each cookie sent
 * with the request. It then reports success in every case.
 */
using System;
using System.Web;
using System.Web.UI;

using PublicFunctions;


using PublicFunctions.MailServer.Message;
using PublicADONET;
using PublicFunctions.Communication;

namespace MailServer.Ajax.User
{
    public class Logout : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            bool RemoveUserFromOnlineList = ConvertData.ConvertToBool(PublicFunctions.PublicFunctions.GetClientData("RemoveUserFromOnlineList", FormActionEnum.Both, true));


            // When the flag is true none of this runs, and the reply is the same success result.
            if (!RemoveUserFromOnlineList)
            {
                string ClientSocketIP = PublicFunctions.PublicFunctions.GetClientData("ClientSocketIP", FormActionEnum.Form, true);

                if (!Check.IsNull(ClientSocketIP))
                {

                    PublicFunctions.Communication.SocketOnlineUserList.RemoveUserByClientSocketIP(ClientSocketIP);
                }

                //清除登录Cookie
                string[] CookieList = Request.Cookies.AllKeys;
                // Each key found in the request's cookies is cleared by name.
                for (int i = 0; i < CookieList.Length; i++)
                {
                    string Key = CookieList[i];
                    PublicFunctions.Cookie.ClearCookie(Key);
                }
            }
            AjaxResultModel AjaxResultObject = new AjaxResultModel();
            AjaxResultObject.IsSuccess = true;
            Response.Write(AjaxResultObject.ToString());
        }
    }
}
