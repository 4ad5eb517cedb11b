/*
 * Activates the license for this installation from a serial number. Verify checks that the serial
 * is a GUID and that a hardware ID can be read, then hands both to WebServiceVerify.
 * WebServiceVerify sends them as JSON to the remote license service and decodes the reply. When
 * the reply holds every expected field, it saves a Verification record. Failures found along the
 * way are reported through ErrorMsg.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.ServiceModel;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;

namespace MailServer
{
    public class VerifyCopyRightEngine
    {
        /// <summary>
        /// 序列号验证
        /// </summary>
        internal PublicFunctions.AjaxResultModel Verify(string SerialNumber)
        {
            PublicFunctions.AjaxResultModel _ajaxresult = new PublicFunctions.AjaxResultModel();

            //第一步：判断用户序列号格式是否正确
            if (PublicFunctions.Check.IsNull(SerialNumber))
            {
                _ajaxresult.ErrorMsg = "序列号不能为空！";
            }
            else
            {
                Guid outguid;
                // Only GUID-formatted serials pass, for example
                // 3f2504e0-4f89-11d3-9a0c-0305e82c3301; anything else stops before the hardware
                // lookup.
                if (!Guid.TryParse(SerialNumber, out outguid))
                {
                    _ajaxresult.ErrorMsg = "您输入的序列号不正确！";
                }
                else
                {
                    //第二步：获取硬件ID
                    string hardwareid = new PublicFunctions.WMI.SystemManagement().HardwareID;
                    if (PublicFunctions.Check.IsNull(hardwareid))
                    {
                        _ajaxresult.ErrorMsg = "获取硬件信息失败！";
                    }
                    else
                    {
                        // WebServiceVerify reads the SerialNumber and HardwareID keys back by name
                        // when it saves the record, so the keys must match there.
                        Dictionary<string, string> dic = new Dictionary<string, string>{
                            {"SerialNumber", SerialNumber},
                            {"HardwareID", hardwareid}
                        };

                        //第三步：远程链接服务
                        _ajaxresult = WebServiceVerify(dic);
                    }
                }
            }
            return _ajaxresult;
        }

        /// <summary>
        /// Web Service 验证服务
        /// </summary>
        private PublicFunctions.AjaxResultModel WebServiceVerify(Dictionary<string, string> dic)
        {
            PublicFunctions.AjaxResultModel _ajaxrelt = new PublicFunctions.AjaxResultModel();
            string formdata = new JavaScriptSerializer().Serialize(dic);
            string result = "";

            try
            {
                // The binding is built from app settings. Both timeouts are whole minutes, so a
                // setting of 2 gives 0:02:00, and the two size settings are in bytes.
                EndpointAddress remoteurl = new EndpointAddress(ConfigurationManager.AppSettings["LicenseWebServiceURL"]);
                BasicHttpBinding bh = new BasicHttpBinding();
                bh.ReceiveTimeout = new TimeSpan(0, PublicFunctions.ConvertData.ConvertInt(ConfigurationManager.AppSettings["BlindSetting_ReceiveTimeout"]), 0);
                bh.SendTimeout = new TimeSpan(0, PublicFunctions.ConvertData.ConvertInt(ConfigurationManager.AppSettings["BlindSetting_SendTimeout"]), 0);
                bh.MaxBufferSize = PublicFunctions.ConvertData.ConvertInt(ConfigurationManager.AppSettings["BlindSetting_MaxBufferSize"]);
                bh.MaxReceivedMessageSize = PublicFunctions.ConvertData.ConvertInt(ConfigurationManager.AppSettings["BlindSetting_MaxReceivedMessageSize"]);
                ChannelFactory<MailServer.ILicenseWebServiceEntryChannel> myChannelFactory = new ChannelFactory<MailServer.ILicenseWebServiceEntryChannel>(bh, remoteurl);

                // After a successful call the channel is closed inside the using block. An
                // exception from the call skips both Close calls and goes to the outer catch.
                using (MailServer.ILicenseWebServiceEntryChannel client = myChannelFactory.CreateChannel())
                {
                    //第三步、验证授权许可
                    result = client.Verify(formdata);
                    client.Close();
                }
                myChannelFactory.Close();

                if (PublicFunctions.Check.IsNull(result))
                {
                    _ajaxrelt.ErrorMsg = "远程验证服务没有返回值！";
                }
                else
                {
                    try
                    {
                        // The reply is Base64 text of UTF-16 JSON for an AjaxResultModel. Decoding
                        // or parsing errors go to the inner catch.
                        result = Encoding.Unicode.GetString(Convert.FromBase64String(result));

                        _ajaxrelt = new JavaScriptSerializer().Deserialize<PublicFunctions.AjaxResultModel>(result);
                        if (_ajaxrelt.IsSuccess)
                        {
                            // On success, Result holds a second JSON document, a string
                            // dictionary. CustomerName, LastVerifyDate, ExpireDate and VerifyCode
                            // must all be present and non-empty; otherwise the message ending in
                            // -1 is set.
                            Dictionary<string, string> resultDic = new JavaScriptSerializer().Deserialize(_ajaxrelt.Result, typeof(Dictionary<string, string>)) as Dictionary<string, string>;
                            string customername = PublicFunctions.PublicFunctions.GetDataFromDictionary("CustomerName", resultDic, "", false);
                            string lastverifydate = PublicFunctions.PublicFunctions.GetDataFromDictionary("LastVerifyDate", resultDic, "", false);
                            string expiredate = PublicFunctions.PublicFunctions.GetDataFromDictionary("ExpireDate", resultDic, "", false);
                            string verifycode = PublicFunctions.PublicFunctions.GetDataFromDictionary("VerifyCode", resultDic, "", false);

                            if (PublicFunctions.Check.IsNull(customername) || PublicFunctions.Check.IsNull(lastverifydate) || PublicFunctions.Check.IsNull(expiredate) || PublicFunctions.Check.IsNull(verifycode))
                            {
                                _ajaxrelt.ErrorMsg = "远程验证服务返回的值不正确-1！";
                            }
                            else
                            {
                                // The serial number and hardware ID come from the request
                                // dictionary, not from the reply, so the saved record describes
                                // this machine.
                                PublicFunctions.CopyRight.Verification _verification = new PublicFunctions.CopyRight.Verification
                                {
                                    CustomerName = customername,
                                    SerialNumber = dic["SerialNumber"],
                                    HardwareID = dic["HardwareID"],
                                    LastVerifyDate = lastverifydate,
                                    ExpireDate = expiredate,
                                    VerifyCode = verifycode
                                };
                                _verification.Save();
                                // An exception from Save is caught by the inner catch and reported
                                // with the message ending in -0.
                                _ajaxrelt.IsSuccess = true;
                            }
                        }
                    }
                    catch
                    {
                        _ajaxrelt.ErrorMsg = "远程验证服务返回的值不正确-0！";
                    }
                }
            }
            catch (Exception ex)
            {
                // Connection, channel and configuration errors end up here with the exception text
                // appended, including a missing service URL, which makes EndpointAddress throw.
                _ajaxrelt.ErrorMsg = "连接远程验证服务失败！原因：" + ex.Message;
            }

            return _ajaxrelt;
        }
    }
}
