<%@ Page Language="C#" AutoEventWireup="true" Inherits="MailServer.Compose" MasterPageFile="~/MasterPage/MasterPage.Master" %>
<%@ Register TagPrefix="uc" TagName="PageLeftMenuMail" Src="~/UserControls/PageLeftMenuType/PageLeftMenuMail.ascx" %>
<asp:Content ContentPlaceHolderID="PageLeftMenuContentPlaceHolder" runat="server">
<uc:PageLeftMenuMail ID="PageLeftMenu" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="PageMainContentPlaceHolder" runat="server">
<asp:Literal ID="PageTopToolbarLiteral" runat="server" />
<asp:Literal ID="PageMainContentInfo" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="ScriptContentPlaceHolder" runat="server">
<asp:Literal ID="AllJSFunctionLiteral" runat="server" />
</asp:Content>
