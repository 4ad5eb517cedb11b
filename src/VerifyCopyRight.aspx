<%@ Page Language="C#" AutoEventWireup="true" Inherits="MailServer.VerifyCopyRight" %>
<!DOCTYPE html>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title>校验版权 - 邮件中心</title>
<script type="text/javascript" src="<%= ResolveUrl("~/js/WebMail.js") %>"></script>
<asp:Literal ID="AllJSFunctionLiteral" runat="server" />
</head>
<body>
<div id="MainContentDIV" runat="server"></div>
</body>
</html>
