/*
 * Declares a WCF contract with one Verify operation that takes a JSON dictionary as a string and
 * returns a string; the channel interface adds IClientChannel so a channel factory can build
 * proxies.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace MailServer
{
    [ServiceContract]
    public interface ILicenseWebServiceEntry
    {
        /// <summary>
        /// 验证授权
        /// </summary>
        /// <param name="UserDataDictionary">JSON数据字典</param>
        /// <returns>string</returns>
        [OperationContract()]
        string Verify(string UserDataDictionary);
    }

    public interface ILicenseWebServiceEntryChannel : ILicenseWebServiceEntry, IClientChannel
    {
    }
}
