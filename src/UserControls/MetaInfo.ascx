<%@ Control Language="C#" AutoEventWireup="true" Inherits="MailServer.UserControls.MetaInfo" %>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
