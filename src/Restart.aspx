<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Restart.aspx.cs" Inherits="DorviRa.RestartWebsites" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>Restart</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbl_success" runat="server" CssClass="alert alert-success" Visible="false" />
<asp:Label ID="lbl_Error" runat="server" CssClass="alert alert-danger" Visible="false" />
</form>
</body>
</html>
