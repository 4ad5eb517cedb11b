/*
 * Header user control that the hosting page configures through its properties before load: the
 * active menu category, the user-check object and the user info. On load, for a logged-in user, it
 * walks the project's category dictionary, keeps only the categories the user is permitted to see,
 * and builds one tab link for each. The tab matching the current category is marked as focused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using PublicFunctions;

namespace MailServer.UserControls
{
    /// <summary>
    /// 页头部
    /// </summary>
    public class PageHeader : System.Web.UI.UserControl
    {
        #region 属性

        /// <summary>
        /// The hosting page sets this before load; the enum's default value counts as selected when
        /// the page leaves it unset.
        /// </summary>
        private CustomizedWCFLogic.ProjectSetting.PageHeaderMenuCategoryEnum _PageHeaderMenuCategory;
        /// <summary>
        /// 页面头菜单类别
        /// </summary>
        public CustomizedWCFLogic.ProjectSetting.PageHeaderMenuCategoryEnum PageHeaderMenuCategory
        {
            set
            {
                _PageHeaderMenuCategory = value;
            }
            get
            {
                return _PageHeaderMenuCategory;
            }
        }

        private CheckUserClass _CheckUserObject = null;
        /// <summary>
        /// 检查用户对象
        /// </summary>
        public CheckUserClass CheckUserObject
        {
            set
            {
                _CheckUserObject = value;
            }
            get
            {
                return _CheckUserObject;
            }
        }

        private UserInfoModel _UserInfo = null;
        /// <summary>
        /// 用户信息
        /// </summary>
        public UserInfoModel UserInfo
        {
            set
            {
                _UserInfo = value;
            }
            get
            {
                return _UserInfo;
            }
        }

        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            // UserInfo is checked for null first because it defaults to null when the page does
            // not assign it.
            if (UserInfo != null && UserInfo.IsLoggin)
            {
                CustomizedWCFLogic.ProjectSetting.UserMailServerRoleEnum UserMailServerRole = CustomizedWCFLogic.ProjectSetting.GetUserMailServerRole(UserInfo.UserGuid);

                StringBuilder sb = new StringBuilder();
                // This is the permission filter: only categories in this list produce tabs.
                List<CustomizedWCFLogic.ProjectSetting.PageHeaderMenuCategoryEnum> PageHeaderMenuCategoryList = CustomizedWCFLogic.ProjectSetting.GetPermissionPageHeaderMenuCategoryList(UserInfo.UserGuid);

                // Tabs follow the dictionary's enumeration order. Each link target is the enum
                // member name plus ".aspx", so Mail becomes "Mail.aspx", and the dictionary value
                // is the visible label.
                foreach (KeyValuePair<CustomizedWCFLogic.ProjectSetting.PageHeaderMenuCategoryEnum, string> keyValue in CustomizedWCFLogic.ProjectSetting.PageHeaderMenuCategoryDictionary)
                {
                    if (PageHeaderMenuCategoryList.Contains(keyValue.Key))
                    {
                        // A tab gets TabMenuFocus only when its key equals PageHeaderMenuCategory;
                        // if the current category is not permitted, every tab is TabMenuBlur.
                        sb.Append("<a href=\"" + keyValue.Key + ".aspx\"><div class=\"TabMenu " + (this.PageHeaderMenuCategory == keyValue.Key ? "TabMenuFocus" : "TabMenuBlur") + "\"><span>" + keyValue.Value + "</span></div></a>");
                    }
                }
            }
        }
    }
}
