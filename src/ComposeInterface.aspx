<%@ Page Language="C#" AutoEventWireup="true" Inherits="MailServer.ComposeInterface" MasterPageFile="~/MasterPage/BlankMasterPage.Master" %>
<asp:Content ContentPlaceHolderID="PageMainContentPlaceHolder" runat="server">
<asp:Literal ID="PageTopToolbarLiteral" runat="server" />
<asp:Literal ID="MainContentLiteral" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="ScriptContentPlaceHolder" runat="server">
<asp:Literal ID="AllJSFunctionLiteral" runat="server" />
</asp:Content>
