using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using PublicFunctions;
using SqlDataFactory = PublicFunctions.DBHelper.RawDBHelper.SqlDataFactory;
using static CustomizedWCFLogic.ServiceFactory.WebMailEngine;

namespace CustomizedWCFLogic.ServiceFactory
{
    /// <summary>
    /// 通讯录
    /// </summary>
    public static class ContactClass
    {
        /// <summary>
        /// 通讯录左侧菜单
        /// </summary>
        public static string GetPageLeftMenuContactHTML(UserInfoModel UserInfo, string CurrentID, bool NoMailContactCategory)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 通讯录工具栏
        /// </summary>
        public static string GetToolBarHTML(UserInfoModel UserInfo, long MailContactCategoryID, bool HasAdminPermission, bool HasManagePermission)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 联系人列表
        /// </summary>
        public static string GetMailContactList(UserInfoModel UserInfo, long MailContactCategoryID, bool NoMailContactCategory, bool HasAdminPermission, bool HasManagePermission, out string MailContactGridTitle, out DataTable MailContactTable, bool IsExport)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 联系组（表 MailContactCategory）
        /// </summary>
        public static class MailContactCategoryClass
        {
            /// <summary>
            /// 是否有权查看联系组
            /// </summary>
            public static bool HasPermission(string UserGuid, long MailContactCategoryID, ref bool HasAdminPermission, ref bool HasManagePermission)
            {
                throw new NotImplementedException();
            }

            /// <summary>
            /// 联系组管理页面
            /// </summary>
            public static AjaxResultModel LoadMailContactCategoryAdminPage(UserInfoModel UserInfo, bool IsPublic)
            {
                throw new NotImplementedException();
            }

            /// <summary>
            /// 新建联系组页面
            /// </summary>
            public static AjaxResultModel Load_AddNew_Page(UserInfoModel UserInfo, bool IsPublic)
            {
                throw new NotImplementedException();
            }

            /// <summary>
            /// 新建联系组
            /// </summary>
            public static AjaxResultModel AddNewEvent(UserInfoModel UserInfo, bool IsPublic)
            {
                throw new NotImplementedException();
            }

            /// <summary>
            /// 编辑联系组页面
            /// </summary>
            public static AjaxResultModel Load_Edit_Page(UserInfoModel UserInfo, bool IsPublic)
            {
                throw new NotImplementedException();
            }

            /// <summary>
            /// 编辑联系组
            /// </summary>
            public static AjaxResultModel EditEvent(UserInfoModel UserInfo, bool IsPublic)
            {
                throw new NotImplementedException();
            }

            /// <summary>
            /// 删除联系组（联系人保留）
            /// </summary>
            public static AjaxResultModel DeleteEvent(UserInfoModel UserInfo, bool IsPublic)
            {
                throw new NotImplementedException();
            }

            /// <summary>
            /// 清空联系组
            /// </summary>
            public static AjaxResultModel ClearEvent(UserInfoModel UserInfo, bool IsPublic)
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// 联系人（表 MailContact）
        /// </summary>
        public static class MailContactClass
        {
            /// <summary>
            /// 新建联系人页面
            /// </summary>
            public static AjaxResultModel Load_AddNew_Page(UserInfoModel UserInfo)
            {
                throw new NotImplementedException();
            }

            /// <summary>
            /// 新建联系人
            /// </summary>
            public static AjaxResultModel AddNewEvent(UserInfoModel UserInfo)
            {
                throw new NotImplementedException();
            }

            /// <summary>
            /// 编辑联系人页面
            /// </summary>
            public static AjaxResultModel Load_Edit_Page(UserInfoModel UserInfo)
            {
                throw new NotImplementedException();
            }

            /// <summary>
            /// 编辑联系人
            /// </summary>
            public static AjaxResultModel EditEvent(UserInfoModel UserInfo)
            {
                throw new NotImplementedException();
            }

            /// <summary>
            /// 删除联系人
            /// </summary>
            public static AjaxResultModel DeleteEvent(UserInfoModel UserInfo)
            {
                throw new NotImplementedException();
            }

            /// <summary>
            /// 批量删除联系人
            /// </summary>
            public static AjaxResultModel BulkDeleteEvent(UserInfoModel UserInfo)
            {
                throw new NotImplementedException();
            }

            /// <summary>
            /// 移动到联系组
            /// </summary>
            public static AjaxResultModel MoveFolder(UserInfoModel UserInfo)
            {
                throw new NotImplementedException();
            }

            /// <summary>
            /// 复制到联系组
            /// </summary>
            public static AjaxResultModel CopyFolder(UserInfoModel UserInfo)
            {
                throw new NotImplementedException();
            }

            /// <summary>
            /// 导出Excel
            /// </summary>
            public static AjaxResultModel ExportExcel(UserInfoModel UserInfo)
            {
                throw new NotImplementedException();
            }

            /// <summary>
            /// 从联系组中移除
            /// </summary>
            public static AjaxResultModel DeleteFromContactCategory(UserInfoModel UserInfo)
            {
                throw new NotImplementedException();
            }
        }
    }
}
