<%@ Control Language="C#" AutoEventWireup="true" Inherits="MailServer.UserControls.PageLeftMenuType.PageLeftMenuContact" %>
<asp:Literal ID="MenuContentLiteral" runat="server" />
