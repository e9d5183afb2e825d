<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Warranty24Customers.aspx.cs" Inherits="DorviRa.Warranty24Customers" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>Warranty 24</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbl_Error" runat="server" CssClass="alert alert-danger" Visible="false" />
<asp:Label ID="lbl_Success" runat="server" CssClass="alert alert-success" Visible="false" />
<table>
<tr><td>Serial</td><td><asp:TextBox ID="txt_serial" runat="server" AutoPostBack="true" OnTextChanged="txt_serial_TextChanged" /></td></tr>
<tr><td>Warranty Type</td><td><asp:DropDownList ID="ddl_warranty_type" runat="server" Enabled="false" /></td></tr>
</table>
<asp:Button ID="btn_submit" runat="server" Text="Submit" OnClick="btn_submit_Click" />
</form>
</body>
</html>
