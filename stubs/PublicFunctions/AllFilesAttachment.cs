// 替身：附件登记与列表（原为厂商共享库 PublicFunctions 的 AllFilesAttachment.AllFilesAttachmentClass）
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using PublicFunctions.DBHelper.RawDBHelper;

namespace PublicFunctions.AllFilesAttachment
{
    /// <summary>
    /// 附件登记（表 AllFilesAttachment）
    /// </summary>
    public static class AllFilesAttachmentClass
    {
        /// <summary>
        /// 新增附件记录，成功时写回 attachmentid
        /// </summary>
        public static bool Save(PublicADONET.AllFilesAttachment attachment)
        {
            using (SqlDataFactory db = new SqlDataFactory(PublicSetting.RawDBHelper_ApplicationSetting_ConnectionStringKey))
            {
                bool saved = db.ExecuteSQLBool("insert into AllFilesAttachment(SubSystemCode,TableName,BusinessKey,fileurl,oldfilename,Initiateuserguid,Initiateusername,uploadtime,filesize,downloadtimes) "
                    + "values(@SubSystemCode,@TableName,@BusinessKey,@fileurl,@oldfilename,@Initiateuserguid,@Initiateusername,@uploadtime,@filesize,@downloadtimes)",
                    new Dictionary<string, object>
                    {
                        { "@SubSystemCode", attachment.SubSystemCode },
                        { "@TableName", attachment.TableName },
                        { "@BusinessKey", attachment.BusinessKey },
                        { "@fileurl", attachment.fileurl },
                        { "@oldfilename", attachment.oldfilename },
                        { "@Initiateuserguid", attachment.Initiateuserguid },
                        { "@Initiateusername", attachment.Initiateusername },
                        { "@uploadtime", attachment.uploadtime },
                        { "@filesize", attachment.filesize },
                        { "@downloadtimes", attachment.downloadtimes }
                    });
                if (saved)
                {
                    attachment.attachmentid = ConvertData.ConvertLong(db.GetCellFieldValue("ID", "select last_insert_rowid() as ID"));
                }
                return saved;
            }
        }

        /// <summary>
        /// 某表某业务键下的附件列表 HTML，每个附件一个指向其 fileurl 的链接
        /// </summary>
        /// <param name="targetDivId">容器 DIV 的 ID</param>
        /// <param name="subSystemCode">子系统代码</param>
        /// <param name="tableName">表名</param>
        /// <param name="businessKey">业务键</param>
        /// <param name="canDelete">是否可删除（此处只列出）</param>
        /// <param name="deleteCallBack">删除回调（此处不用）</param>
        /// <param name="displayMode">显示方式</param>
        /// <param name="extendSetting">扩展设置（此处不用）</param>
        public static string LoadAllFilesAttachmentList(string targetDivId, string subSystemCode, string tableName, string businessKey,
            bool canDelete, string deleteCallBack, string displayMode, string extendSetting)
        {
            StringBuilder html = new StringBuilder();
            html.Append("<div id=\"" + HttpUtility.HtmlAttributeEncode(targetDivId ?? "") + "\">");
            using (SqlDataFactory db = new SqlDataFactory(PublicSetting.RawDBHelper_ApplicationSetting_ConnectionStringKey))
            {
                DataTable table = db.GetDataTable("select fileurl,oldfilename from AllFilesAttachment where TableName=@TableName and BusinessKey=@BusinessKey order by attachmentid",
                    new Dictionary<string, object> { { "@TableName", tableName }, { "@BusinessKey", businessKey } });
                foreach (DataRow row in table.Rows)
                {
                    html.Append("<div class=\"AttachmentItem\"><a href=\"" + HttpUtility.HtmlAttributeEncode(row["fileurl"].ToString()) + "\">"
                        + HttpUtility.HtmlEncode(row["oldfilename"].ToString()) + "</a></div>");
                }
            }
            html.Append("</div>");
            return html.ToString();
        }
    }
}
