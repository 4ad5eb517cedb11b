// 替身：常用工具类 Check、ConvertData、MD5、Base64、Serializer、JSONClass、MyDataTableClass（原为厂商共享库 PublicFunctions 的同名类）
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web.Script.Serialization;

namespace PublicFunctions
{
    #region Check

    /// <summary>
    /// 空值检查
    /// </summary>
    public static class Check
    {
        /// <summary>
        /// 是否为空：null、DBNull 或空白字符串
        /// </summary>
        public static bool IsNull(object value)
        {
            return value == null || value is DBNull || (value is string && string.IsNullOrWhiteSpace((string)value));
        }
    }

    #endregion

    #region ConvertData

    /// <summary>
    /// 数据转换
    /// </summary>
    public static class ConvertData
    {
        /// <summary>
        /// 转为布尔："true"、"1"、"on"（不分大小写）为真
        /// </summary>
        public static bool ConvertToBool(object value)
        {
            if (value is bool)
            {
                return (bool)value;
            }
            string text = value == null ? "" : value.ToString().Trim();
            return text.Equals("true", StringComparison.OrdinalIgnoreCase) || text == "1" || text.Equals("on", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 转为整数，失败时为 0
        /// </summary>
        public static int ConvertInt(object value)
        {
            int result;
            return value != null && int.TryParse(value.ToString().Trim(), out result) ? result : 0;
        }

        /// <summary>
        /// 转为长整数，失败时为 0
        /// </summary>
        public static long ConvertLong(object value)
        {
            long result;
            return value != null && long.TryParse(value.ToString().Trim(), out result) ? result : 0;
        }

        /// <summary>
        /// 字符串转为枚举（不分大小写），失败时为默认值
        /// </summary>
        public static T ConvertStringToEnum<T>(string value)
        {
            try
            {
                return (T)Enum.Parse(typeof(T), (value ?? "").Trim(), true);
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// 列表显示用日期：今天显示时间，今年显示月日，否则显示日期
        /// </summary>
        public static string GetDisplayDate(DateTime date)
        {
            if (date.Date == DateTime.Today)
            {
                return date.ToString("HH:mm");
            }
            if (date.Year == DateTime.Today.Year)
            {
                return date.ToString("M月d日");
            }
            return date.ToString("yyyy-MM-dd");
        }
    }

    #endregion

    #region MD5

    /// <summary>
    /// MD5 摘要
    /// </summary>
    public static class MD5
    {
        /// <summary>
        /// 字符串（UTF-8）的 MD5，小写十六进制
        /// </summary>
        public static string MD5Data(string text)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""));
                StringBuilder builder = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    builder.Append(b.ToString("x2"));
                }
                return builder.ToString();
            }
        }
    }

    #endregion

    #region Base64

    /// <summary>
    /// Base64 编码
    /// </summary>
    public static class Base64
    {
        /// <summary>
        /// 按指定编码（"unicode" 为 UTF-16）把文本编码为 Base64
        /// </summary>
        public static string EncodeBase64(string encodingName, string text)
        {
            return Convert.ToBase64String(GetEncoding(encodingName).GetBytes(text ?? ""));
        }

        /// <summary>
        /// 按指定编码把 Base64 解码为文本
        /// </summary>
        public static string DecodeBase64(string encodingName, string text)
        {
            return GetEncoding(encodingName).GetString(Convert.FromBase64String(text ?? ""));
        }

        /// <summary>
        /// 取编码
        /// </summary>
        private static Encoding GetEncoding(string encodingName)
        {
            return string.Equals(encodingName, "unicode", StringComparison.OrdinalIgnoreCase)
                ? Encoding.Unicode
                : Encoding.GetEncoding(encodingName);
        }
    }

    #endregion

    #region Serializer

    /// <summary>
    /// JSON 序列化
    /// </summary>
    public static class Serializer
    {
        /// <summary>
        /// 对象转为 JSON
        /// </summary>
        public static string SerializeJSON(object obj)
        {
            return CreateSerializer().Serialize(obj);
        }

        /// <summary>
        /// JSON 转为对象，失败时返回默认值并给出错误信息
        /// </summary>
        public static T DeSerializeJSON<T>(string json, out string errmsg)
        {
            errmsg = "";
            try
            {
                return CreateSerializer().Deserialize<T>(json);
            }
            catch (Exception ex)
            {
                errmsg = "JSON 解析失败：" + ex.Message;
                return default(T);
            }
        }

        /// <summary>
        /// 创建不限长度的序列化器
        /// </summary>
        internal static JavaScriptSerializer CreateSerializer()
        {
            return new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
        }
    }

    #endregion

    #region JSONClass

    /// <summary>
    /// DataTable 转 JSON
    /// </summary>
    public static class JSONClass
    {
        /// <summary>
        /// DataTable 转为 JSON 数组（每行一个对象）
        /// </summary>
        public static string DataTableToJSON(DataTable table)
        {
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    Dictionary<string, object> item = new Dictionary<string, object>();
                    foreach (DataColumn column in table.Columns)
                    {
                        item[column.ColumnName] = row[column] is DBNull ? null : row[column];
                    }
                    rows.Add(item);
                }
            }
            return Serializer.SerializeJSON(rows);
        }
    }

    #endregion

    #region MyDataTableClass

    /// <summary>
    /// DataTable 辅助
    /// </summary>
    public static class MyDataTableClass
    {
        /// <summary>
        /// 把指定列改为字符串列（值保留）
        /// </summary>
        public static void ConvertColumnType(string columnName, ref DataTable table)
        {
            if (table == null || !table.Columns.Contains(columnName))
            {
                return;
            }

            DataColumn oldColumn = table.Columns[columnName];
            if (oldColumn.DataType == typeof(string))
            {
                return;
            }

            int ordinal = oldColumn.Ordinal;
            DataColumn newColumn = table.Columns.Add(columnName + "_" + Guid.NewGuid().ToString("N"), typeof(string));
            foreach (DataRow row in table.Rows)
            {
                object value = row[oldColumn];
                row[newColumn] = value is DBNull ? (object)DBNull.Value : value.ToString();
            }
            table.Columns.Remove(oldColumn);
            newColumn.ColumnName = columnName;
            newColumn.SetOrdinal(ordinal);
        }
    }

    #endregion
}
