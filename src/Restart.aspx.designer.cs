namespace DorviRa
{
    public partial class RestartWebsites
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label lbl_success;

        protected global::System.Web.UI.WebControls.Label lbl_Error;
    }
}
