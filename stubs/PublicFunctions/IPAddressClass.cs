// 替身：IP 地址工具（原为厂商共享库 PublicFunctions 的 IPAddressClass）
using System.Net;
using System.Net.Sockets;
using System.Web;

namespace PublicFunctions
{
    /// <summary>
    /// 客户端 IP 与 IPv4 范围判断
    /// </summary>
    public static class IPAddressClass
    {
        /// <summary>
        /// 当前请求的客户端地址
        /// </summary>
        public static string GetIPAddress()
        {
            HttpContext context = HttpContext.Current;
            return context == null ? "" : (context.Request.UserHostAddress ?? "");
        }

        /// <summary>
        /// IPv4 地址是否在起止地址之间（含两端）
        /// </summary>
        public static bool IsInRange(string startIp, string endIp, string ip)
        {
            uint start, end, value;
            return TryToNumber(startIp, out start) && TryToNumber(endIp, out end) && TryToNumber(ip, out value)
                && start <= value && value <= end;
        }

        /// <summary>
        /// IPv4 地址转为数值
        /// </summary>
        private static bool TryToNumber(string ip, out uint number)
        {
            number = 0;
            IPAddress address;
            if (ip == null || !IPAddress.TryParse(ip.Trim(), out address))
            {
                return false;
            }
            if (address.AddressFamily == AddressFamily.InterNetworkV6 && address.IsIPv4MappedToIPv6)
            {
                address = address.MapToIPv4();
            }
            if (address.AddressFamily != AddressFamily.InterNetwork)
            {
                return false;
            }
            byte[] bytes = address.GetAddressBytes();
            number = ((uint)bytes[0] << 24) | ((uint)bytes[1] << 16) | ((uint)bytes[2] << 8) | bytes[3];
            return true;
        }
    }
}
