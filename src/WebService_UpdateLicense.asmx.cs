/*
 * Web service that writes new license values into configuration files. Update rejects empty string
 * arguments, then writes all eight values to the site's web.config. It then reads the Windows
 * service folder from the MailWindowsServicePhysicalPath setting and repeats the write for that
 * service's exe config and vshost config, each only if the file exists. It returns true once these
 * steps finish, and false if an exception escapes.
 */
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.ServiceModel.Activation;
using PublicFunctions;

namespace MailServer
{
    /// <summary>
    /// 更新许可
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    public class UpdateLicense : IUpdateLicense
    {
        /// <summary>
        /// 更新许可
        /// </summary>
        public bool Update(string CustomerName, string SerialNumber, string HardwareID, int UserLimit, string LastVerifyDate, string ExpireDate, string VerifyCode, string EncryptedCode)
        {
            try
            {
                // The empty-value checks cover the seven string arguments only; UserLimit is an
                // int and is accepted as given, including 0 or a negative number.
                if (Check.IsNull(CustomerName) || Check.IsNull(SerialNumber) || Check.IsNull(HardwareID) || Check.IsNull(LastVerifyDate) || Check.IsNull(ExpireDate) || Check.IsNull(VerifyCode) || Check.IsNull(EncryptedCode))
                {
                    return false;
                }

                // AppDomainAppPath is the application's root folder, so this path points at the
                // site's own web.config.
                string WebConfigPath = System.IO.Path.Combine(System.Web.HttpRuntime.AppDomainAppPath, "web.config");


                #region 更新到Web.config文件
                UpdateConfig(WebConfigPath, CustomerName, SerialNumber, HardwareID, UserLimit, LastVerifyDate, ExpireDate, VerifyCode, EncryptedCode);
                #endregion

                // Only the first entry's value is used. A null or empty dictionary skips both
                // service configs entirely.
                System.Collections.Generic.Dictionary<string, string> dict = PublicSetting.GetDictionary("MailWindowsServicePhysicalPath", false);
                if (dict != null && dict.Count > 0)
                {
                    string physicalWindowsServiceVirtualDirectory = dict.FirstOrDefault().Value;

                    // The path is built by plain concatenation, so the stored folder must end with
                    // a separator: "C:\Svc\" gives "C:\Svc\MailWindowsService.exe.config", while
                    // "C:\Svc" gives "C:\SvcMailWindowsService.exe.config".
                    WebConfigPath = physicalWindowsServiceVirtualDirectory + "MailWindowsService.exe.config";
                    if (System.IO.File.Exists(WebConfigPath))
                    {
                        UpdateConfig(WebConfigPath, CustomerName, SerialNumber, HardwareID, UserLimit, LastVerifyDate, ExpireDate, VerifyCode, EncryptedCode);
                    }

                    // The vshost config gets the same values whenever that file exists next to the
                    // service.
                    WebConfigPath = physicalWindowsServiceVirtualDirectory + "MailWindowsService.vshost.exe.config";
                    if (System.IO.File.Exists(WebConfigPath))
                    {
                        UpdateConfig(WebConfigPath, CustomerName, SerialNumber, HardwareID, UserLimit, LastVerifyDate, ExpireDate, VerifyCode, EncryptedCode);
                    }
                }
                
                // UpdateConfig catches its own exceptions, so reaching this line does not show
                // that each key was written. false comes only from exceptions thrown in this
                // method, such as during the path lookups.
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Writes each value under an appSettings key of the same name through WebConfigManager.
        /// Each call's out ErrorMsg replaces the previous one. An exception stops the remaining
        /// writes and is caught here, so the caller is not told.
        /// </summary>
        private void UpdateConfig(string WebConfigPath, string CustomerName, string SerialNumber, string HardwareID, int UserLimit, string LastVerifyDate, string ExpireDate, string VerifyCode, string EncryptedCode)
        {
            #region 更新到Web.config文件
            try
            {
                string ErrorMsg = "";

                //客户信息
                WebConfigManager.SetAppSettings(WebConfigPath, "CustomerName", CustomerName, out ErrorMsg);

                //序列号
                WebConfigManager.SetAppSettings(WebConfigPath, "SerialNumber", SerialNumber, out ErrorMsg);

                //机器码
                WebConfigManager.SetAppSettings(WebConfigPath, "HardwareID", HardwareID, out ErrorMsg);

                //用户限制
                WebConfigManager.SetAppSettings(WebConfigPath, "UserLimit", UserLimit.ToString(), out ErrorMsg);

                //最后一次验证日期
                WebConfigManager.SetAppSettings(WebConfigPath, "LastVerifyDate", LastVerifyDate, out ErrorMsg);

                //到期日期
                WebConfigManager.SetAppSettings(WebConfigPath, "ExpireDate", ExpireDate, out ErrorMsg);

                //安全码
                WebConfigManager.SetAppSettings(WebConfigPath, "VerifyCode", VerifyCode, out ErrorMsg);

                //用来验证License的Hash字符串信息
                WebConfigManager.SetAppSettings(WebConfigPath, "EncryptedCode", EncryptedCode, out ErrorMsg);
            }
            catch
            {
            }
            #endregion
        }
    }
}
