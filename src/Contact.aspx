<%@ Page Language="C#" AutoEventWireup="true" Inherits="MailServer.Contact" MasterPageFile="~/MasterPage/MasterPage.Master" %>
<%@ Register TagPrefix="uc" TagName="PageLeftMenuContact" Src="~/UserControls/PageLeftMenuType/PageLeftMenuContact.ascx" %>
<asp:Content ContentPlaceHolderID="PageLeftMenuContentPlaceHolder" runat="server">
<uc:PageLeftMenuContact ID="PageLeftMenu" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PageMainContentPlaceHolder" runat="server">
<asp:Literal ID="PageTopToolbarLiteral" runat="server" />
<asp:Literal ID="MainContentLiteral" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="ScriptContentPlaceHolder" runat="server">
<asp:Literal ID="AllJSFunctionLiteral" runat="server" />
</asp:Content>
