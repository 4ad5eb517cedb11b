<%@ Page Language="C#" AutoEventWireup="true" Inherits="MailServer.PrintMail" MasterPageFile="~/MasterPage/BlankMasterPage.Master" %>
<asp:Content ContentPlaceHolderID="PageMainContentPlaceHolder" runat="server">
<asp:Literal ID="PageLogoLiteral" runat="server" />
<div id="MainContentDIV" runat="server"></div>
</asp:Content>
<asp:Content ContentPlaceHolderID="ScriptContentPlaceHolder" runat="server">
<asp:Literal ID="AllJSFunctionLiteral" runat="server" />
</asp:Content>
