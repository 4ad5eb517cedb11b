<%@ Page Language="C#" AutoEventWireup="true" Inherits="MailServer.Setting" MasterPageFile="~/MasterPage/MasterPage.Master" %>
<asp:Content ContentPlaceHolderID="PageMainContentPlaceHolder" runat="server">
<asp:Literal ID="MainContentLiteral" runat="server" />
<asp:Literal ID="PageBottomToolbarLiteral" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="ScriptContentPlaceHolder" runat="server">
<asp:Literal ID="AllJSFunctionLiteral" runat="server" />
</asp:Content>
