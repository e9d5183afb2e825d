namespace DorviRa
{
    public partial class CouponInvoice
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label lbl_Error;

        protected global::System.Web.UI.WebControls.Label lbl_Success;

        protected global::System.Web.UI.WebControls.TextBox txt_co_sl;

        protected global::System.Web.UI.WebControls.TextBox txt_co_am;

        protected global::System.Web.UI.WebControls.TextBox txt_co_cstname;

        protected global::System.Web.UI.WebControls.TextBox txt_co_cstphone;

        protected global::System.Web.UI.WebControls.CheckBox cb_co_gift;

        protected global::System.Web.UI.WebControls.Button btn_submit;

        protected global::System.Web.UI.WebControls.Button btn_clear;
    }
}
