<%@ Control Language="C#" AutoEventWireup="true" Inherits="MailServer.UserControls.PageLeftMenu" %>
