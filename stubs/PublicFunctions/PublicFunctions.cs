// 替身：通用请求函数（原为厂商共享库 PublicFunctions 的静态类 PublicFunctions）
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;

namespace PublicFunctions
{
    /// <summary>
    /// 读取请求数据等通用函数
    /// </summary>
    public static class PublicFunctions
    {
        #region 请求数据

        /// <summary>
        /// 读取客户端提交的数据（没有时返回空字符串）
        /// </summary>
        /// <param name="name">字段名</param>
        /// <param name="action">读取位置</param>
        /// <param name="trim">是否去掉首尾空白</param>
        public static string GetClientData(string name, FormActionEnum action = FormActionEnum.Both, bool trim = false)
        {
            HttpContext context = HttpContext.Current;
            if (context == null || name == null)
            {
                return "";
            }

            string value = null;
            if (ReadsForm(action))
            {
                value = context.Request.Form[name];
            }
            if (value == null && ReadsQueryString(action))
            {
                value = context.Request.QueryString[name];
            }

            value = value ?? "";
            return trim ? value.Trim() : value;
        }

        /// <summary>
        /// 把请求中的全部字段读成字典（表单优先于查询字符串）
        /// </summary>
        public static Dictionary<string, string> GetHttpContextRequestDictonary(FormActionEnum action = FormActionEnum.Both)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            HttpContext context = HttpContext.Current;
            if (context == null)
            {
                return dictionary;
            }

            if (ReadsQueryString(action))
            {
                CopyTo(context.Request.QueryString, dictionary);
            }
            if (ReadsForm(action))
            {
                CopyTo(context.Request.Form, dictionary);
            }
            return dictionary;
        }

        /// <summary>
        /// 是否读取表单
        /// </summary>
        private static bool ReadsForm(FormActionEnum action)
        {
            return action == FormActionEnum.Form || action == FormActionEnum.Both
                || action == FormActionEnum.Request_Form_or_QueryString || action == FormActionEnum.搜索;
        }

        /// <summary>
        /// 是否读取查询字符串
        /// </summary>
        private static bool ReadsQueryString(FormActionEnum action)
        {
            return action != FormActionEnum.Form;
        }

        /// <summary>
        /// 复制集合中的字段
        /// </summary>
        private static void CopyTo(NameValueCollection collection, Dictionary<string, string> dictionary)
        {
            foreach (string key in collection.AllKeys)
            {
                if (key != null)
                {
                    dictionary[key] = collection[key];
                }
            }
        }

        #endregion

        #region 站点信息

        /// <summary>
        /// 当前请求的主机名
        /// </summary>
        public static string GetDomainName()
        {
            HttpContext context = HttpContext.Current;
            return context == null ? "" : context.Request.Url.Host;
        }

        /// <summary>
        /// 站点根地址：scheme://host[:port]/应用路径/
        /// </summary>
        public static string GetWebSiteBasePath()
        {
            HttpContext context = HttpContext.Current;
            if (context == null)
            {
                return "/";
            }
            HttpRequest request = context.Request;
            return request.Url.GetLeftPart(UriPartial.Authority) + (request.ApplicationPath ?? "").TrimEnd('/') + "/";
        }

        #endregion

        #region 其他

        /// <summary>
        /// 中文星期（星期一..星期日）
        /// </summary>
        public static string GetWeekDayCN(DateTime date)
        {
            string[] names = { "星期日", "星期一", "星期二", "星期三", "星期四", "星期五", "星期六" };
            return names[(int)date.DayOfWeek];
        }

        /// <summary>
        /// 从字典取值，没有时返回默认值
        /// </summary>
        public static string GetDataFromDictionary(string key, Dictionary<string, string> dictionary, string defaultValue, bool ignoreCase = false)
        {
            if (dictionary == null || key == null)
            {
                return defaultValue;
            }

            string value;
            if (dictionary.TryGetValue(key, out value))
            {
                return value;
            }
            if (ignoreCase)
            {
                foreach (KeyValuePair<string, string> pair in dictionary)
                {
                    if (string.Equals(pair.Key, key, StringComparison.OrdinalIgnoreCase))
                    {
                        return pair.Value;
                    }
                }
            }
            return defaultValue;
        }

        #endregion
    }
}
