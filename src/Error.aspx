<%@ Page Language="C#" AutoEventWireup="true" Inherits="MailServer.Error" %>
<%@ Register TagPrefix="uc" TagName="MetaInfo" Src="~/UserControls/MetaInfo.ascx" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<uc:MetaInfo ID="MetaInfo" runat="server" />
<title>系统错误 - 邮件中心</title>
<script type="text/javascript" src="<%= ResolveUrl("~/js/WebMail.js") %>"></script>
<asp:Literal ID="AllJSFunctionLiteral" runat="server" />
</head>
<body>
<div id="MainContentDIV" runat="server"></div>
<div id="ToolBarDIV" runat="server"></div>
</body>
</html>
