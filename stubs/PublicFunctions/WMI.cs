// 替身：硬件标识（原为厂商共享库 PublicFunctions 的 WMI.SystemManagement，原为 Windows WMI 查询；此处由本机 /etc/machine-id 导出）
using System.IO;

namespace PublicFunctions.WMI
{
    /// <summary>
    /// 本机系统信息
    /// </summary>
    public class SystemManagement
    {
        /// <summary>
        /// 读取本机硬件标识
        /// </summary>
        public SystemManagement()
        {
            try
            {
                string machineId = File.ReadAllText("/etc/machine-id").Trim();
                HardwareID = machineId.Length == 0 ? "" : MD5.MD5Data(machineId);
            }
            catch
            {
                HardwareID = "";
            }
        }

        /// <summary>
        /// 硬件标识：/etc/machine-id 的 MD5（读不到时为空字符串）
        /// </summary>
        public string HardwareID { get; private set; }
    }
}
