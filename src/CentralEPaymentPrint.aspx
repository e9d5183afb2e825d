<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CentralEPaymentPrint.aspx.cs" Inherits="DorviRa.CentralEPaymentPrint" %>
<!DOCTYPE html>
<html dir="rtl">
<head><meta charset="utf-8" /><title>وصل قبض طلب تسديد</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbl_Error" runat="server" Visible="false" />
<asp:Panel ID="printPanel" runat="server">
<asp:Label ID="lbl_location_name" runat="server" /><br />
<asp:Label ID="lbl_qty_value" runat="server" /><br />
<asp:Label ID="lbl_qty_text" runat="server" /><br />
<asp:Label ID="lbl_stk_desc" runat="server" /><br />
<asp:Label ID="lbl_phone" runat="server" /><br />
<asp:Label ID="lbl_process_id" runat="server" /><br />
<asp:Label ID="lbl_process_date" runat="server" /><br />
<asp:DataGrid ID="gridViewShowrooms" runat="server" />
</asp:Panel>
<input type="button" value="طباعة" onclick="window.print()" />
</form>
</body>
</html>
