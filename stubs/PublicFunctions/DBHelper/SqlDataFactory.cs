// 替身：数据库访问助手（原为厂商共享库 PublicFunctions 的 DBHelper.RawDBHelper.SqlDataFactory，原连 SQL Server，此处改连 SQLite：Mono.Data.Sqlite，每个连接字符串一个 App_Data 下的文件）
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using Mono.Data.Sqlite;

namespace PublicFunctions.DBHelper.RawDBHelper
{
    /// <summary>
    /// 数据库访问工厂：在其生命周期内保持一个打开的 SQLite 连接
    /// </summary>
    public class SqlDataFactory : IDisposable
    {
        #region 字段

        /// <summary>
        /// SQL Server 的 top N 写法（SQLite 不支持，执行前去掉；调用方只读第一行）
        /// </summary>
        private static readonly Regex TopRegex = new Regex(@"\btop\s+\d+\b", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// 打开的数据库连接
        /// </summary>
        private SqliteConnection connection;

        #endregion

        #region 构造与释放

        /// <summary>
        /// 按连接字符串名称打开数据库
        /// </summary>
        /// <param name="connectionStringKey">connectionStrings 中的名称</param>
        /// <param name="readOnly">是否以只读方式打开</param>
        public SqlDataFactory(string connectionStringKey, bool readOnly = false)
        {
            ConnectionStringSettings setting = ConfigurationManager.ConnectionStrings[connectionStringKey ?? ""];
            if (setting == null)
            {
                throw new ConfigurationErrorsException("未找到数据库连接字符串：" + connectionStringKey);
            }

            string dataDirectory = AppDomain.CurrentDomain.GetData("DataDirectory") as string;
            if (string.IsNullOrEmpty(dataDirectory))
            {
                dataDirectory = Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data");
            }

            string connectionString = setting.ConnectionString
                .Replace("|DataDirectory|", dataDirectory.TrimEnd('/', '\\') + Path.DirectorySeparatorChar)
                .TrimEnd(';', ' ');
            if (readOnly)
            {
                connectionString += ";Read Only=True";
            }

            connection = new SqliteConnection(connectionString);
            connection.Open();
        }

        /// <summary>
        /// 关闭数据库连接
        /// </summary>
        public void Dispose()
        {
            if (connection != null)
            {
                connection.Dispose();
                connection = null;
            }
        }

        #endregion

        #region 查询

        /// <summary>
        /// 读取第一行：列名 -> 字符串值（没有记录时返回空字典）
        /// </summary>
        public Dictionary<string, string> GetCellRowDictionary(string sql, bool ignoreCase = false)
        {
            return GetCellRowDictionary(sql, null, ignoreCase);
        }

        /// <summary>
        /// 读取第一行：列名 -> 字符串值（带参数）
        /// </summary>
        public Dictionary<string, string> GetCellRowDictionary(string sql, Dictionary<string, object> parameters, bool ignoreCase = false)
        {
            Dictionary<string, string> row = ignoreCase
                ? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                : new Dictionary<string, string>();

            using (SqliteCommand command = CreateCommand(sql, parameters))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        row[reader.GetName(i)] = ValueToString(ReadValue(reader, i));
                    }
                }
            }
            return row;
        }

        /// <summary>
        /// 读取第一行的指定字段（没有记录时返回空字符串）
        /// </summary>
        public string GetCellFieldValue(string field, string sql)
        {
            return GetCellFieldValue(field, sql, null);
        }

        /// <summary>
        /// 读取第一行的指定字段（带参数）
        /// </summary>
        public string GetCellFieldValue(string field, string sql, Dictionary<string, object> parameters)
        {
            Dictionary<string, string> row = GetCellRowDictionary(sql, parameters, true);
            string value;
            return row.TryGetValue(field ?? "", out value) ? value : "";
        }

        /// <summary>
        /// 读取全部结果为 DataTable
        /// </summary>
        public DataTable GetDataTable(string sql, Dictionary<string, object> parameters = null)
        {
            DataTable table = new DataTable();
            using (SqliteCommand command = CreateCommand(sql, parameters))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    string name = reader.GetName(i);
                    string columnName = name;
                    for (int n = 1; table.Columns.Contains(columnName); n++)
                    {
                        columnName = name + n;
                    }
                    table.Columns.Add(columnName, reader.GetFieldType(i) ?? typeof(object));
                }

                while (reader.Read())
                {
                    DataRow row = table.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        row[i] = ReadValue(reader, i) ?? DBNull.Value;
                    }
                    table.Rows.Add(row);
                }
            }
            return table;
        }

        #endregion

        #region 执行

        /// <summary>
        /// 执行 SQL，执行无异常时返回 true
        /// </summary>
        public bool ExecuteSQLBool(string sql)
        {
            return ExecuteSQLBool(sql, null);
        }

        /// <summary>
        /// 执行 SQL（带参数），执行无异常时返回 true
        /// </summary>
        public bool ExecuteSQLBool(string sql, Dictionary<string, object> parameters)
        {
            try
            {
                using (SqliteCommand command = CreateCommand(sql, parameters))
                {
                    command.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceError("SQL 执行失败：" + ex.Message + "（" + sql + "）");
                return false;
            }
        }

        #endregion

        #region 辅助

        /// <summary>
        /// 生成命令：去掉 top N，绑定参数
        /// </summary>
        private SqliteCommand CreateCommand(string sql, Dictionary<string, object> parameters)
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = TopRegex.Replace(sql ?? "", "");
            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> parameter in parameters)
                {
                    command.Parameters.Add(new SqliteParameter(parameter.Key, ToDbValue(parameter.Value)));
                }
            }
            return command;
        }

        /// <summary>
        /// 参数值转为库中的写法：标志写 'true'/'false'，日期写 yyyy-MM-dd HH:mm:ss，Guid 写文本
        /// </summary>
        private static object ToDbValue(object value)
        {
            if (value == null || value is DBNull)
            {
                return DBNull.Value;
            }
            if (value is bool)
            {
                return (bool)value ? "true" : "false";
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss");
            }
            if (value is Guid)
            {
                return value.ToString();
            }
            return value;
        }

        /// <summary>
        /// 读取字段值：bit 列以文本 'true'/'false' 保存，Mono.Data.Sqlite 会把文本都读成 False，故按文本自行转换
        /// </summary>
        private static object ReadValue(SqliteDataReader reader, int index)
        {
            if (reader.GetFieldType(index) == typeof(bool) && !reader.IsDBNull(index))
            {
                string text;
                try
                {
                    text = reader.GetString(index);
                }
                catch (InvalidCastException)
                {
                    return reader.GetValue(index);
                }
                return ConvertData.ConvertToBool(text);
            }
            return reader.GetValue(index);
        }

        /// <summary>
        /// 字段值转为字符串（空值为空字符串）
        /// </summary>
        private static string ValueToString(object value)
        {
            return value == null || value is DBNull ? "" : value.ToString();
        }

        #endregion
    }
}
