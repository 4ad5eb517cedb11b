// 替身：版权授权校验（原为厂商共享库 PublicFunctions 的 CopyRight.Verification）；校验照常生效，本文件不生成任何授权码，也不设任何绕过。
// 厂商的校验码算法在这里无法核对，所以替身不接受任何校验码：检查缺项、硬件标识和到期日期之后，比较校验码处一律拒绝。
using System;
using System.Configuration;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Hosting;

namespace PublicFunctions.CopyRight
{
    /// <summary>
    /// 授权信息的保存与校验（授权信息存于站点 web.config 的 appSettings）
    /// </summary>
    public class Verification
    {
        #region 属性

        /// <summary>
        /// 客户名称
        /// </summary>
        public string CustomerName { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// 硬件标识
        /// </summary>
        public string HardwareID { get; set; }

        /// <summary>
        /// 最后验证日期
        /// </summary>
        public string LastVerifyDate { get; set; }

        /// <summary>
        /// 到期日期
        /// </summary>
        public string ExpireDate { get; set; }

        /// <summary>
        /// 校验码
        /// </summary>
        public string VerifyCode { get; set; }

        #endregion

        #region 保存

        /// <summary>
        /// 把授权信息写入站点 web.config（先写入同目录的临时副本，再整体替换，免得站点因配置变动重启时只写入一半）
        /// </summary>
        public bool Save()
        {
            string configPath = HostingEnvironment.MapPath("~/web.config");
            string tempPath = configPath + ".licence.tmp";
            File.Copy(configPath, tempPath, true);

            string errorMsg;
            bool saved = WebConfigManager.SetAppSettings(tempPath, "CustomerName", CustomerName, out errorMsg)
                && WebConfigManager.SetAppSettings(tempPath, "SerialNumber", SerialNumber, out errorMsg)
                && WebConfigManager.SetAppSettings(tempPath, "HardwareID", HardwareID, out errorMsg)
                && WebConfigManager.SetAppSettings(tempPath, "LastVerifyDate", LastVerifyDate, out errorMsg)
                && WebConfigManager.SetAppSettings(tempPath, "ExpireDate", ExpireDate, out errorMsg)
                && WebConfigManager.SetAppSettings(tempPath, "VerifyCode", VerifyCode, out errorMsg);
            if (saved)
            {
                File.Replace(tempPath, configPath, null);
                ConfigurationManager.RefreshSection("appSettings");
            }
            else
            {
                File.Delete(tempPath);
            }
            return saved;
        }

        #endregion

        #region 校验

        /// <summary>
        /// 授权是否有效：六项齐全、硬件标识为本机、未过期；校验码无法核对，所以总是无效
        /// </summary>
        public static bool IsValidAuthorization()
        {
            Verification current = Load();
            if (Check.IsNull(current.CustomerName) || Check.IsNull(current.SerialNumber) || Check.IsNull(current.HardwareID)
                || Check.IsNull(current.LastVerifyDate) || Check.IsNull(current.ExpireDate) || Check.IsNull(current.VerifyCode))
            {
                return false;
            }

            string hardwareId = new WMI.SystemManagement().HardwareID;
            if (Check.IsNull(hardwareId) || current.HardwareID != hardwareId)
            {
                return false;
            }

            DateTime expireDate;
            if (!DateTime.TryParse(current.ExpireDate, out expireDate) || expireDate.Date < DateTime.Today)
            {
                return false;
            }

            //校验码：厂商的算法在此无法核对，替身不接受任何校验码
            return false;
        }

        /// <summary>
        /// 读取 appSettings 中的授权信息
        /// </summary>
        private static Verification Load()
        {
            return new Verification
            {
                CustomerName = ConfigurationManager.AppSettings["CustomerName"],
                SerialNumber = ConfigurationManager.AppSettings["SerialNumber"],
                HardwareID = ConfigurationManager.AppSettings["HardwareID"],
                LastVerifyDate = ConfigurationManager.AppSettings["LastVerifyDate"],
                ExpireDate = ConfigurationManager.AppSettings["ExpireDate"],
                VerifyCode = ConfigurationManager.AppSettings["VerifyCode"]
            };
        }

        #endregion

        #region 页面内容

        /// <summary>
        /// 授权信息（客户名称、到期日期）的 HTML
        /// </summary>
        public static string GetCopyRightInfo()
        {
            Verification current = Load();
            StringBuilder html = new StringBuilder();
            html.Append("<div class=\"CopyRightInfo\">");
            html.Append("<div>授权客户：" + HttpUtility.HtmlEncode(current.CustomerName ?? "") + "</div>");
            html.Append("<div>到期日期：" + HttpUtility.HtmlEncode(current.ExpireDate ?? "") + "</div>");
            html.Append("</div>");
            return html.ToString();
        }

        /// <summary>
        /// 输入序列号的验证表单 HTML
        /// </summary>
        public static string GetVerifyCopyRightForm()
        {
            StringBuilder html = new StringBuilder();
            html.Append("<form class=\"VerifyCopyRightForm\" method=\"post\" action=\"Ajax/CopyRight/VerifyCopyRightAccount.aspx\">");
            html.Append("<div>本系统尚未授权，请输入序列号进行验证：</div>");
            html.Append("<div><input type=\"text\" name=\"SerialNumber\" value=\"\" /></div>");
            html.Append("<div><input type=\"submit\" value=\"验证授权\" /></div>");
            html.Append("</form>");
            return html.ToString();
        }

        #endregion
    }
}
