/*
 * Sends mail for an outside caller that is not signed in. The caller must give a sender GUID, a
 * sender name, a timestamp and a verification code. The timestamp and code are checked by
 * SystemSettingClass.IsValidRequest, and only then is ComposeClass.SendEmail called with a minimal
 * user model.
 */
using CustomizedWCFLogic.ServiceFactory;
using PublicFunctions;
using System;

namespace MailServer.Ajax.ServiceFactory
{
    public partial class SendEmailInterface : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            AjaxResultModel resultModel = new AjaxResultModel();
            //Request 的時間戳 Time Stamp
            string timeStamp = Request.Form["TimeStamp"];
            //驗證碼
            string verifyCode = Request.Form["VerifyCode"];
            //使用者ID
            string senderUserGuid = Request.Form["SenderUserGuid"];
            // The sender GUID and name are taken from the form first and then from the query
            // string. The timestamp and code come from the form only.
            if (Check.IsNull(senderUserGuid))  //或許是在QueryString當中
            {
                senderUserGuid = Request.QueryString["SenderUserGuid"];
            }
            //發送者姓名
            string senderName = Request.Form["SenderName"];
            if (Check.IsNull(senderName))  //或許是在QueryString當中
            {
                senderName = Request.QueryString["SenderName"];
            }

            Guid senderGuid;
            // A value such as "abc" for SenderUserGuid fails Guid.TryParse and gets the same
            // missing-parameter error as an absent one.
            if (Check.IsNull(senderUserGuid) || Check.IsNull(senderName) || !Guid.TryParse(senderUserGuid, out senderGuid))  //使用者
            {
                resultModel.ErrorMsg = "必要参数缺失！";
            }
            else if (SystemSettingClass.IsValidRequest(timeStamp, verifyCode, out resultModel))  //时间戳与验证码
            {
                //Important : 這裡的UserInfo不是真實使用者，只準備了Guid跟名稱
                UserInfoModel UserInfo = new UserInfoModel()
                {
                    UserGuid = senderGuid.ToString(),
                    Realname = senderName,
                };

                // IsValidRequest gave back its own model through out, so a failed check writes
                // that model and this send is skipped.
                resultModel = ComposeClass.SendEmail(UserInfo);
            }
            Response.Write(resultModel.ToString());
        }
    }
}
