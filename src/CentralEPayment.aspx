<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CentralEPayment.aspx.cs" Inherits="DorviRa.CentralEPayment" %>
<!DOCTYPE html>
<html dir="rtl">
<head><meta charset="utf-8" /><title>طلب تسديد</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbl_Error" runat="server" Visible="false" />
<asp:Label ID="lbl_Success" runat="server" CssClass="alert alert-success" Visible="false" />
<table>
<tr><td>رقم الهاتف</td><td><asp:TextBox ID="txt_cstm_phone" runat="server" AutoPostBack="true" OnTextChanged="txt_cstm_phone_TextChanged" /></td></tr>
<tr><td>الاشتراك</td><td><asp:DropDownList ID="ddl_stk_unit" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_stk_unit_SelectedIndexChanged" /></td></tr>
<tr><td>المبلغ</td><td><asp:TextBox ID="txt_qty" runat="server" />
<asp:DropDownList ID="ddl_qty" runat="server" AutoPostBack="true" Visible="false" OnSelectedIndexChanged="ddl_qty_SelectedIndexChanged" /></td></tr>
<tr id="tr_total_qty" runat="server" visible="false"><td>المبلغ الإجمالي</td><td><asp:TextBox ID="txt_total_qty" runat="server" ReadOnly="true" /></td></tr>
<tr><td></td><td><asp:CheckBox ID="cb_urgent" runat="server" Text="مستعجل" /> <asp:CheckBox ID="cb_feed" runat="server" Text="تغذية" /></td></tr>
</table>
<asp:Label ID="lbl_result" runat="server" Visible="false" /><br />
<asp:Label ID="lbl_offer" runat="server" Visible="false" Text="مع كل طلب تسديد فرصة لربح قيمة الفاتورة" /><br />
<asp:Label ID="lbl_warning" runat="server" Visible="false" Text="تأكد من رقم الهاتف والمبلغ قبل الإرسال" /><br />
<asp:Button ID="btn_confirm" runat="server" Text="تأكيد" OnClick="btn_confirm_Click" />
<asp:Button ID="btn_submit" runat="server" Text="إرسال" Visible="false" OnClick="btn_submit_Click" />
<asp:Button ID="btn_clear" runat="server" Text="مسح" OnClick="btn_clear_Click" />
</form>
</body>
</html>
