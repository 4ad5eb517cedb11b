// 替身：外部服务器（厂商的远程授权验证服务）的简易替代；Verify 一律拒绝授权，本替身不签发任何授权
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Text;

namespace LicenseServer
{
    /// <summary>
    /// 授权验证服务契约（与客户端 src/ILicenseWebServiceEntry.cs 的契约一致：默认 tempuri 命名空间）
    /// </summary>
    [ServiceContract]
    public interface ILicenseWebServiceEntry
    {
        /// <summary>
        /// 验证授权
        /// </summary>
        /// <param name="UserDataDictionary">JSON 数据字典（SerialNumber、HardwareID）</param>
        /// <returns>UTF-16 JSON 的 Base64</returns>
        [OperationContract]
        string Verify(string UserDataDictionary);
    }

    /// <summary>
    /// 授权验证服务：一律拒绝
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class LicenseWebService : ILicenseWebServiceEntry
    {
        /// <summary>
        /// 验证授权：返回 {IsSuccess:false, ErrorMsg:原因} 的 UTF-16 JSON 的 Base64
        /// </summary>
        public string Verify(string UserDataDictionary)
        {
            const string json = "{\"IsSuccess\":false,\"Result\":\"\",\"ErrorMsg\":\"本服务为授权验证替身，不签发授权：该序列号未获授权！\",\"Script\":\"\"}";
            return Convert.ToBase64String(Encoding.Unicode.GetBytes(json));
        }
    }
}
