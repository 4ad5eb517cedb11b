// 替身：系统日志（原为厂商共享库 PublicFunctions 的 SystemLog.SystemLogModel 与 SystemLog.SystemLogEngine）
using System;
using System.Collections.Generic;
using PublicFunctions.DBHelper.RawDBHelper;

namespace PublicFunctions.SystemLog
{
    #region SystemLogModel

    /// <summary>
    /// 系统日志记录
    /// </summary>
    public class SystemLogModel
    {
        /// <summary>
        /// 子系统代码
        /// </summary>
        public string SubSystemCode { get; set; }

        /// <summary>
        /// 日志类型
        /// </summary>
        public string SystemLogType { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 是否成功
        /// </summary>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// 日志描述
        /// </summary>
        public string LogDescription { get; set; }

        /// <summary>
        /// IP 地址
        /// </summary>
        public string IPAddress { get; set; }
    }

    #endregion

    #region SystemLogEngine

    /// <summary>
    /// 系统日志写入
    /// </summary>
    public static class SystemLogEngine
    {
        /// <summary>
        /// 写入一条日志（表 SystemLog，日志时间为当前时间）
        /// </summary>
        public static bool Log(SystemLogModel model)
        {
            using (SqlDataFactory db = new SqlDataFactory(PublicSetting.RawDBHelper_ApplicationSetting_ConnectionStringKey))
            {
                return db.ExecuteSQLBool("insert into SystemLog(SubSystemCode,SystemLogType,UserName,IsSuccess,LogDescription,IPAddress,LogDate) values(@SubSystemCode,@SystemLogType,@UserName,@IsSuccess,@LogDescription,@IPAddress,@LogDate)",
                    new Dictionary<string, object>
                    {
                        { "@SubSystemCode", model.SubSystemCode },
                        { "@SystemLogType", model.SystemLogType },
                        { "@UserName", model.UserName },
                        { "@IsSuccess", model.IsSuccess },
                        { "@LogDescription", model.LogDescription },
                        { "@IPAddress", model.IPAddress },
                        { "@LogDate", DateTime.Now }
                    });
            }
        }
    }

    #endregion
}
