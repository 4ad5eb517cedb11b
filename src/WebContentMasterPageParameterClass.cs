/*
 * Per-page settings read by the master page: whether to require login, which layout areas to show,
 * and the meta content. The parameterless constructor leaves login checking off, while
 * MasterPageBaseClass builds its default with it on. SubSystemPageTitle uses the meta title when
 * there is one and otherwise looks up a title for the current sub-system code.
 */
using System;
using System.Configuration;

using PublicFunctions;
using PublicADONET;

namespace MailServer
{
    public class WebContentMasterPageParameterClass
    {
        public WebContentMasterPageParameterClass()
        {
        }

        public WebContentMasterPageParameterClass(bool NeedCheckUserIsLoggin)
        {
            this.NeedCheckUserIsLoggin = NeedCheckUserIsLoggin;
        }

        /// <summary>
        /// Page Load时判断用户是否已经登录，如果没有则直接跳转到登录页面
        /// </summary>
        public bool NeedCheckUserIsLoggin = false;

        /// <summary>
        /// 是否需要显示页面的头部
        /// </summary>
        public bool IsHeaderVisible = true;

        /// <summary>
        /// 是否需要显示页面的底部
        /// </summary>
        public bool IsBottomVisible = true;

        /// <summary>
        /// 是否需要显示左边的菜单
        /// </summary>
        public bool IsLeftMenuVisible = true;

        /// <summary>
        /// 是否需要显示右边的菜单
        /// </summary>
        public bool IsRightMenuVisible = true;

        /// <summary>
        /// 是否需要显示中间主内容详细
        /// </summary>
        public bool IsMainContentVisible = true;

        /// <summary>
        /// 是否需要显示头部的菜单
        /// </summary>
        public bool IsMenuVisible = true;

        /// <summary>
        /// 标题栏，关键字和描述
        /// </summary>
        public MetaContentClass MetaContentObject = null;

        /// <summary>
        /// 当前子系统
        /// </summary>
        public string SubSystemCode
        {
            get
            {
                // A non-blank SubSystemCode query value takes precedence. An empty or whitespace
                // value falls back to the DefaultSubSystemCode app setting.
                string _subsystemcode = PublicFunctions.PublicFunctions.GetClientData("SubSystemCode", FormActionEnum.QueryString, true);
                return string.IsNullOrWhiteSpace(_subsystemcode) ? ConfigurationManager.AppSettings["DefaultSubSystemCode"] : _subsystemcode;
            }
        }

        /// <summary>
        /// 子系统标题
        /// </summary>
        public string SubSystemPageTitle
        {
            get
            {
                try
                {
                    // A title set through MetaContentObject is used as is. Only a missing object
                    // or a blank title triggers the dictionary lookup, and any exception during
                    // the lookup gives an empty title.
                    if (this.MetaContentObject == null || string.IsNullOrWhiteSpace(this.MetaContentObject.Title))
                    {
                        return PublicWCFLogic.ApplicationSetting.DictionaryClass.GetText("SubSystemPageTitle", this.SubSystemCode);
                    }
                    else
                    {
                        return this.MetaContentObject.Title;
                    }
                }
                catch
                {
                    return "";
                }
            }
        }


        /// <summary>
        /// 获取前端面板的地址
        /// </summary>
        public string SystemFrameWorkBaseURL
        {
            get { return PublicFunctions.PublicSetting.SystemFrameWorkBaseURL; }
        }

        /// <summary>
        /// 获取邮箱系统的地址
        /// </summary>
        public string WebsiteBaseURL
        {
            // Keeps MailServerSystemURL up to and including its last '/', so "a/b/c.aspx" becomes
            // "a/b/" and a value ending in '/' comes back unchanged. With no '/' at all,
            // LastIndexOf returns -1 and Substring throws.
            get { return PublicSetting.MailServerSystemURL.Substring(0, PublicSetting.MailServerSystemURL.LastIndexOf("/")) + "/"; }
        }
    }
}
