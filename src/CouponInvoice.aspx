<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CouponInvoice.aspx.cs" Inherits="DorviRa.CouponInvoice" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>Coupon Invoice</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbl_Error" runat="server" CssClass="alert alert-danger" Visible="false" />
<asp:Label ID="lbl_Success" runat="server" CssClass="alert alert-success" Visible="false" />
<table>
<tr><td>Coupon Serial</td><td><asp:TextBox ID="txt_co_sl" runat="server" /></td></tr>
<tr><td>Amount</td><td><asp:TextBox ID="txt_co_am" runat="server" /></td></tr>
<tr><td>Customer Name</td><td><asp:TextBox ID="txt_co_cstname" runat="server" /></td></tr>
<tr><td>Customer Phone</td><td><asp:TextBox ID="txt_co_cstphone" runat="server" /></td></tr>
<tr><td></td><td><asp:CheckBox ID="cb_co_gift" runat="server" Text="Gift" /></td></tr>
</table>
<asp:Button ID="btn_submit" runat="server" Text="Submit" OnClick="btn_submit_Click" />
<asp:Button ID="btn_clear" runat="server" Text="Clear" OnClick="btn_clear_Click" />
</form>
</body>
</html>
