<%@ Control Language="C#" AutoEventWireup="true" Inherits="MailServer.UserControls.PageHeader" %>
<div id="PageHeaderDIV">
<a href="<%= ResolveUrl("~/WebMail.aspx") %>">邮件</a> |
<a href="<%= ResolveUrl("~/Compose.aspx") %>">写信</a> |
<a href="<%= ResolveUrl("~/Contact.aspx") %>">通讯录</a> |
<a href="<%= ResolveUrl("~/Setting.aspx") %>">设置</a> |
<a href="javascript:AjaxPost('Ajax/User/Logout.aspx',{},function(){location.href=SiteRoot+'LoginAccount.aspx';})">退出</a>
</div>
