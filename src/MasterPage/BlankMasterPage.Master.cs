/*
 * Emits the globals the page's scripts expect: IsClientMode as a lowercase JS boolean,
 * PageParameterObject from the parameters the content page assigned, and UserInfo when the user is
 * valid. In ASP.NET the master's Load follows the content page's Load, so values set in the
 * content page's Init or Load are included.
 */
using System;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;

namespace MailServer.MasterPage
{
    /// <summary>
    /// 页面主母板
    /// </summary>
    public partial class BlankMasterPage : MasterPageBaseClass
    {


        /// <summary>
        /// 页面加载时指定的动作
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            StringBuilder pageParameterBuilder = new StringBuilder();
            //设置一个全局变量标识当前页面是否以客户端程序的形式访问
            pageParameterBuilder.Append("var IsClientMode=" + SystemSettingClass.IsClientMode.ToString().ToLower() + ";");

            //页面参数
            pageParameterBuilder.Append("var PageParameterObject=" + new JavaScriptSerializer().Serialize(WebContentMasterPageParameter) + ";");

            //用户身份信息
            if (UserInfo.IsValid)
            {
                pageParameterBuilder.Append("var UserInfo=" + new JavaScriptSerializer().Serialize(UserInfo) + ";");
            }
            // Appends rather than replaces, so any script already in the literal stays in front.
            AllJSFunctionLiteral.Text += "<script type=\"text/javascript\">" + pageParameterBuilder.ToString() + "</script>";
        }


    }

}
