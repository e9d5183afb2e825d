/*
 * Sells a blank coupon. The page checks that the serial number exists and is still marked "blanc"
 * and that the amount is in range, then updates the coupon row to sold with the customer, the
 * selling user and the location. Page_Load decrypts the location and user codes from the query
 * string into fields on every request. The click handler, which ASP.NET runs after Page_Load,
 * writes those fields into the sale. If either query value is absent, the inputs and buttons are
 * disabled. Errors are caught and shown in lbl_Error rather than thrown.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace DorviRa
{
    public partial class CouponInvoice : System.Web.UI.Page
    {
        /// <summary>
        /// Set by Page_Load on every request, because page instances do not keep fields between
        /// postbacks. Stays null when the query string lacks the codes.
        /// </summary>
        private string loc_code;
        private string user_code;

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // The labels are reset first so that a message from an earlier postback does not
                // linger.
                lbl_Error.Text = "";
                lbl_Success.Text = "";

                lbl_Error.Visible = false;
                lbl_Success.Visible = false;
                // Both codes arrive encrypted in the query string. A Decrypt failure lands in the
                // catch, which disables submit.
                Encryption.ClsEncrypter crypt = new Encryption.ClsEncrypter();
                if (Request.QueryString["loc_code"] != null && Request.QueryString["user_code"] != null)
                {
                    loc_code = crypt.Decrypt(Request.QueryString["loc_code"]);
                    user_code = crypt.Decrypt(Request.QueryString["user_code"]);
                }
                else
                {
                    lbl_Error.Text = "Invalid Location Code Or User Code !!!";
                    lbl_Error.Visible = true;

                    txt_co_am.Enabled = false;
                    txt_co_sl.Enabled = false;
                    txt_co_cstname.Enabled = false;
                    txt_co_cstphone.Enabled = false;
                    cb_co_gift.Enabled = false;
                    btn_clear.Enabled = false;
                    btn_submit.Enabled = false;
                }
            }
            catch (Exception exc)
            {
                lbl_Error.Text = exc.Message;
                lbl_Error.Visible = true;
                btn_submit.Enabled = false;
            }
        }

        /// <summary>
        /// Doubles single quotes before a value is placed inside a quoted SQL literal. Null yields
        /// an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        protected void btn_submit_Click(object sender, EventArgs e)
        {
            try
            {
                int status = 0;
                DataSet ds = new DataSet();

                // The serial is trimmed both here and in the UPDATE, so both statements match the
                // same coupon.
                string sql = "SELECT * FROM tbl_sal_coupon WHERE coupon_slno = '" + SqlText(txt_co_sl.Text.Trim()) + "'";

                ds = SQL_HELLPER.Data_Set(ref status, sql, db: "showman");

                // A missing serial gives zero rows. If the data set has no table, this access
                // throws and the catch shows the message.
                if (ds.Tables[0].Rows.Count == 0)
                {
                    lbl_Error.Text = "coupon serial number does not exist !!!";
                    lbl_Error.Visible = true;
                }
                else if( ds.Tables[0].Rows[0]["status"].ToString().Trim() != "blanc" )
                {
                    lbl_Error.Text = "coupon is already sold !!!";
                    lbl_Error.Visible = true;
                }
                else  // Update the coupon to be sold 
                {
                    // first check if the amount is valid
                    if (int.Parse(txt_co_am.Text) > 100000)
                    {
                        // The amount must be a whole number from 1000 to 100000 inclusive: 100000
                        // passes, while 100001 and 999 are refused. Non-numeric text makes
                        // int.Parse throw, and the catch shows its message.
                        lbl_Error.Text = "Maximum Amount is 100000 sp !!!";
                        lbl_Error.Visible = true;
                    }
                    else if (int.Parse(txt_co_am.Text) < 1000)
                    {
                        lbl_Error.Text = "Minimum Amount is 1000 sp !!!";
                        lbl_Error.Visible = true;
                    }
                    else {
                        // The amount goes into the UPDATE unquoted because it has already parsed
                        // as an integer above, while text fields pass through SqlText.
                        // valid_end_dt is set to one month after the moment of sale.
                        string sql2 = "";
                        sql2 += " Update tbl_sal_coupon SET ";
                        sql2 += " coupon_amount = " + txt_co_am.Text.Trim() + ",";
                        sql2 += " status = 'sold' ,";
                        sql2 += " sold_dt = getdate() ,";
                        sql2 += " valid_end_dt = DATEADD(mm, 1, getdate()) ,";
                        sql2 += " sold_custm_name = '" + SqlText(txt_co_cstname.Text.Trim()) + "' ,";
                        sql2 += " sold_custm_phone = '" + SqlText(txt_co_cstphone.Text.Trim()) + "' ,";
                        sql2 += " sold_by = '" + SqlText(user_code) + "' ,";
                        sql2 += " sold_loc_code = '" + SqlText(loc_code) + "' ";
                        // Gift is written only when the box is checked; otherwise the column keeps
                        // its existing value.
                        if (cb_co_gift.Checked)
                        {
                            sql2 += ", Gift = 'Y' ";
                        }

                        // Only a coupon still blank is sold, so of two sales of one coupon only the first updates it.
                        sql2 += " WHERE coupon_slno = '" + SqlText(txt_co_sl.Text.Trim()) + "' AND status = 'blanc'";

                        int u_status = 0;

                        // The return value is taken as the number of rows updated. 1 means this
                        // request sold the coupon. 0 means no row matched the serial with a status
                        // still blank.
                        u_status = SQL_HELLPER.Non_Query(ref status, sql2, null, db: "showman");

                        if (u_status == 1)
                        {
                            lbl_Success.Text = "Coupon Sale Done Successfuly";
                            lbl_Success.Visible = true;
                            lbl_Error.Text = "";
                            lbl_Error.Visible = false;
                            // Inputs are cleared only on success, so a failed sale can be
                            // corrected and resubmitted.
                            txt_co_sl.Text = string.Empty;
                            txt_co_am.Text = string.Empty;
                            txt_co_cstname.Text = string.Empty;
                            txt_co_cstphone.Text = string.Empty;
                            cb_co_gift.Checked = false;
                        }
                        else
                        {
                            lbl_Error.Text = "Coupon Sale Failed";
                            lbl_Error.Visible = true;
                        }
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
        /// Resets the messages and inputs. The decrypted codes are left untouched because they come
        /// from the query string.
        /// </summary>
        protected void btn_clear_Click(object sender, EventArgs e)
        {
            lbl_Error.Text = "";
            lbl_Success.Text = "";

            lbl_Error.Visible = false;
            lbl_Success.Visible = false;
            txt_co_sl.Text = string.Empty;
            txt_co_am.Text = string.Empty;
            txt_co_cstname.Text = string.Empty;
            txt_co_cstphone.Text = string.Empty;
            cb_co_gift.Checked = false;
        }
    }
}
