/*
 * Takes a user code, a password and one pasted text holding two JSON arrays, visits then invoices,
 * separated by "%%%", and writes their items into the database. The click handler first checks the
 * credentials through CheckUser, which sends the encrypted password to a stored procedure. It then
 * deserializes each half and hands the items one at a time to MstVisit.InsertVisit and
 * Inv_hdr.AddInvoice. Visits are processed before invoices. An exception in either stops the rest
 * and shows its message in lbl_Error.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Web.Script.Serialization;


namespace DorviRa
{
    public partial class DailySync : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Every request starts with all three labels hidden and unstyled, so only the
                // outcome of the current click is shown.
                lbl_Error.Text = "";
                lbl_Error.Visible = false;

                lbl_visits.Text = "";
                lbl_visits.CssClass = "";
                lbl_visits.Visible = false;

                lbl_invoices.Text = "";
                lbl_invoices.CssClass = "";
                lbl_invoices.Visible = false;

            }
            catch (Exception exc)
            {
                lbl_Error.Text = exc.Message;
                lbl_Error.Visible = true;
            }
        }
        protected void btn_DailySync_Click(object sender, EventArgs e)
        {
            try
            {
                // If either credential is blank, nothing happens and no message is shown.
                if ( txt_user_code.Text.Trim() != string.Empty && 
                     txt_password.Text.Trim() != string.Empty 
                   )
                {
                    string user_code = txt_user_code.Text.Trim();

                    Encryption.ClsEncrypter crypt = new Encryption.ClsEncrypter();
                    // The password is encrypted before the check, so the stored procedure compares
                    // against the encrypted form. The untrimmed text is encrypted here, even
                    // though the emptiness test trims it.
                    string pswd= crypt.Encrypt(txt_password.Text);
                    
                    if (CheckUser(user_code, pswd ))
                    {
                        if (txt_sync_text.Text.Trim() != string.Empty)
                        {

                            string visits_json = "";
                            string invoices_json = "";
                            string sync_text = txt_sync_text.Text.Trim();
                            // The text is split only when the separator appears after position 0.
                            // "[...]%%%[...]" gives the part before as visits and the part after
                            // the three characters as invoices. With no separator, or one at the
                            // very start, both strings stay empty.
                            if (sync_text.IndexOf("%%%")>0)
                            {
                                visits_json = sync_text.Substring(0, sync_text.IndexOf("%%%"));
                                invoices_json = sync_text.Substring(sync_text.IndexOf("%%%")+3);
                            }

             
                            JavaScriptSerializer js_visits = new JavaScriptSerializer();
                            MstVisit[] VisitItems = js_visits.Deserialize<MstVisit[]>(visits_json);

                            // A null result is treated as unreadable input, but the invoice half
                            // is still attempted afterwards.
                            if (VisitItems == null)
                            {
                                lbl_Error.Text = "Unable to deserialize the JSON data.";
                                lbl_Error.Visible = true;
                                lbl_visits.Text = "Sync Visits is not Done :-(";
                                lbl_visits.CssClass = "alert alert-danger";
                                lbl_visits.Visible = true;
                            }
                            else
                            {
                                for (int i = 0; i < VisitItems.Length; i++)
                                {
                                    // Items are passed one at a time; an exception from one skips
                                    // the remaining visits and the whole invoice half.
                                    MstVisit.InsertVisit(ref VisitItems[i]);
                                    // The success text is set inside the loop, so an empty array
                                    // leaves the label hidden.
                                    lbl_visits.Text = "Sync Visits Done Successfully :-)";
                                    lbl_visits.CssClass = "alert alert-success";
                                    lbl_visits.Visible = true;
                                }
                            }

                            JavaScriptSerializer js_invoices = new JavaScriptSerializer();
                            Inv_hdr[] InvoicesItems = js_invoices.Deserialize<Inv_hdr[]>(invoices_json);
                            if(InvoicesItems==null) 
                            {
                                lbl_Error.Text = "Unable to deserialize the JSON data.";
                                lbl_Error.Visible = true;
                                lbl_invoices.Text = "Sync Invoices is not Done :-(";
                                lbl_invoices.CssClass = "alert alert-danger";
                                lbl_invoices.Visible = true;
                            }
                            else
                            {
                            for (int i = 0; i < InvoicesItems.Length; i++)
                            {
                                SqlParameter[] sqlitems = null;
                                // A fresh null parameter array is passed by reference for each
                                // invoice.
                                Inv_hdr.AddInvoice(InvoicesItems[i], ref sqlitems);
                                lbl_invoices.Text = "Sync Invoices Done Successfully :-)";
                                lbl_invoices.CssClass = "alert alert-success";
                                lbl_invoices.Visible = true;
                            }
                            }
                        }
                    }
                    else
                    {
                        lbl_Error.Text = "User Code Or Password is not Correct !!!";
                        lbl_Error.Visible = true;
                    }
                }
            }
            catch (Exception exc)
            {
                lbl_Error.Text = exc.Message;
                lbl_Error.Visible = true;
            }
        }


        /// <summary>
        /// Returns true only when spr_CheckUser's scalar parses to an integer above 0. A null
        /// result, non-numeric text or any database error ends in the catch and returns false, so
        /// these failures look the same as wrong credentials.
        /// </summary>
        public static bool CheckUser(string user_code, string password)
        {
            try
            {
                int status = 0;
                SqlParameter[] sqlitems = new SqlParameter[] {
                   new SqlParameter("@user_code",user_code),
                   new SqlParameter("@password",password)
                };
                object result = SQL_HELLPER.Scalar(ref status, "spr_CheckUser", sqlitems, db: "showman");
                if (int.Parse(result.ToString().Trim()) > 0)
                    return true;
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
