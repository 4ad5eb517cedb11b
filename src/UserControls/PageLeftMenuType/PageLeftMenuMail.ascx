<%@ Control Language="C#" AutoEventWireup="true" Inherits="MailServer.UserControls.PageLeftMenuType.PageLeftMenuMail" %>
<asp:Literal ID="MenuContentLiteral" runat="server" />
