namespace DorviRa
{
    public partial class DailySync
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label lbl_Error;

        protected global::System.Web.UI.WebControls.TextBox txt_user_code;

        protected global::System.Web.UI.WebControls.TextBox txt_password;

        protected global::System.Web.UI.WebControls.TextBox txt_sync_text;

        protected global::System.Web.UI.WebControls.Button btn_DailySync;

        protected global::System.Web.UI.WebControls.Label lbl_visits;

        protected global::System.Web.UI.WebControls.Label lbl_invoices;
    }
}
