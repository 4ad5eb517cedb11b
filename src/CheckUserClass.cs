/*
 * Keeps the signed-in user's profile in a cookie and performs the login. The UserInfo getter reads
 * the cookie named by the CookieKey app setting, Base64-decodes it with the "unicode" encoding
 * name and deserializes the JSON into a UserInfoModel; the setter does the reverse.
 * SubmitLoginAccount checks the mail server settings, then authenticates in one of three ways
 * chosen by the configured UserLoginMode. On success it stores the model through the UserInfo
 * setter, so later requests read it back from the cookie. Each attempt that gets past the settings
 * check is written to the system log, whether it succeeds or fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using System.Configuration;

using PublicFunctions;

namespace MailServer
{
    public class CheckUserClass
    {
        public UserInfoModel UserInfo
        {
            get
            {
                // A missing or whitespace cookie goes straight to a new empty UserInfoModel, so
                // callers get an object to test IsLoggin on instead of null.
                string CookieObject = PublicFunctions.Cookie.Read(ConfigurationManager.AppSettings["CookieKey"]);

                if (!string.IsNullOrWhiteSpace(CookieObject))
                {
                    try
                    {
                        UserInfoModel _userinfo = (UserInfoModel)(new JavaScriptSerializer().Deserialize(PublicFunctions.Base64.DecodeBase64("unicode", CookieObject), typeof(UserInfoModel)));
                        // A cookie that fails Base64 or JSON decoding is swallowed by the empty
                        // catch. A model that decodes but whose IsValid is false is also dropped,
                        // and both cases end in the empty model below.
                        if (_userinfo.IsValid)
                        {
                            return _userinfo;
                        }
                    }
                    catch { }
                }
                return new UserInfoModel();
            }
            set
            {
                // Assigning null writes an empty cookie value instead of serializing. The encoding
                // name here must stay the same as the one the getter decodes with, or existing
                // cookies stop reading back.
                PublicFunctions.Cookie.Write(ConfigurationManager.AppSettings["CookieKey"],
                     value == null ? "" : PublicFunctions.Base64.EncodeBase64("unicode", new JavaScriptSerializer().Serialize(value)));
            }
        }

        /// <summary>
        /// 获取UserInfo的JSON字符串，在Javascript中直接使用
        /// </summary>
        public string UserInfoJSON
        {
            get
            {
                // Returns the cookie exactly as the UserInfo setter stored it, which is Base64
                // text of the serialized JSON. It is not decoded and is not checked with IsValid.
                return PublicFunctions.Cookie.Read(ConfigurationManager.AppSettings["CookieKey"]);
            }
        }

        /// <summary>
        /// 清理缓存
        /// </summary>
        public static void Clear()
        {
            PublicFunctions.Cookie.ClearCookie(ConfigurationManager.AppSettings["CookieKey"]);
        }

        /// <summary>
        /// 验证用户帐号
        /// </summary>
        public static void SubmitLoginAccount(ref AjaxResultModel AjaxResultObject)
        {
            // All three values are read from the posted form. Only SubSystemCode falls back to the
            // query string when the form does not have it.
            string SubSystemCode = PublicFunctions.PublicFunctions.GetClientData("SubSystemCode", FormActionEnum.Form, true);
            string LoginUsername = PublicFunctions.PublicFunctions.GetClientData("LoginUsername", FormActionEnum.Form, true);
            string LoginPassword = PublicFunctions.PublicFunctions.GetClientData("LoginPassword", FormActionEnum.Form, true);

            if (PublicFunctions.Check.IsNull(SubSystemCode))
            {
                SubSystemCode = PublicFunctions.PublicFunctions.GetClientData("SubSystemCode", FormActionEnum.QueryString, true);
            }

            if (PublicFunctions.Check.IsNull(SubSystemCode) || 
                PublicFunctions.Check.IsNull(LoginUsername) || 
                PublicFunctions.Check.IsNull(LoginPassword))
            {
                AjaxResultObject.ErrorMsg = "必要参数不完整！";
            }
            else
            {
                // The caller's ref object is replaced by the overload's result, so any fields the
                // caller set beforehand are discarded.
                AjaxResultObject = SubmitLoginAccount(SubSystemCode, LoginUsername, LoginPassword);
            }
        }

        /// <summary>
        /// 验证用户帐号
        /// </summary>
        public static AjaxResultModel SubmitLoginAccount(string SubSystemCode, string LoginUsername, string LoginPassword)
        {
            AjaxResultModel _result = new AjaxResultModel();
            // If the mail server settings check fails, no login is attempted and nothing is
            // logged. The result is returned as that check filled it in.
            if (PublicFunctions.MailServer.MailServerInterface.IsValidMailServerSetting(ref _result))
            {
                // The model starts empty so the outer catch and the final IsLoggin test still have
                // an object if a mode throws before assigning one.
                UserInfoModel _userinfo = new UserInfoModel();

                try
                {
                    //登录账号模式
                    if (CustomizedWCFLogic.ProjectSetting.UserLoginMode == CustomizedWCFLogic.ProjectSetting.UserLoginModeEnum.HRSystem)
                    {
                        // Mode one: the framework service checks the credentials and returns the
                        // user as JSON. A successful login still needs a mailbox mapping whose
                        // MailServerDomainID is a key in MailServerDomainDictionary; otherwise
                        // IsLoggin is set back to false with a matching message.
                        WCFUI.SystemFrameworkService wcfservice = new WCFUI.SystemFrameworkService();

                        _userinfo = (UserInfoModel)(new JavaScriptSerializer().Deserialize(wcfservice.Check_UserLogin(SubSystemCode, LoginUsername, LoginPassword), typeof(UserInfoModel)));
                        if (_userinfo.IsLoggin)
                        {
                            //验证当前用户有没有关联邮箱
                            PublicADONET.UserMailServerAccountMapping _usermailserveraccountmapping = PublicFunctions.MailServer.MailServerInterface.GetUserMailServerAccountMapping(_userinfo.UserGuid);
                            if (_usermailserveraccountmapping == null)
                            {
                                _userinfo.IsLoggin = false;
                                _userinfo.ActionResultMsg = "对不起，无效的邮箱或邮箱已被冻结！";
                            }
                            else //验证服务器域名
                            {
                                if (!PublicFunctions.PublicSetting.MailServerDomainDictionary.ContainsKey(_usermailserveraccountmapping.MailServerDomainID))
                                {
                                    _userinfo.IsLoggin = false;
                                    _userinfo.ActionResultMsg = "对不起，邮箱所在的域名无效或已被冻结！";
                                }
                            }
                        }
                    }
                    else if (CustomizedWCFLogic.ProjectSetting.UserLoginMode == CustomizedWCFLogic.ProjectSetting.UserLoginModeEnum.HRManagement)
                    {
                        //兼容登录名带后邮箱后缀
                        if (LoginUsername.Contains("@"))
                        {
                            // Only the text before the first '@' is kept, so "name@domain" becomes
                            // "name".
                            LoginUsername = LoginUsername.Split('@').First();
                        }

                        CRMAPI.HRDataInterface.HRManagementClass _hrmanagement = new CRMAPI.HRDataInterface.HRManagementClass();
                        _userinfo = new UserInfoModel();

                        try
                        {
                            // An exception from this check is caught here, so its message lands on
                            // the empty model instead of reaching the outer catch.
                            _userinfo = _hrmanagement.CheckUserLogin(LoginUsername, LoginPassword, "System-CRM");
                        }
                        catch (Exception ex)
                        {
                            _userinfo.ActionResultMsg = ex.Message;
                        }

                        //验证是否根据IP段访问
                        if (_userinfo.IsLoggin)
                        {
                            using (PublicFunctions.DBHelper.RawDBHelper.SqlDataFactory db =
                                new PublicFunctions.DBHelper.RawDBHelper.SqlDataFactory(PublicFunctions.PublicSetting.RawDBHelper_ApplicationSetting_ConnectionStringKey))
                            {
                                //判断是否限制访问
                                if (CRMAPI.HRDataInterface.HRManagementClass.CheckIsEnableSecurityVerify(_userinfo.UserGuid))
                                {
                                    // The IP restriction applies only when security verification
                                    // is enabled for the user and at least one range is stored. A
                                    // null or empty list lets the login through.
                                    List<string> iprangelist = CommonDataMappingClass.Get(db, "IPRangeSecurityVerify", _userinfo.UserGuid);
                                    if (iprangelist != null && iprangelist.Count > 0)
                                    {
                                        string currentip = IPAddressClass.GetIPAddress();
                                        bool isinip = false;

                                        foreach (string ipstring in iprangelist)
                                        {
                                            //根据配置文件解析IP地址设置
                                            string[] iprange = ipstring.Split('-');

                                            //判断IP地址
                                            if (IPAddressClass.IsInRange(iprange[0], iprange[1], currentip))
                                            {
                                                isinip = true;
                                            }
                                        }

                                        if (!isinip)
                                        {
                                            _userinfo.IsLoggin = false;
                                            _userinfo.ActionResultMsg = "您当前登录的IP地址（" + currentip + "）不在允许的IP地址范围内！";
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Default mode: the login name is looked up as an email address. The
                        // mapping, its domain and its stored Password are checked in that order,
                        // and each failure sets IsLoggin false with its own message.
                        PublicADONET.UserMailServerAccountMapping _usermailserveraccountmapping = PublicFunctions.MailServer.MailServerInterface.GetUserMailServerAccountMappingByEmailAddress(LoginUsername);

                        //验证当前用户有没有关联邮箱
                        if (_usermailserveraccountmapping == null)
                        {
                            _userinfo.IsLoggin = false;
                            _userinfo.ActionResultMsg = "对不起，无效的邮箱或邮箱已被冻结！";
                        }
                        else
                        {
                            //验证服务器域名
                            if (!PublicFunctions.PublicSetting.MailServerDomainDictionary.ContainsKey(_usermailserveraccountmapping.MailServerDomainID))
                            {
                                _userinfo.IsLoggin = false;
                                _userinfo.ActionResultMsg = "对不起，邮箱所在的域名无效或已被冻结！";
                            }
                            else
                            {
                                //验证密码
                                if (_usermailserveraccountmapping.Password != LoginPassword)
                                {
                                    _userinfo.IsLoggin = false;
                                    _userinfo.ActionResultMsg = "对不起，登录密码错误！";
                                }
                                else
                                {
                                    // This is the only mode that builds the model locally. The
                                    // role and department dictionaries are set to empty instead of
                                    // null, because the master page's PreRender treats a null
                                    // RoleCodeDictionary as not logged in.
                                    _userinfo.IsLoggin = true;
                                    _userinfo.UserGuid = _usermailserveraccountmapping.UserGuid.ToString();
                                    _userinfo.Username = _usermailserveraccountmapping.MailServerAccountName;
                                    _userinfo.Realname = _usermailserveraccountmapping.Name;
                                    _userinfo.LastLoginDate = System.DateTime.Now.ToString();
                                    _userinfo.RoleCodeDictionary = new Dictionary<string, string>();
                                    _userinfo.MainJobDepartmentCodeDictionary = new Dictionary<string, string>();
                                    _userinfo.CookieVerifyCode = _userinfo.GenerateCookieVerifyCode();
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception from any mode becomes the error message, and IsLoggin keeps
                    // whatever value it had when the exception was thrown.
                    _userinfo.ActionResultMsg = ex.Message;
                }

                if (_userinfo.IsLoggin)
                {
                    _result.IsSuccess = true;

                    // Assigning through a new instance's UserInfo setter is what writes the login
                    // cookie. The property keeps no state on the instance, so any instance works.
                    CheckUserClass ckuser = new CheckUserClass();
                    ckuser.UserInfo = _userinfo;
                }
                else
                {
                    _result.ErrorMsg = _userinfo.ActionResultMsg;
                }

                //写登录日志
                PublicFunctions.SystemLog.SystemLogModel log = new PublicFunctions.SystemLog.SystemLogModel
                {
                    SubSystemCode = SubSystemCode,
                    SystemLogType = "用户登陆",
                    UserName = LoginUsername,
                    IsSuccess = _userinfo.IsLoggin,
                    LogDescription = _userinfo.IsLoggin ? "登陆成功" : _result.ErrorMsg,
                    IPAddress = PublicFunctions.IPAddressClass.GetIPAddress()
                };
                // UserName is logged as it stands after any '@' trimming in the second mode. A
                // failure records the same text that is returned in ErrorMsg.
                PublicFunctions.SystemLog.SystemLogEngine.Log(log);
            }

            // On success only IsSuccess is set; the user data goes back in the cookie, not in the
            // result.
            return _result;
        }

    }
}
