/*
 * Builds the compose page and saves outgoing mail. LoadComposePage fills the form fields from a
 * draft, from the mail being replied to or forwarded, or from a MailTo query value, then renders
 * the HTML and a ComposeMail script. That script posts the fields back, and on the server
 * SendEmail reads them into SendEmailCore. SendEmailCore checks the recipients, inserts or updates
 * the Sent row, links attachments and returns the mail guid; the client script writes that guid
 * back into DraftMailGuid so a later save updates the same draft. The signature and quoted-mail
 * helpers produce the initial body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using PublicFunctions;
using PublicFunctions.Button;
using PublicFunctions.MailServer;
using PublicFunctions.MailServer.Accounts;
using SqlDataFactory = PublicFunctions.DBHelper.RawDBHelper.SqlDataFactory;
using static CustomizedWCFLogic.ServiceFactory.WebMailEngine;

namespace CustomizedWCFLogic.ServiceFactory
{
    /// <summary>
    /// 写信
    /// </summary>
    public static class ComposeClass
    {
        #region 写信页面

        /// <summary>
        /// 写信页面
        /// </summary>
        public static AjaxResultModel LoadComposePage(UserInfoModel UserInfo, ref string ToolBarHTML, bool IsClientMode)
        {
            // Forwards to the full overload with empty client-mode values; a ref argument may be
            // passed where an out parameter is expected.
            return LoadComposePage(UserInfo, out ToolBarHTML, IsClientMode, "", "", "", "");
        }

        /// <summary>
        /// 写信页面（客户端模式提交到 SendEmailInterface.aspx，并带上四个验证字段）
        /// </summary>
        public static AjaxResultModel LoadComposePage(UserInfoModel UserInfo, out string ToolBarHTML, bool IsClientMode, string TimeStamp, string VerifyCode, string SenderUserGuid, string SenderName)
        {
            AjaxResultModel result = new AjaxResultModel { IsSuccess = true };
            // f holds every form value by field name. Its keys decide which visible and hidden
            // inputs are rendered below, so adding a key here adds a posted field.
            Dictionary<string, string> f = new[] { "MailTo", "CC", "BCC", "Subject", "AttachmentidList", "DraftMailGuid", "RelatedMailGuid" }.ToDictionary(k => k, k => "");
            f["IsDraft"] = f["IsReply"] = f["IsForward"] = "false";
            // Only in client mode do the four verification values become hidden inputs, which
            // ComposeMail.Fields then posts along with the mail.
            if (IsClientMode)
            {
                f["TimeStamp"] = TimeStamp;
                f["VerifyCode"] = VerifyCode;
                f["SenderUserGuid"] = SenderUserGuid;
                f["SenderName"] = SenderName;
            }
            // The body starts as the user's signature. MailGuid selects a draft to reopen, and
            // Action with RelatedMailGuid selects a reply or forward.
            string body = GetSignatureHTML(UserInfo.UserGuid), mailGuid = Query("MailGuid"), action = Query("Action"), related = Query("RelatedMailGuid");
            using (SqlDataFactory db = OpenDB())
            {
                // A draft guid takes precedence over reply or forward. If no draft row matches
                // this user in the Draft folder, the page stays blank apart from the signature.
                if (!Check.IsNull(mailGuid))
                {
                    //本人的草稿
                    Dictionary<string, string> draft = db.GetCellRowDictionary("select * from Sent where MailGuid=@MailGuid and UserGuid=@UserGuid and Folder='Draft'",
                        new Dictionary<string, object> { { "@MailGuid", mailGuid }, { "@UserGuid", UserInfo.UserGuid } });
                    if (draft.Count > 0)
                    {
                        foreach (string key in new[] { "MailTo", "CC", "BCC", "Subject", "RelatedMailGuid", "IsReply", "IsForward", "MailGuid" })
                        {
                            // The draft's own MailGuid goes into DraftMailGuid, so saving again
                            // makes SendEmailCore update this row instead of inserting a new one.
                            f[key == "MailGuid" ? "DraftMailGuid" : key] = draft[key];
                        }
                        // Attachments are stored as a bracketed list such as "[12,15]"; trimming
                        // gives "12,15", the comma-separated form the hidden AttachmentidList
                        // field uses.
                        f["AttachmentidList"] = draft["Attachments"].Trim('[', ']');
                        // The stored draft body replaces the signature, since the draft already
                        // contains whatever the user kept of it.
                        body = draft["HTMLBody"];
                    }
                }
                else if ((action == "Reply" || action == "Forward") && !Check.IsNull(related))
                {
                    //回复、转发：原邮件在收件箱，否则在发件箱
                    foreach (string table in new[] { "Inbox", "Sent" })
                    {
                        // Inbox is searched before Sent, and the loop stops at the first table
                        // that has the mail for this user.
                        Dictionary<string, string> mail = db.GetCellRowDictionary("select * from " + table + " where MailGuid=@MailGuid and UserGuid=@UserGuid",
                            new Dictionary<string, object> { { "@MailGuid", related }, { "@UserGuid", UserInfo.UserGuid } });
                        if (mail.Count > 0)
                        {
                            bool isReply = action == "Reply";
                            if (isReply)
                            {
                                // Only a reply fills the recipient with the original sender; a
                                // forward leaves MailTo for the user to enter.
                                f["MailTo"] = mail["FromAddress"];
                            }
                            f["Subject"] = (isReply ? "回复：" : "转发：") + mail["Subject"];
                            f[isReply ? "IsReply" : "IsForward"] = "true";
                            f["RelatedMailGuid"] = mail["MailGuid"];
                            // The quoted original is appended after the signature, so the
                            // signature sits above the quote.
                            body += GetReplyForwardMailHTML(UserInfo.UserGuid, table, mail, isReply);
                            break;
                        }
                    }
                }
            }
            // A MailTo query value, such as the one in the contact list's Compose.aspx?MailTo=
            // link, overrides any recipient taken from a draft or a reply.
            if (!Check.IsNull(Query("MailTo")))
            {
                f["MailTo"] = Query("MailTo");
            }

            StringBuilder html = new StringBuilder("<div id='ComposeFieldsDIV'><table width='100%'>");
            // Renders the four visible rows. The address rows get the EmailAddressList datalist
            // and live suggestions, and only the MailTo row gets the address-info and mail-history
            // links.
            foreach (string[] row in new[] { new[] { "收件人", "MailTo" }, new[] { "抄送", "CC" }, new[] { "密送", "BCC" }, new[] { "主题", "Subject" } })
            {
                //地址栏：输入时提示地址；收件人旁可查看地址信息和来往邮件
                html.Append("<tr><td width='60'>" + row[0] + "</td><td><input type='text' name='" + row[1] + "' value='" + Html(f[row[1]]) + "' style='width:95%'"
                    + (row[1] == "Subject" ? "" : " list='EmailAddressList' oninput='ComposeMail.Suggest(this)'") + " />"
                    + (row[1] == "MailTo" ? " <a href=\"javascript:ComposeMail.View('ViewEmailAddress')\">地址信息</a> <a href=\"javascript:ComposeMail.View('ViewEmailHistory')\">来往邮件</a>" : "") + "</td></tr>");
            }
            html.Append("<tr><td>正文</td><td><textarea name='HTMLBody' rows='20' style='width:95%'>" + Html(body) + "</textarea></td></tr></table><datalist id='EmailAddressList'></datalist>");
            // Every other key of f becomes a hidden input inside ComposeFieldsDIV, so
            // ComposeMail.Fields, which collects every named element there, posts it too.
            foreach (string key in f.Keys.Except(new[] { "MailTo", "CC", "BCC", "Subject" }))
            {
                html.Append("<input type='hidden' name='" + key + "' value='" + Html(f[key]) + "' />");
            }
            html.Append("</div>");

            //附件：在隐藏框架中提交到 Interface/UploadFile.aspx，由 ComposeMail.Uploaded 记下附件ID
            html.Append("<form id='ComposeUploadForm' method='post' enctype='multipart/form-data' action='Interface/UploadFile.aspx' target='ComposeUploadFrame'>附件：<input type='file' name='file' multiple='multiple' onchange='ComposeMail.Upload(this)' />");
            // The upload form sits outside ComposeFieldsDIV, so these fields are not sent with the
            // mail. ObjectID names the hidden AttachmentidList input, and CallBack names the
            // script function that records the uploaded ids.
            foreach (string[] field in new[] { new[] { "CallBack", "ComposeMail.Uploaded" }, new[] { "FormID", "ComposeUploadForm" }, new[] { "ObjectID", "AttachmentidList" },
                new[] { "FileSaveFolder", "Mail" }, new[] { "SubSystemCode", System.Configuration.ConfigurationManager.AppSettings["SubSystemCode"] }, new[] { "TableName", "Sent" } })
            {
                html.Append("<input type='hidden' name='" + field[0] + "' value='" + Html(field[1]) + "' />");
            }
            html.Append("</form><div id='ComposeAttachmentList'></div><iframe name='ComposeUploadFrame' style='display:none'></iframe>");
            result.Result = html.ToString();

            // The Send and Save-draft buttons call the same script function; the argument true
            // marks the post as a draft.
            ToolBarHTML = "<div class='PageToolBar'>"
                + new RoundButton(RoundButtonTypeEnum.发送) { Text = "发送", ClickEventSetting = "javascript:ComposeMail.Send(false)" }.ToHTML()
                + new RoundButton(RoundButtonTypeEnum.保存) { Text = "存草稿", ClickEventSetting = "javascript:ComposeMail.Send(true)" }.ToHTML()
                + new RoundButton(RoundButtonTypeEnum.普通) { Text = "预览", ClickEventSetting = "javascript:ComposeMail.Preview()" }.ToHTML()
                + new RoundButton(RoundButtonTypeEnum.返回) { Text = "返回", ClickEventSetting = "javascript:history.back()" }.ToHTML() + "</div>";

            //收集表单字段、发送或存草稿、预览、上传附件、地址提示、地址信息与来往邮件
            string guid = HttpUtility.JavaScriptStringEncode(UserInfo.UserGuid);
            result.Script = "var ComposeMail={Fields:function(){var r={},l=document.getElementById('ComposeFieldsDIV').querySelectorAll('[name]'),i;for(i=0;i<l.length;i++){r[l[i].name]=l[i].value;}return r;},"
                + "Send:function(d){var r=ComposeMail.Fields();r.Action='SendEmail';r.IsDraft=d?'true':'false';AjaxPost('Ajax/ServiceFactory/" + (IsClientMode ? "SendEmailInterface" : "WebMailEngine") + ".aspx',r,function(m){"
                + (IsClientMode ? "if(d){document.getElementsByName('DraftMailGuid')[0].value=m.Result;}alert(d?'草稿已保存！':'邮件已发送！');" : "location.href=SiteRoot+'WebMail.aspx?Folder='+(d?'Draft':'Sent');") + "});},"
                + "Preview:function(){AjaxPost('Ajax/ServiceFactory/SavePreviewObject.aspx?UniqueKey=PreviewMail" + guid + "',ComposeMail.Fields(),function(m){window.open(SiteRoot+'PreviewMail.aspx?UserGuid=" + guid + "&StateObjectID='+m.Result"
                    + (IsClientMode ? "+'&TimeStamp=" + HttpUtility.UrlEncode(TimeStamp) + "&VerifyCode=" + HttpUtility.UrlEncode(VerifyCode) + "'" : "") + ");});},"
                + "Upload:function(i){ComposeMail.Names=[].map.call(i.files,function(x){return x.name;});i.form.submit();},"
                + "Uploaded:function(id,m){var h=document.getElementsByName('AttachmentidList')[0],l=m.Result?m.Result.split(','):[],i,d;for(i=0;i<l.length;i++){h.value+=(h.value?',':'')+l[i].split('|')[1];"
                + "d=document.createElement('div');d.textContent=ComposeMail.Names[i];document.getElementById('ComposeAttachmentList').appendChild(d);}if(!m.IsSuccess){alert(m.ErrorMsg||'上传附件失败！');}document.getElementById(id).reset();},"
                + "Suggest:function(t){var p=/^(.*[,;]\\s*)?/.exec(t.value)[0],k=t.value.substr(p.length).trim();if(k){PostRaw('Ajax/ServiceFactory/GetSuggestionEmailAddress.aspx?term='+encodeURIComponent(k),{},function(l){"
                + "var d=document.getElementById('EmailAddressList'),i,o;d.innerHTML='';for(i=0;l&&i<l.length;i++){o=document.createElement('option');o.value=p+l[i];d.appendChild(o);}});}},"
                + "View:function(a){var v=document.getElementsByName('MailTo')[0].value.split(/[,;]/)[0],m=/<([^<>]*)>/.exec(v);LoadViewDialog('Ajax/ServiceFactory/WebMailEngine.aspx',{Action:a,EmailAddress:(m?m[1]:v).trim()});}};";
            return result;
        }

        /// <summary>
        /// 读取查询字符串
        /// </summary>
        private static string Query(string Name)
        {
            // Compose parameters arrive on the query string; form posts are read separately in
            // SendEmail.
            return PublicFunctions.PublicFunctions.GetClientData(Name, FormActionEnum.QueryString, true);
        }

        #endregion

        #region 发送邮件

        /// <summary>
        /// 发送邮件（读取表单）
        /// </summary>
        public static AjaxResultModel SendEmail(UserInfoModel UserInfo)
        {
            // Reads each field from the posted form. The sender address comes from the mail server
            // mapping, not from the form.
            Func<string, string> form = name => PublicFunctions.PublicFunctions.GetClientData(name, FormActionEnum.Form, true);
            // HTMLBody is read by a separate call without the extra flag the other fields use. The
            // Sent object that is returned is discarded, because only the Ajax result goes back to
            // the page.
            return SendEmailCore(MailServerInterface.GetEmailAddress(UserInfo.UserGuid), UserInfo.UserGuid, UserInfo.Realname,
                ConvertData.ConvertToBool(form("IsDraft")), form("DraftMailGuid"), ConvertData.ConvertToBool(form("IsReply")), ConvertData.ConvertToBool(form("IsForward")),
                form("RelatedMailGuid"), form("MailTo"), form("CC"), form("BCC"), form("Subject"), PublicFunctions.PublicFunctions.GetClientData("HTMLBody", FormActionEnum.Form),
                SplitList(form("AttachmentidList")), out _);
        }

        /// <summary>
        /// 发送邮件：写入 Sent 表（发件箱或草稿箱，由邮件服务器投递），关联附件，标记原邮件已回复或已转发
        /// </summary>
        public static AjaxResultModel SendEmailCore(string FromAddress, string SenderUserGuid, string SenderName, bool IsDraft, string DraftMailGuid, bool IsReply, bool IsForward, string RelatedMailGuid, string MailTo, string CC, string BCC, string Subject, string HTMLBody, List<string> AttachmentidList, out MailServer.Sent SentMessageObject)
        {
            SentMessageObject = null;
            AjaxResultModel result;
            // GetAccountClass fills result with its own error when no account exists, and that
            // result is returned unchanged.
            AccountClass account = MailServerInterface.GetAccountClass(SenderUserGuid, out result);
            if (account == null)
            {
                return result;
            }
            // A fresh result is used from here on; IsSuccess is set to true only at the very end,
            // after the save succeeds.
            result = new AjaxResultModel();

            // Drafts skip recipient validation, so a half-written mail can be saved without any
            // address.
            if (!IsDraft)
            {
                //收件人：以 , 或 ; 分隔，允许“姓名 <地址>”
                List<string> addresses = (MailTo + "," + CC + "," + BCC).Split(',', ';').Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
                if (addresses.Count == 0)
                {
                    result.ErrorMsg = "请填写收件人！";
                    return result;
                }
                foreach (string address in addresses)
                {
                    Match named = Regex.Match(address, @"<([^<>]*)>$");
                    if (!IsEmailAddress(named.Success ? named.Groups[1].Value.Trim() : address))
                    {
                        result.ErrorMsg = "邮件地址格式不正确：" + address;
                        return result;
                    }
                }
            }

            // Treats a null body as empty so the tag stripping and byte counting below get a
            // string.
            HTMLBody = HTMLBody ?? "";
            Guid related;
            // A missing or malformed related guid stores RelatedMailGuid as null and skips marking
            // the original mail.
            bool hasRelated = Guid.TryParse(RelatedMailGuid, out related);
            // The same timestamp string is stored and later parsed back with DateTime.Parse, so it
            // must be parseable.
            string now = Now();
            using (SqlDataFactory db = OpenDB())
            {
                //只关联本人上传的附件
                List<long> attachments = AttachmentidList.Select(x => ConvertData.ConvertLong(x)).Distinct().Where(x => db.GetCellFieldValue("attachmentid", "select attachmentid from AllFilesAttachment where attachmentid=@ID and Initiateuserguid in (@UserGuid,@NullGuid)",
                    new Dictionary<string, object> { { "@ID", x }, { "@UserGuid", SenderUserGuid }, { "@NullGuid", PublicSetting.NullGuid } }) != "").ToList();

                //草稿再次保存或发送时更新原记录
                Dictionary<string, object> p = new Dictionary<string, object> { { "@MailGuid", DraftMailGuid ?? "" }, { "@UserGuid", SenderUserGuid } };
                // A DraftMailGuid counts only when it is this user's row and still in the Draft
                // folder. Any other value leads to a new guid and an insert.
                string mailGuid = Check.IsNull(DraftMailGuid) ? "" : db.GetCellFieldValue("MailGuid", "select MailGuid from Sent where MailGuid=@MailGuid and UserGuid=@UserGuid and Folder='Draft'", p);
                bool isUpdate = !Check.IsNull(mailGuid);
                p["@MailGuid"] = isUpdate ? mailGuid : Guid.NewGuid().ToString();

                // Each key is both a Sent column name and, prefixed with @, a parameter name, so
                // the insert and update statements are generated from these keys. Body is the
                // text-only form: "<p>Hi &amp; bye</p>" becomes "Hi & bye". Size is the UTF-8 byte
                // count of the HTML, so "你好" counts 6.
                Dictionary<string, object> values = new Dictionary<string, object>
                {
                    { "MailServerAccountID", account.ID }, { "MailServerDomainID", account.DomainID }, { "Folder", IsDraft ? "Draft" : "Sent" },
                    { "MailFrom", SenderName }, { "FromAddress", Check.IsNull(FromAddress) ? account.Address : FromAddress },
                    { "MailTo", MailTo }, { "CC", CC }, { "BCC", BCC }, { "Subject", Subject }, { "HTMLBody", HTMLBody },
                    { "Body", HttpUtility.HtmlDecode(Regex.Replace(HTMLBody, "<[^>]*>", "")).Trim() }, { "Size", Encoding.UTF8.GetByteCount(HTMLBody) }, { "Date", now },
                    { "Attachments", "[" + string.Join(",", attachments) + "]" }, { "RelatedMailGuid", hasRelated ? related.ToString() : null },
                    { "IsReply", IsReply ? "true" : "false" }, { "IsForward", IsForward ? "true" : "false" }
                };
                foreach (KeyValuePair<string, object> v in values)
                {
                    p["@" + v.Key] = v.Value;
                }
                // An update rewrites only these columns. An insert also sets the fixed IsDelivery,
                // IsApproved, IsValid, IsNew and IsRead flags, which an update leaves as they
                // were.
                string sql = isUpdate
                    ? "update Sent set " + string.Join(",", values.Keys.Select(k => k + "=@" + k)) + " where MailGuid=@MailGuid and UserGuid=@UserGuid"
                    : "insert into Sent (MailGuid,UserGuid," + string.Join(",", values.Keys) + ",IsDelivery,IsApproved,IsValid,IsNew,IsRead) values (@MailGuid,@UserGuid,"
                        + string.Join(",", values.Keys.Select(k => "@" + k)) + ",'false','true','true','false','true')";
                if (!db.ExecuteSQLBool(sql, p))
                {
                    result.ErrorMsg = "保存邮件失败！";
                    return result;
                }
                // The row's numeric ID is read back by guid and then copied into
                // MailServerMessageID.
                long id = ConvertData.ConvertLong(db.GetCellFieldValue("ID", "select ID from Sent where MailGuid=@MailGuid and UserGuid=@UserGuid", p));
                db.ExecuteSQLBool("update Sent set MailServerMessageID=@ID where ID=@ID", new Dictionary<string, object> { { "@ID", id } });

                // Each kept attachment is re-pointed to this Sent row, using the row ID as its
                // BusinessKey.
                foreach (long attachmentId in attachments)
                {
                    db.ExecuteSQLBool("update AllFilesAttachment set TableName='Sent', BusinessKey=@BusinessKey where attachmentid=@ID",
                        new Dictionary<string, object> { { "@BusinessKey", id.ToString() }, { "@ID", attachmentId } });
                }
                // Only a real send marks the original. An original found in Sent matches no Inbox
                // row, so nothing changes in that case.
                if (!IsDraft && hasRelated && (IsReply || IsForward))
                {
                    db.ExecuteSQLBool("update Inbox set " + (IsReply ? "IsReply" : "IsForward") + "='true' where MailGuid=@MailGuid and UserGuid=@UserGuid",
                        new Dictionary<string, object> { { "@MailGuid", related.ToString() }, { "@UserGuid", SenderUserGuid } });
                }

                // Mirrors the saved row for callers that need it. Guid.Parse requires
                // SenderUserGuid to be a valid guid, and the casts follow the types placed in
                // values above.
                SentMessageObject = new MailServer.Sent
                {
                    ID = id, MailGuid = Guid.Parse((string)p["@MailGuid"]), UserGuid = Guid.Parse(SenderUserGuid),
                    MailServerAccountID = (int)account.ID, MailServerDomainID = account.DomainID, Folder = (string)values["Folder"],
                    MailFrom = SenderName, FromAddress = (string)values["FromAddress"], MailTo = MailTo, CC = CC, BCC = BCC, Subject = Subject,
                    HTMLBody = HTMLBody, Body = (string)values["Body"], Size = (int)values["Size"], Date = DateTime.Parse(now), Attachments = (string)values["Attachments"],
                    RelatedMailGuid = hasRelated ? related : (Guid?)null, IsReply = IsReply, IsForward = IsForward,
                    IsApproved = true, IsValid = true, IsRead = true
                };
                // The mail guid is returned so the client script can keep it in DraftMailGuid.
                result.Result = (string)p["@MailGuid"];
                result.IsSuccess = true;
            }
            return result;
        }

        #endregion

        #region 签名与引用原邮件

        /// <summary>
        /// 用户签名HTML（没有签名时为空字符串）
        /// </summary>
        public static string GetSignatureHTML(string UserGuid)
        {
            string signature;
            using (SqlDataFactory db = OpenDB())
            {
                signature = db.GetCellFieldValue("Signature", "select Signature from MailUserSetting where UserGuid=@UserGuid", new Dictionary<string, object> { { "@UserGuid", UserGuid } });
            }
            // A user without a stored signature gets an empty string; otherwise the Result of
            // GetSign is returned.
            return Check.IsNull(signature) ? "" : GetSign(signature).Result;
        }

        /// <summary>
        /// 回复、转发时引用的原邮件HTML
        /// </summary>
        public static string GetReplyForwardMailHTML(string UserGuid, string MessageType, Dictionary<string, string> MailDictionary, bool IsReply)
        {
            // Header values are passed through Html before being placed in the quote.
            Func<string, string> get = key => Html(PublicFunctions.PublicFunctions.GetDataFromDictionary(key, MailDictionary, "", true));
            StringBuilder html = new StringBuilder("<div class='MailReplyForward'><br /><div>------------------ 原始邮件 ------------------</div>");
            html.Append("<div><b>发件人：</b>" + get("MailFrom") + " &lt;" + get("FromAddress") + "&gt;</div><div><b>发送时间：</b>" + get("Date") + "</div>");
            html.Append("<div><b>收件人：</b>" + get("MailTo") + "</div><div><b>主题：</b>" + get("Subject") + "</div>");
            // The original body is kept as HTML, passed through MailHTMLBodyFilter instead of the
            // text encoding used for the headers.
            html.Append("<blockquote>" + MailHTMLBodyFilter(PublicFunctions.PublicFunctions.GetDataFromDictionary("HTMLBody", MailDictionary, "", true)) + "</blockquote></div>");
            return html.ToString();
        }

        #endregion
    }
}
