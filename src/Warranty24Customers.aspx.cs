/*
 * Page that attaches an extra warranty to a sold handset serial and books its price as a negative
 * expense for the location. Page_Load decrypts the location and user codes from the query string
 * on every request. Changing the serial loads the warranty types offered for that serial's model
 * into the dropdown. Submit checks the serial, updates the warranty record, and looks up the
 * price. It then records the expense through GenExpense. All database work goes through
 * SQL_HELLPER, mostly via sp_executesql or stored procedures.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using Encryption;
namespace DorviRa
{
    public class Warranty24Customers : System.Web.UI.Page
    {
        /// <summary>
        /// These fields are not kept between postbacks, so they only hold values because Page_Load
        /// sets them on each request.
        /// </summary>
        String loc_code;
        String user_code;
        protected HtmlForm form1;
        protected Label lbl_Error;
        protected Label lbl_Success;
        protected TextBox txt_serial;
        protected DropDownList ddl_warranty_type;
        protected Button btn_submit;
        /// <summary>
        /// Clears both message labels first, so each request shows only its own result.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            lbl_Error.Text = "";
            lbl_Success.Text = "";
            lbl_Error.Visible = false;
            lbl_Success.Visible = false;
            try
            {
                ClsEncrypter enc = new ClsEncrypter();
                // Both codes must be present. Without them the inputs are disabled and the page
                // cannot be submitted.
                if (Request.QueryString["loc_code"] != null && Request.QueryString["user_code"] != null)
                {
                    loc_code = enc.Decrypt(Request.QueryString["loc_code"]);
                    user_code = enc.Decrypt(Request.QueryString["user_code"]);
                }
                else
                {
                    lbl_Error.Text = "Invalid Location Code Or User Code !!!";
                    lbl_Error.Visible=true;
                    btn_submit.Enabled=false; txt_serial.Enabled = false; ddl_warranty_type.Enabled = false;
                }
            }
            catch (Exception s) { lbl_Error.Text = s.Message; lbl_Error.Visible = true; }
        }
        /// <summary>
        /// Runs in a fixed order: validate input, check the serial, update the warranty, read the
        /// price, add the expense. The first failing step shows its message and stops.
        /// </summary>
        protected void btn_submit_Click(object sender, EventArgs e)
        {
            lbl_Error.Text = "";
            lbl_Success.Text = "";
            lbl_Error.Visible = false;
            lbl_Success.Visible = false;
            try
            {
                // Index 0 is the "Select" placeholder inserted by txt_serial_TextChanged, so a
                // real warranty type must be chosen.
                if (txt_serial.Text != String.Empty && ddl_warranty_type.SelectedIndex != 0)
                {
                      // CheckWarranty returns 0 to allow, 2 when the serial is not marked sold,
                      // and 3 when the invoice is too old.
                      int result=  CheckWarranty(txt_serial.Text.Trim());
                      if (result == 2) { lbl_Error.Text = "Serial Not Sold !!!"; lbl_Error.Visible = true; return; }
                      if (result == 3) { lbl_Error.Text = "Can't Apply Warranty !!!"; lbl_Error.Visible = true; return; }
                      if (result == 1) { lbl_Error.Text = "Something went wrong...try again later !!!"; lbl_Error.Visible = true; return; }
                      if (result == 0)
                      {
                          if (!UpdateGenWarrantyForWarranty24(user_code, txt_serial.Text.Trim(), ddl_warranty_type.SelectedValue))
                          { lbl_Error.Text = "Error in Adding Warranty !!!"; lbl_Error.Visible = true; return; }
                          else
                          {
                              // The price is read only after the warranty update succeeds.
                              Decimal warranty_price = GetWarrantyPrice(ddl_warranty_type.SelectedValue);
                              // The expense amount is the negated price. A price of 150 becomes
                              // -150, passed as a double, and the text is the warranty description
                              // followed by the serial.
                              if (GenExpense.AddNewExpens(loc_code, (double.Parse((Decimal.MinusOne * warranty_price).ToString())), ddl_warranty_type.SelectedItem.Text + " " + txt_serial.Text.Trim(), "N", "N"))
                              {
                                  lbl_Success.Text = "Operation Done Successfully !!! Expence Value = "+(Decimal.MinusOne * warranty_price).ToString(); lbl_Success.Visible = true;
                                  lbl_Error.Text = ""; lbl_Error.Visible = false;
                                  txt_serial.Text = string.Empty;
                                  // Clearing the serial and disabling the dropdown force a new
                                  // serial entry, which reloads the types before another submit.
                                  ddl_warranty_type.Enabled = false;
                              }
                              else
                              {
                                  lbl_Error.Text = "Error in Adding Expense !!!";
                                  lbl_Error.Visible = true; return;
                              }
                          }
                      }
                }
                else { lbl_Error.Text = "You Must Fill All Field !!!"; lbl_Error.Visible = true; return; }
            }
            catch (Exception s) { lbl_Error.Text = s.Message; lbl_Error.Visible = true; }
        }
        /// <summary>
        /// Loads all warranty types through a parameterless procedure call. The SQL_HELLPER error
        /// code is not checked.
        /// </summary>
        private DataSet GetWarrantyType()
        {
            try
            {
                int error = 0; ;
                DataSet dsWarranty = new DataSet();
                string qry = "spr_get_warranty_types";
                dsWarranty = SQL_HELLPER.Data_Set(ref error, qry, null, "showman");
                return dsWarranty;
            }
            catch (Exception ex) { throw ex; }
        }
        /// <summary>
        /// Loads the warranty types for one model. The dropdown binds these rows by stk_desc and
        /// stk_code.
        /// </summary>
        private DataSet GetWarrantyTypeByModel(string model_code)
        {
            try
            {
                int error = 0; ;
                SqlParameter [] param = new SqlParameter []{new SqlParameter("@model_code",model_code)};
                DataSet dsWarranty = new DataSet();
                string qry = "spr_get_warranty_type_by_model";
                dsWarranty = SQL_HELLPER.Data_Set(ref error, qry, param, "showman");
                return dsWarranty;
            }
            catch (Exception ex) { throw ex; }
        }
        /// <summary>
        /// The serial passes only if tbl_gen_warranty marks it "SO" and its invoice date is at most
        /// 4 days before today.
        /// </summary>
        private int CheckWarranty(string mobile_slno)
        {
            try
            {
                int error = 0;
                string qry = "select mobile_type from tbl_gen_warranty where mobile_slno = @mobile_slno";
                // sp_executesql receives the statement, the parameter declaration and the serial
                // value as three separate parameters.
                SqlParameter[] param = new SqlParameter[] { new SqlParameter("@stmt", qry), new SqlParameter("@params", "@mobile_slno varchar(8000)"), new SqlParameter("@mobile_slno", mobile_slno ?? "") };
                object mobile_type = SQL_HELLPER.Scalar(ref error, "sp_executesql", param, "showman");
                // Convert.ToString turns a missing row into "", so an unknown serial also returns
                // 2.
                if (Convert.ToString(mobile_type) != "SO") { return 2; }
                qry ="select trn_dt from tbl_sal_invoice_hdr where inv_no in (select inv_no from tbl_sal_invoice_det where mobile_slno = @mobile_slno)";
                    param = new SqlParameter[] { new SqlParameter("@stmt", qry), new SqlParameter("@params", "@mobile_slno varchar(8000)"), new SqlParameter("@mobile_slno", mobile_slno ?? "") };
                    object inv_dt = SQL_HELLPER.Scalar(ref error, "sp_executesql", param, "showman");
                    // Example: an invoice dated 5 days ago gives TotalDays 5, which is greater
                    // than 4, so the result is 3. When no invoice row exists, inv_dt is null and
                    // the exception reaches the click handler's message label.
                    if ((DateTime.Now.Date - DateTime.Parse(inv_dt.ToString())).TotalDays > 4) { return 3; }
                return 0; }
            catch (Exception ex) { throw ex; }
        }
        private int UpdateInsertCustomer(string custm_name, string custm_phone, string user_code)
        {
            try
            {
                int error = 0;
                SqlParameter[] param = new SqlParameter[4];
                param[0] = new SqlParameter("@custm_name", custm_name);
                param[1] = new SqlParameter("@phone1", custm_phone);
                param[2] = new SqlParameter("@custm_code", SqlDbType.Int);
                param[2].Direction = ParameterDirection.Output;
                param[3] = new SqlParameter("@user_code", user_code);
                SQL_HELLPER.Non_Query(ref error, "spr_Update_Insert_tbl_mst_customer_for_warranty24", param, "showman");

                // The output value is still readable here because clearing the command's parameter
                // collection leaves the caller's SqlParameter object intact.
                return int.Parse(param[2].Value.ToString());
            }
            catch (Exception ex) { throw ex; }
        }
        /// <summary>
        /// Links a customer to a serial and warranty stock code. It returns true only when the
        /// procedure reports at least one affected row.
        /// </summary>
        private bool InsertWarranty24Customer_UpdateGenWarranty(int custm_code, string serial, string warranty_stk_code)
        {
            try
            {
                int error = 0;
                SqlParameter[] param = new SqlParameter[3];
                param[0] = new SqlParameter("@custm_code", custm_code);
                param[1] = new SqlParameter("@mobile_slno", serial);
                param[2] = new SqlParameter("@warranty_stk_code", warranty_stk_code);
                int result = SQL_HELLPER.Non_Query(ref error, "spr_insert_tbl_warranty24_customers", param, "showman");
                // A -1 from Non_Query on failure also lands here and gives false.
                if (result > 0) { return true; }
                else { return false; }
            }
            catch (Exception ex) { throw ex; }
        }
        /// <summary>
        /// Updates the warranty record for the serial under the acting user. As above, true
        /// requires a positive affected-row count.
        /// </summary>
        private bool UpdateGenWarrantyForWarranty24(string user_code, string serial, string warranty_stk_code)
        {
            try
            {
                int error = 0;
                SqlParameter[] param = new SqlParameter[3];
                param[0] = new SqlParameter("@user_code", user_code);
                param[1] = new SqlParameter("@mobile_slno", serial);
                param[2] = new SqlParameter("@warranty_stk_code", warranty_stk_code);
                int result = SQL_HELLPER.Non_Query(ref error, "spr_Update_GetWarranty_For_Warranty24", param, "showman");
                if (result > 0) { return true; }
                else { return false; }
            }
            catch (Exception ex) { throw ex; }
        }
        /// <summary>
        /// Reads the warranty price for a stock code from a stored procedure.
        /// </summary>
        private Decimal GetWarrantyPrice(string stk_code)
        {
            try
            {
                int error = 0;
                SqlParameter[] param = new SqlParameter[1];
                param[0] = new SqlParameter("@stk_code", stk_code);
                object price = SQL_HELLPER.Scalar(ref error, "spr_get_warranty_price_by_stk", param, "showman");
                // A null result from Scalar makes price.ToString throw, and the click handler then
                // shows that exception's message.
                return Decimal.Parse(price.ToString());
            }
            catch (Exception ex) { throw ex; }
        }
        /// <summary>
        /// Returns the serial's model code, or "" when no row is found.
        /// </summary>
        private string GetModelCodeBySerial(string mobile_slno)
        {
            try
            {
                int error = 0;
                string qry = "select model_code from tbl_gen_warranty where mobile_slno = @mobile_slno";
                SqlParameter[] param = new SqlParameter[] { new SqlParameter("@stmt", qry), new SqlParameter("@params", "@mobile_slno varchar(8000)"), new SqlParameter("@mobile_slno", mobile_slno ?? "") };
                object model_code = SQL_HELLPER.Scalar(ref error, "sp_executesql", param, "showman");
                // A database NULL also becomes "", because DBNull converts to an empty string.
                return model_code == null ? "" : model_code.ToString();
            }
            catch (Exception ex) { throw ex; }
        }
        /// <summary>
        /// Rebinds the dropdown each time the serial changes, so only types for that serial's model
        /// are offered.
        /// </summary>
        protected void txt_serial_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (txt_serial.Text.Trim() != string.Empty)
                {
                    string model_code = GetModelCodeBySerial(txt_serial.Text.Trim());
                    if (model_code != "")
                    {
                        DataSet dsWarrantyType = new DataSet();
                        dsWarrantyType = GetWarrantyTypeByModel(model_code);
                        ddl_warranty_type.DataSource = dsWarrantyType;
                        ddl_warranty_type.DataTextField = "stk_desc";
                        ddl_warranty_type.DataValueField = "stk_code";
                        ddl_warranty_type.DataBind();
                        // The "Select" item with value "0" sits at index 0, which the submit check
                        // refuses.
                        ddl_warranty_type.Items.Insert(0, new ListItem("Select", "0"));
                        ddl_warranty_type.Enabled = true;
                    }
                    else
                    {
                        lbl_Error.Text = "Error in Model Code !!!"; lbl_Error.Visible = true;
                    }
                }
                else
                {
                    lbl_Error.Text = "You Must Fill Serial Field !!!"; lbl_Error.Visible = true;
                }
            }
            catch (Exception s) { lbl_Error.Text = s.Message; lbl_Error.Visible = true; }
        }
         
    }
}
