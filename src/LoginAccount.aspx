<%@ Page Language="C#" AutoEventWireup="true" Inherits="MailServer.LoginAccount" %>
<%@ Register TagPrefix="uc" TagName="MetaInfo" Src="~/UserControls/MetaInfo.ascx" %>
<!DOCTYPE html>
<html>
<head>
<uc:MetaInfo ID="MetaInfo" runat="server" />
<title>登录 - 邮件中心</title>
<script type="text/javascript" src="<%= ResolveUrl("~/js/WebMail.js") %>"></script>
<asp:Literal ID="AllJSFunctionLiteral" runat="server" />
</head>
<body>
<h1>邮件中心</h1>
<div id="LoginFormContainerDIV">正在加载登录窗口……</div>
</body>
</html>
