/*
 * Adds, re-passwords or deletes the mailbox account of a user identified by GUID, with each
 * request authenticated by an MD5 verify code. An instance is built either from the query string
 * or from explicit values. Each action method first calls IsValidRequest, which compares
 * VerifyCode with GenerateVerifyCode and then loads the user's mailbox mapping row into a private
 * field. The actions read that row, call the mail server account functions, and clear the
 * application caches after a change.
 */
using System;
using System.Linq;

using PublicFunctions;
using PublicWCFLogic;
using PublicWCFLogic.HRDataInterface;

namespace MailServer.Class
{
    public class MailUserInterfaceClass
    {
        public MailUserInterfaceClass()
        {
            // When the Action query value is empty, Action keeps the enum's default value, and
            // that default still goes into the expected verify code.
            string _action = PublicFunctions.PublicFunctions.GetClientData("Action", FormActionEnum.QueryString, true);
            this.UserGuid = PublicFunctions.PublicFunctions.GetClientData("UserGuid", FormActionEnum.QueryString, true);
            this.VerifyCode = PublicFunctions.PublicFunctions.GetClientData("VerifyCode", FormActionEnum.QueryString, true);

            if (!PublicFunctions.Check.IsNull(_action))
            {
                this.Action = PublicFunctions.ConvertData.ConvertStringToEnum<ActionEnum>(_action);
            }
        }

        public MailUserInterfaceClass(ActionEnum Action, string UserGuid, string VerifyCode)
        {
            this.Action = Action;
            this.UserGuid = UserGuid;
            this.VerifyCode = VerifyCode;
        }


        private ActionEnum _action;
        /// <summary>
        /// 动作
        /// </summary>
        public ActionEnum Action
        {
            get { return _action; }
            set { _action = value; }
        }

        private string _userguid;
        /// <summary>
        /// 用户GUID
        /// </summary>
        public string UserGuid
        {
            get { return _userguid; }
            set { _userguid = value; }
        }

        private string _verifycode;
        /// <summary>
        /// md5(md5string + action + userguid)
        /// </summary>
        public string VerifyCode
        {
            get { return _verifycode; }
            set { _verifycode = value; }
        }

        /// <summary>
        /// Set only by IsValidRequest, so every action method must call IsValidRequest before
        /// reading it.
        /// </summary>
        private PublicADONET.UserMailServerAccountMapping _usermailserveraccountmappingobject;
        /// <summary>
        /// UserMailServerAccountMapping
        /// </summary>
        private PublicADONET.UserMailServerAccountMapping UserMailServerAccountMappingObject
        {
            get { return _usermailserveraccountmappingobject; }
            set { _usermailserveraccountmappingobject = value; }
        }

        /// <summary>
        /// 初始化相关请求，返回此请求是否有效
        /// </summary>
        public bool IsValidRequest(ref AjaxResultModel AjaxResultObject)
        {
            bool _isvalidrequest = false;

            // The expected code is rebuilt from the current Action and UserGuid, so a code made
            // for one action or user does not match another. The comparison is exact and
            // case-sensitive.
            if (this.VerifyCode != GenerateVerifyCode())
            {
                AjaxResultObject.IsSuccess = false;
                AjaxResultObject.ErrorMsg = "无效的请求！";
            }
            else
            {
                using (PublicADONET.ApplicationSettingEntities db = new PublicADONET.ApplicationSettingEntities())
                {
                    // A malformed UserGuid makes Guid.Parse throw, and nothing here catches it, so
                    // the exception reaches the caller.
                    Guid guid = Guid.Parse(this.UserGuid);
                    // Only the first mapping row for the user is used. A missing row fails the
                    // request with the GUID shown in the message.
                    this.UserMailServerAccountMappingObject = db.UserMailServerAccountMapping.Where(x => x.UserGuid == guid).FirstOrDefault();
                    if (this.UserMailServerAccountMappingObject == null)
                    {
                        _isvalidrequest = false;
                        AjaxResultObject.ErrorMsg = "用户对象为空（" + this.UserGuid + "）！";
                    }
                    else
                    {
                        _isvalidrequest = true;
                    }
                }
            }

            return _isvalidrequest;
        }


        /// <summary>
        /// 生成验证码
        /// </summary>
        public string GenerateVerifyCode()
        {
            // The hash input is the shared MD5String setting, then the enum name of Action (not
            // its number), then UserGuid, so renaming an enum member changes every code.
            return PublicFunctions.MD5.MD5Data(PublicFunctions.PublicSetting.MD5String + this.Action.ToString() + this.UserGuid);
        }


        /// <summary>
        /// 新加用户
        /// </summary>
        public AjaxResultModel AddUser()
        {
            AjaxResultModel _ajaxresult = new AjaxResultModel();

            if (this.IsValidRequest(ref _ajaxresult))
            {
                //确保此用户没有注册
                if (this.UserMailServerAccountMappingObject.MailServerAccountID == 0)
                {
                    long accountid = 0;
                    // AddAccount returns the new account's ID through accountid, and its result
                    // replaces the one IsValidRequest filled in.
                    _ajaxresult = HRManagementClass.MailServerAccount.AddAccount(this.UserMailServerAccountMappingObject.MailServerDomainID, this.UserMailServerAccountMappingObject.UserGuid.ToString(), this.UserMailServerAccountMappingObject.Name, this.UserMailServerAccountMappingObject.MailServerAccountName, this.UserMailServerAccountMappingObject.Password, ref accountid);
                    if (_ajaxresult.IsSuccess)
                    {
                        // On success the mapping row stores the new account ID and is marked
                        // valid. The nonzero ID is what lets later ChangePassword and DeleteUser
                        // calls act on the account.
                        using (PublicFunctions.DBHelper.RawDBHelper.SqlDataFactory db = new PublicFunctions.DBHelper.RawDBHelper.SqlDataFactory(PublicFunctions.PublicSetting.RawDBHelper_ApplicationSetting_ConnectionStringKey))
                        {
                            //更新UserMailServerAccountMapping
                            db.ExecuteSQLBool("update UserMailServerAccountMapping set MailServerAccountID=" + accountid + ",IsValid='true' where UserGuid='" + this.UserMailServerAccountMappingObject.UserGuid + "'");
                        }

                        //清空缓存
                        ClearCacheClass.ClearCache();
                    }
                }
                else
                {
                    _ajaxresult.IsSuccess = false;
                    _ajaxresult.ErrorMsg = "用户已经注册";
                }
            }

            return _ajaxresult;
        }

        /// <summary>
        /// 修改登陆密码
        /// </summary>
        public AjaxResultModel ChangePassword()
        {
            AjaxResultModel _ajaxresult = new AjaxResultModel();

            if (this.IsValidRequest(ref _ajaxresult))
            {
                // With no mailbox yet this does nothing but still reports success. The password
                // sent is the one stored on the mapping row, not a value taken from the request.
                if (UserMailServerAccountMappingObject.MailServerAccountID > 0)
                {
                    HRManagementClass.MailServerAccount.ChangePassword(UserMailServerAccountMappingObject.MailServerDomainID, UserMailServerAccountMappingObject.MailServerAccountName, UserMailServerAccountMappingObject.Password);
                    //清空缓存
                    ClearCacheClass.ClearCache();
                }

                _ajaxresult.IsSuccess = true;
            }

            return _ajaxresult;
        }

        /// <summary>
        /// 删除账号
        /// </summary>
        public AjaxResultModel DeleteUser()
        {
            AjaxResultModel _ajaxresult = new AjaxResultModel();

            if (this.IsValidRequest(ref _ajaxresult))
            {
                // Same rule as ChangePassword: success is reported even when there is no mailbox,
                // and the account is deleted by its account name.
                if (UserMailServerAccountMappingObject.MailServerAccountID > 0)
                {
                    HRManagementClass.MailServerAccount.DeleteAccount(UserMailServerAccountMappingObject.MailServerAccountName);
                    //清空缓存
                    ClearCacheClass.ClearCache();
                }

                _ajaxresult.IsSuccess = true;
            }

            return _ajaxresult;
        }
    }
}
