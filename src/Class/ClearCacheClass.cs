/*
 * Empties the ASP.NET application state in two separate try blocks, so a failure in one does not
 * skip the other, and then clears both helper libraries' application caches.
 */
using System.Web;
using System.Web.Script.Serialization;


namespace MailServer.Class
{
    public class ClearCacheClass
    {
        /// <summary>
        /// 清空系统全部缓存
        /// </summary>
        public static void ClearCache()
        {
            try
            {
                HttpContext.Current.Application.Contents.RemoveAll();
            }
            catch { }

            try
            {
                HttpContext.Current.Application.Clear();
            }
            catch { }

            PublicFunctions.ApplicationCache.ClearApplicationCache();
            PublicWCFLogic.ApplicationCache.ClearApplicationCache();
        }
    }
}
