using System.ServiceModel;
using System.ServiceModel.Channels;


namespace MailServer
{
    /// <summary>
    /// WCF contract for pushing a new license. Both dates travel as strings, so caller and service
    /// must agree on their format.
    /// </summary>
    [ServiceContract]
    public interface IUpdateLicense
    {
        /// <summary>
        /// 更新授权
        /// </summary>
        /// <param name="CustomerName">客户名称</param>
        /// <param name="SerialNumber">序列号</param>
        /// <param name="HardwareID">服务器ID</param>
        /// <param name="UserLimit">用户数限制</param>
        /// <param name="LastVerifyDate">上次验证时间</param>
        /// <param name="ExpireDate">过期时间</param>
        /// <param name="VerifyCode">验证码</param>
        /// <param name="EncryptedCode">加密代码</param>
        /// <returns>布尔型，是否成功</returns>
        [OperationContract()]
        bool Update(string CustomerName, string SerialNumber, string HardwareID, int UserLimit, string LastVerifyDate, string ExpireDate, string VerifyCode, string EncryptedCode);
    }
}
