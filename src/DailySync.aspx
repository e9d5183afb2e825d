<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DailySync.aspx.cs" Inherits="DorviRa.DailySync" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>Daily Sync</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbl_Error" runat="server" CssClass="alert alert-danger" Visible="false" />
<table>
<tr><td>User Code</td><td><asp:TextBox ID="txt_user_code" runat="server" /></td></tr>
<tr><td>Password</td><td><asp:TextBox ID="txt_password" runat="server" TextMode="Password" /></td></tr>
<tr><td>Sync Text</td><td><asp:TextBox ID="txt_sync_text" runat="server" TextMode="MultiLine" Rows="10" Columns="80" /></td></tr>
</table>
<asp:Button ID="btn_DailySync" runat="server" Text="Sync" OnClick="btn_DailySync_Click" /><br />
<asp:Label ID="lbl_visits" runat="server" Visible="false" /><br />
<asp:Label ID="lbl_invoices" runat="server" Visible="false" />
</form>
</body>
</html>
