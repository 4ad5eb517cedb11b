// 替身：Cookie 读写（原为厂商共享库 PublicFunctions 的 Cookie 类）
using System;
using System.Web;

namespace PublicFunctions
{
    /// <summary>
    /// Cookie 读写（值经 URL 编码，写入后本次请求即可读到）
    /// </summary>
    public static class Cookie
    {
        /// <summary>
        /// 读取 Cookie（没有时返回空字符串）
        /// </summary>
        public static string Read(string key)
        {
            HttpContext context = HttpContext.Current;
            HttpCookie cookie = context == null || key == null ? null : context.Request.Cookies[key];
            return cookie == null || cookie.Value == null ? "" : HttpUtility.UrlDecode(cookie.Value);
        }

        /// <summary>
        /// 写入 Cookie（路径为 /）
        /// </summary>
        public static void Write(string key, string value)
        {
            HttpContext context = HttpContext.Current;
            if (context == null || key == null)
            {
                return;
            }

            string encoded = HttpUtility.UrlEncode(value ?? "");
            context.Response.Cookies.Add(new HttpCookie(key, encoded) { Path = "/" });
            context.Request.Cookies.Set(new HttpCookie(key, encoded) { Path = "/" });
        }

        /// <summary>
        /// 清除 Cookie：响应中使其过期，并从本次请求中移除
        /// </summary>
        public static void ClearCookie(string key)
        {
            HttpContext context = HttpContext.Current;
            if (context == null || key == null)
            {
                return;
            }

            context.Response.Cookies.Add(new HttpCookie(key, "") { Path = "/", Expires = DateTime.Now.AddYears(-1) });
            context.Request.Cookies.Remove(key);
        }
    }
}
