/*
 * Runs a counter form where a user enters a customer phone number, picks a subscription stock item
 * and an amount, reviews a spelled-out summary, then stores a payment request and opens a
 * printable receipt. Page_Load decrypts the location and user codes from the query string on every
 * request. On the first load it also blocks input after a configured hour and fills the stock
 * list. Choosing one of two fixed stock codes switches the amount input from free text to a list
 * of preset range1 values, whose total with an added range2 comes from GetRange2. Confirm and
 * submit form a two-step flow: confirm validates, shows the summary and swaps its button for
 * submit, while submit validates again, rejects a phone that already has a request, saves the
 * customer and the request, then resets the form. All data access goes through SQL_HELLPER with
 * the "showman" connection name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data;
using ZENVATRA_Components;
using NumberToWord;

namespace DorviRa
{
    /// <summary>
    /// Code-behind for the payment entry form; the protected control fields match the control IDs
    /// in the page markup.
    /// </summary>
    public class CentralEPayment : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Label lbl_Error;
        protected System.Web.UI.WebControls.Label lbl_Success;
        protected System.Web.UI.WebControls.TextBox txt_cstm_phone;
        protected System.Web.UI.WebControls.DropDownList ddl_stk_unit;
        protected System.Web.UI.WebControls.TextBox txt_qty;
        protected System.Web.UI.WebControls.DropDownList ddl_qty;
        protected System.Web.UI.HtmlControls.HtmlTableRow tr_total_qty;
        protected System.Web.UI.WebControls.TextBox txt_total_qty;
        protected System.Web.UI.WebControls.CheckBox cb_urgent;
        protected System.Web.UI.WebControls.CheckBox cb_feed;
        protected System.Web.UI.WebControls.Label lbl_result;
        protected System.Web.UI.WebControls.Label lbl_offer;
        protected System.Web.UI.WebControls.Label lbl_warning;
        protected System.Web.UI.WebControls.Button btn_confirm;
        protected System.Web.UI.WebControls.Button btn_submit;
        protected System.Web.UI.WebControls.Button btn_clear;

        /// <summary>
        /// Decrypted location code, set in Page_Load on every request because ASP.NET builds a new
        /// page instance for each postback; it is passed to the request insert and to the
        /// request-id lookup.
        /// </summary>
        private string loc_code;
        /// <summary>
        /// Decrypted user code with the same lifetime as loc_code; it is also recorded with the
        /// customer row and the request.
        /// </summary>
        private string user_code;
        #region Page_Load
        /// <summary>
        /// 1-This function is used to perform any initializations for the page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                // Every request starts by clearing and hiding both message labels and restoring
                // the danger style, so a message from an earlier postback never lingers.
                lbl_Error.Text = "";
                lbl_Success.Text = "";
                lbl_Error.Visible = false;
                lbl_Success.Visible = false;
                lbl_Error.CssClass = "alert alert-danger";
                ClsEncryption decEncode = new ClsEncryption();
                if (Request.QueryString["loc_code"] != null && Request.QueryString["user_code"] != null)
                {
                    // QueryString values arrive already URL-decoded, so each one is encoded again
                    // and its %3d and %2f escapes are turned back into = and / before being passed
                    // to Decrypt.
                    string myencLocCode = Server.UrlEncode(Request.QueryString["loc_code"]).Replace("%3d", "=").Replace("%2f", "/");
                    string myencUserCode = Server.UrlEncode(Request.QueryString["user_code"]).Replace("%3d", "=").Replace("%2f", "/");
                    loc_code = decEncode.Decrypt(myencLocCode);
                    user_code = decEncode.Decrypt(myencUserCode);
                }
                else 
                {
                    // Without both codes the page cannot record where or by whom a request is
                    // made, so the inputs are disabled and the rest of Page_Load is skipped.
                    lbl_Error.Text = "يوجد خطأ بيوزر الصالة ولوكيشن الصالة";
                    lbl_Error.Visible = true;
                    btn_confirm.Enabled = false;
                    btn_clear.Enabled = false;
                    txt_cstm_phone.Enabled = false;
                    ddl_stk_unit.Enabled = false;
                    txt_qty.Enabled = false;
                    cb_urgent.Enabled = false;
                    cb_feed.Enabled = false;
                    return;
                }
                // First-load-only setup; on postbacks the stock dropdown keeps its bound items
                // through view state.
                if (!IsPostBack)
                {
                    txt_cstm_phone.Focus();
                    // The cutoff is stored as text and must parse as an integer hour. Only the
                    // hour of the server clock is compared, so a stored 20 blocks sending from
                    // 20:00 until midnight.
                    int offTime = int.Parse(CheckOffTime());
                    if (DateTime.Now.Hour >= offTime)
                    {
                        lbl_Error.Text = "لا تستطيع ارسال الطلبات الآن";
                        lbl_Error.Visible = true;
                        btn_submit.Enabled = false;
                        // Returning here also leaves the stock list unbound, so no request can be
                        // prepared until a later first load that falls before the cutoff.
                        return;
                    }
                    ddl_stk_unit.DataSource = GetUnitsStocks();
                    ddl_stk_unit.DataTextField = "stk_desc";
                    ddl_stk_unit.DataValueField = "stk_code";
                    ddl_stk_unit.DataBind();
                    // Every handler reads the placeholder at index 0 as "no stock chosen" by
                    // testing SelectedIndex != 0.
                    ddl_stk_unit.Items.Insert(0, "اختر");
                }
            }
            catch (Exception ex)
            {

                lbl_Error.Text = ex.Message;
                lbl_Error.Visible = true;
            }
        }

        #endregion

        #region ddl_stk_unit_SelectedIndexChanged
        /// <summary>
        /// Loads the amount choices for the selected subscription
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ddl_stk_unit_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                lbl_Error.Text = "";
                lbl_Success.Text = "";
                lbl_Error.Visible = false;
                lbl_Success.Visible = false;
                lbl_Error.CssClass = "alert alert-danger";
                // Only these two stock codes use preset amounts. For them the amount comes from a
                // list of range1 values, and the required attribute moves to that dropdown. Every
                // other code takes a typed amount, and its total row is hidden and cleared.
                if (ddl_stk_unit.SelectedValue == "SYR3ABBILI1" || ddl_stk_unit.SelectedValue == "MTN3ABBILI1")
                {
                    ddl_qty.DataSource = GetRangesByStock(ddl_stk_unit.SelectedValue);
                    ddl_qty.DataTextField = "range1";
                    ddl_qty.DataValueField = "range1";
                    ddl_qty.DataBind();
                    ddl_qty.Items.Insert(0, "Select");
                    ddl_qty.Attributes.Add("required", "required");
                    ddl_qty.Visible = true;
                    txt_qty.Visible = false;
                    txt_qty.Attributes.Remove("required");
                }
                else 
                {
                    ddl_qty.Visible = false;
                    ddl_qty.Attributes.Remove("required");
                    txt_qty.Visible = true;
                    txt_qty.Attributes.Add("required", "required");
                    txt_total_qty.Text = "";
                    tr_total_qty.Visible = false;
                }
            }
            catch (Exception ex)
            {
                lbl_Error.Text = ex.Message;
                lbl_Error.Visible = true;
            }
        }

        #endregion

        #region ddl_qty_SelectedIndexChanged
        /// <summary>
        /// Shows the total amount for the selected value
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ddl_qty_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                lbl_Error.Text = "";
                lbl_Success.Text = "";
                lbl_Error.Visible = false;
                lbl_Success.Visible = false;
                lbl_Error.CssClass = "alert alert-danger";
                // Index 0 is the "Select" placeholder. Any real range1 value is turned into its
                // total through GetRange2; for example, picking 1000 where range2 is 50 shows
                // 1050.
                if (ddl_qty.SelectedIndex != 0)
                {
                    int range2 = GetRange2(ddl_stk_unit.SelectedValue, int.Parse(ddl_qty.SelectedValue));
                    txt_total_qty.Text = range2.ToString();
                    tr_total_qty.Visible = true;
                }
                else
                {
                    txt_total_qty.Text = string.Empty;
                    tr_total_qty.Visible = false;
                }
            }
            catch (Exception ex)
            {
                lbl_Error.Text = ex.Message;
                lbl_Error.Visible = true;
            }
        }

        #endregion

        #region txt_cstm_phone_TextChanged
        /// <summary>
        /// Loads the customer's last payment request
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void txt_cstm_phone_TextChanged(object sender, EventArgs e)
        {
            try
            {
                lbl_Error.Text = "";
                lbl_Success.Text = "";
                lbl_Error.Visible = false;
                lbl_Success.Visible = false;
                lbl_Error.CssClass = "alert alert-danger";
                // Prefills the form from the phone's most recent request when one exists, so a
                // repeat payment needs only confirmation.
                if (txt_cstm_phone.Text != string.Empty)
                {
                    DataSet ds = new DataSet();
                    ds = GetPrevUnitsRequest(txt_cstm_phone.Text.Trim());
                    // Only the first row of the first table is used.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // If the stored stock code is not among the list items, assigning
                        // SelectedValue throws, and the catch shows the exception message.
                        ddl_stk_unit.SelectedValue = ds.Tables[0].Rows[0]["stk_code"].ToString();
                        if (ddl_stk_unit.SelectedValue == "SYR3ABBILI1" || ddl_stk_unit.SelectedValue == "MTN3ABBILI1")
                        {
                            ddl_qty.DataSource = GetRangesByStock(ddl_stk_unit.SelectedValue);
                            ddl_qty.DataTextField = "range1";
                            ddl_qty.DataValueField = "range1";
                            ddl_qty.DataBind();
                            ddl_qty.Items.Insert(0, "Select");
                            // For the ranged stock codes, the stored qty is the range1 value that
                            // submit saved, so it matches a dropdown item and the total below is
                            // rebuilt from it.
                            ddl_qty.SelectedValue = ds.Tables[0].Rows[0]["qty"].ToString();
                            ddl_qty.Visible = true;
                            txt_qty.Visible = false;

                            if (ddl_qty.SelectedIndex != 0)
                            {
                                int range2 = GetRange2(ddl_stk_unit.SelectedValue, int.Parse(ddl_qty.SelectedValue));
                                txt_total_qty.Text = range2.ToString();
                                tr_total_qty.Visible = true;
                            }
                            else
                            {
                                txt_total_qty.Text = string.Empty;
                                tr_total_qty.Visible = false;
                            }
                        }
                        else
                        {
                            ddl_qty.Visible = false;
                            txt_qty.Visible = true;
                            txt_qty.Text = ds.Tables[0].Rows[0]["qty"].ToString();
                            txt_total_qty.Text = string.Empty;
                            tr_total_qty.Visible = false;
                        }
                        // A notice in the error label, switched to the warning style, tells the
                        // user that the fields came from the previous payment.
                        lbl_Error.Text = "آخر عملية دفع...";
                        lbl_Error.CssClass = "alert alert-warning";
                        lbl_Error.Visible = true;
                    }
                    else
                    {
                        // With no previous request, the stock and amount inputs are reset so
                        // values shown for another phone are not carried over.
                        ddl_stk_unit.SelectedIndex = 0;
                        txt_qty.Text = "";
                        txt_qty.Visible = true;
                        ddl_qty.Visible = false;
                        txt_total_qty.Text = "";
                        tr_total_qty.Visible = false;
                    }
                }
                else 
                {
                    // The phone was emptied, so nothing is looked up and the user is asked to
                    // enter it.
                    lbl_Error.Text = "يجب كتابة رقم الهاتف";
                    lbl_Error.Visible = true;
                }
            }
            catch (Exception ex)
            {
                lbl_Error.Text = ex.Message;
                lbl_Error.Visible = true;
            }
        }

        #endregion

        #region btn_confirm_Click
        /// <summary>
        /// Shows the payment summary for confirmation
        /// </summary>
        protected void btn_confirm_Click(object sender, EventArgs e)
        {
            try
            {
                // Both a phone and a real stock item (not the index 0 placeholder) are required
                // before any other check.
                if (txt_cstm_phone.Text != string.Empty && ddl_stk_unit.SelectedIndex != 0)
                {
                    // The phone must start with 0 and be at least 9 characters long after
                    // trimming: "0991234567" passes, while "991234567" and "09912" fail.
                    // StartsWith looks at the untrimmed text, so a leading space also fails.
                    if (!txt_cstm_phone.Text.StartsWith("0") || txt_cstm_phone.Text.Trim().Length < 9)
                    {
                        lbl_Error.Text = "يوجد خطأ برقم الهاتف";
                        lbl_Error.Visible = true;
                        return;
                    }
                    string strQty = string.Empty;
                    // For ranged stocks the summary uses the total in txt_total_qty (range1 plus
                    // range2), whereas submit later stores the plain range1 value.
                    if (ddl_qty.Visible && ddl_qty.SelectedIndex != 0)
                    {
                        strQty = txt_total_qty.Text;
                    }
                    else if (txt_qty.Visible && txt_qty.Text != string.Empty)
                    {
                        strQty = txt_qty.Text;
                    }
                    else 
                    {
                        lbl_Error.Text = "يجب ادخال القيمة";
                        lbl_Error.Visible = true;
                        return;
                    }

                    // The existing-request check runs here as well as in submit, so the user is
                    // told before reaching the summary.
                    if (CheckCustomer(txt_cstm_phone.Text.Trim()))
                    {
                        lbl_Error.Text = "هذا الزبون قام بتقديم طلب اليوم، لا يمكن تقديم أكثر من طلب لنفس رقم الهاتف";
                        lbl_Error.Visible = true;
                        return;
                    }

                    List<NumberToWord.CurrencyInfo> currencies = new List<NumberToWord.CurrencyInfo>();
                    currencies.Add(new NumberToWord.CurrencyInfo(NumberToWord.CurrencyInfo.Currencies.Syria));
                    // The amount must convert to decimal. It is then spelled out in Arabic words
                    // using the Syria currency info from NumberToWord.
                    NumberToWord.ToWord toWord = new NumberToWord.ToWord(Convert.ToDecimal(strQty), currencies[0]);
                    string strQtyText = toWord.ConvertToArabic();
                    lbl_result.Text = "تسديد لاشتراك (" + ddl_stk_unit.SelectedItem.Text + ") مبلغ وقدره " + strQtyText + " إلى الرقم (" + txt_cstm_phone.Text + ")";
                    lbl_result.Visible = true;
                    lbl_warning.Visible = true;
                    lbl_offer.Visible = true;
                    // Swapping the buttons enforces the two-step flow: submit becomes reachable
                    // only after a confirm that passed every check.
                    btn_submit.Visible = true;
                    btn_confirm.Visible = false;
                }
                else
                {

                    lbl_Error.Text = "All Fields must be Filled in !!!";
                    lbl_Error.Visible = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region btn_submit_Click
        /// <summary>
        /// This function is to insert into database
        /// </summary>
        protected void btn_submit_Click(object sender, EventArgs e)
        {
            lbl_Error.Text = "";
            lbl_Success.Text = "";
            lbl_Error.Visible = false;
            lbl_Success.Visible = false;
            lbl_Error.CssClass = "alert alert-danger";
            try
            {
                // Every check from btn_confirm_Click is repeated because the fields can still be
                // edited between confirm and submit.
                if (txt_cstm_phone.Text != string.Empty && ddl_stk_unit.SelectedIndex != 0)
                {
                    if (!txt_cstm_phone.Text.StartsWith("0") || txt_cstm_phone.Text.Trim().Length < 9)
                    {
                        lbl_Error.Text = "يوجد خطأ برقم الهاتف";
                        lbl_Error.Visible = true;
                        return;
                    }
                    int cust_code;
                    string strQty = string.Empty;
                    // For ranged stocks the stored amount is the selected range1 value, not the
                    // total; the receipt page rebuilds the total with GetRange2.
                    if (ddl_qty.Visible && ddl_qty.SelectedIndex != 0)
                    {
                        strQty = ddl_qty.SelectedValue;
                    }
                    else if (txt_qty.Visible && txt_qty.Text != string.Empty)
                    {
                        strQty = txt_qty.Text;
                    }
                    else 
                    {
                        lbl_Error.Text = "يجب ادخال القيمة";
                        lbl_Error.Visible = true;
                        return;
                    }

                    // Both checkbox flags are sent to the insert procedure as "Y" or "N" strings.
                    string isUrgent = string.Empty;
                    if (cb_urgent.Checked)
                    {
                        isUrgent = "Y";
                    }
                    else 
                    {
                        isUrgent = "N";
                    }

                    string isFeed = string.Empty;
                    if (cb_feed.Checked)
                    {
                        isFeed = "Y";
                    }
                    else
                    {
                        isFeed = "N";
                    }

                    // This is checked again right before inserting, so a request saved for this
                    // phone since confirm is still rejected.
                    if (CheckCustomer(txt_cstm_phone.Text.Trim()))
                    {
                        lbl_Error.Text = "There is a Request For Customer Today !!!";
                        lbl_Error.Visible = true;
                        return;
                    }
                    // The customer row is inserted or updated under a fixed name and keyed by
                    // phone. A result of 0 means no rows were reported affected, and no request is
                    // added.
                    cust_code = InsertUpdateCustomer("Customer GSM ADSL", txt_cstm_phone.Text.Trim(), user_code);
                    if (cust_code != 0)
                    {
                        // int.Parse needs a whole number, so typed text such as "12.5" throws
                        // here, and the catch shows the message.
                        if (AddSalesUnitRequest(cust_code, ddl_stk_unit.SelectedValue, int.Parse(strQty), loc_code, user_code,isUrgent,isFeed))
                        {
                            // The new request's id is not returned by the insert. It is read back
                            // as the highest request id for this location and user, then used for
                            // the notes lookup and the receipt link.
                            int req_id = GetMaxReqIDByLocCode(loc_code, user_code);
                            string notes = GetRequestNotes(req_id);
                            // The stored notes are searched for a fixed Arabic word to choose
                            // between the two success messages.
                            if (notes.Contains("مبروك"))
                            {
                                lbl_Success.Text = "تمت عملية ارسال الطلب بنجاح...مبروك فاتورتك هالمرة علينا";
                            }
                            else 
                            {
                                lbl_Success.Text = "تمت عملية ارسال الطلب بنجاح...حظاً أوفر في المرات القادمة";
                            }
                            lbl_Success.Visible = true;
                            lbl_Error.Text = "";
                            lbl_Error.Visible = false;
                            // The form returns to the same state btn_clear_Click produces, so the
                            // next customer starts empty.
                            txt_cstm_phone.Text = string.Empty;
                            txt_qty.Text = string.Empty;
                            txt_qty.Visible = true;
                            ddl_stk_unit.SelectedIndex = 0;
                            ddl_qty.Visible = false;
                            txt_total_qty.Text = "";
                            tr_total_qty.Visible = false;
                            cb_feed.Checked = false;
                            cb_urgent.Checked = false;
                            btn_submit.Visible = false;
                            btn_confirm.Visible = true;
                            lbl_result.Text = "";
                            lbl_result.Visible = false;
                            lbl_warning.Visible = false;
                            lbl_offer.Visible = false;

                            // A script block is written straight into the response. Once the page
                            // renders, the browser opens CentralEPaymentPrint.aspx for this
                            // request id in a separate window.
                            System.Text.StringBuilder stb = new System.Text.StringBuilder();
                            stb.Append("<script language='javascript'>");
                            stb.Append("var printWin=window.open('CentralEPaymentPrint.aspx?pid=" + req_id + "','وصل قبض طلب تسديد', 'width=800,height=600,scrollbars=yes,Menubar=no,resizable=no,top=50,left=50,status=no,titlebar=no,toolbar=no');");
                            stb.Append("</script>");
                            Response.Write(stb.ToString());
                        }
                        else 
                        {
                            lbl_Error.Text = "حدث خطأ في ارسال الطلب";
                            lbl_Error.Visible = true;
                            return;
                        }
                    }
                    else 
                    {
                        lbl_Error.Text = "حدث خطأ باضافة الزبون";
                        lbl_Error.Visible = true;
                        return;
                    }
                }
                else 
                {
                    lbl_Error.Text = "يجب تعبئة كافة الحقول";
                    lbl_Error.Visible = true;
                }

            }
            catch (Exception ex)
            {
                
                lbl_Error.Text= ex.Message;
                lbl_Error.Visible= true;
            }
        }

        #endregion

        #region btn_clear_Click
        /// <summary>
        /// Clears the form
        /// </summary>
        protected void btn_clear_Click(object sender, EventArgs e)
        {
            // Restores the initial state: empty inputs, free-text amount, summary hidden and the
            // confirm button shown instead of submit.
            lbl_Error.Text = "";
            lbl_Success.Text = "";
            lbl_Error.Visible = false;
            lbl_Success.Visible = false;
            lbl_Error.CssClass = "alert alert-danger";
            txt_cstm_phone.Text = string.Empty;
            ddl_stk_unit.SelectedIndex = 0;
            txt_qty.Text = string.Empty;
            txt_qty.Visible = true;
            ddl_qty.Visible = false;
            txt_total_qty.Text = "";
            tr_total_qty.Visible = false;
            cb_feed.Checked = false;
            cb_urgent.Checked = false;
            btn_submit.Visible = false;
            btn_confirm.Visible = true;
            lbl_result.Text = "";
            lbl_result.Visible = false;
            lbl_warning.Visible = false;
            lbl_offer.Visible = false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the cutoff hour as the description of the 'adslofftime' row in tbl_mst_ranges. It
        /// is returned as text, and Page_Load parses it.
        /// </summary>
        private string CheckOffTime()
        {
            try
            {
                int Out = 0;
                string myGridSQL = @"select description from tbl_mst_ranges where type_code='adslofftime'";
                return SQL_HELLPER.Scalar(ref Out, myGridSQL, null, "showman").ToString();
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// Loads the stock list from a stored procedure; its table must carry the stk_desc and
        /// stk_code columns that Page_Load binds.
        /// </summary>
        private DataSet GetUnitsStocks()
        {
            try
            {
                int Out = 0;
                return SQL_HELLPER.Data_Set(ref Out, "spr_GetUnitsStocksAr", null, "showman");
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// Returns the preset amounts for a stock code, ordered by range1. Single quotes in the
        /// code are doubled before it is placed inside the SQL string literal.
        /// </summary>
        private DataSet GetRangesByStock(string stk_code)
        {
            try
            {
                int Out = 0;
                string safeStkCode = (stk_code ?? string.Empty).Replace("'", "''");
                string myGridSQL = @"select range1 from tbl_mst_ranges where type_code = '" + safeStkCode + "' order by range1";
                return SQL_HELLPER.Data_Set(ref Out, myGridSQL, null, "showman");
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// Returns qty plus a range2 addition from tbl_mst_ranges for the given stock code; both
        /// the dropdown handlers and the prefill path use it to show the total.
        /// </summary>
        private int GetRange2(string stk_code, int qty)
        {
            try
            {
                int Out = 0;
                int range2;
                string myGridSQL = "";
                string safeStkCode = (stk_code ?? string.Empty).Replace("'", "''");

                // get the range2 type
                myGridSQL = "select isnull(given_value,2) from tbl_mst_ranges where type_code ='" + safeStkCode + "' and description = 'ABBILI'";
                // The given_value of the stock's 'ABBILI' row picks the lookup mode. When the call
                // returns null, or the column is null, the mode is 2.
                object res = SQL_HELLPER.Scalar(ref Out, myGridSQL, null, "showman");
                int type;
                if (res == null)
                {
                    type = 2;
                }
                else
                {
                    type = int.Parse(res.ToString());
                }

                // Any nonzero mode takes range2 from the row whose range1 equals qty, so each
                // preset amount has its own addition. Mode 0 takes range2 from a row of the stock
                // code whatever its range1, which gives one addition for every amount.
                if (type != 0)
                {
                    myGridSQL = "select isnull(range2,0) from tbl_mst_ranges where type_code = '" + safeStkCode + "' and range1 = '" + qty.ToString() + "'";
                    res = SQL_HELLPER.Scalar(ref Out, myGridSQL, null, "showman");
                    if (res == null)
                    {
                        range2 = 0;
                    }
                    else
                    {
                        range2 = int.Parse(res.ToString());
                    }
                }
                else
                {
                    myGridSQL = "select isnull(range2,0) from tbl_mst_ranges where type_code ='" + safeStkCode + "'";
                    res = SQL_HELLPER.Scalar(ref Out, myGridSQL, null, "showman");
                    if (res == null)
                    {
                        range2 = 0;
                    }
                    else
                    {
                        range2 = int.Parse(res.ToString());
                    }
                }
                // For example, qty 1000 with range2 50 returns 1050. When the lookup returns null,
                // range2 is 0 and qty comes back unchanged.
                return (qty + range2);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Fetches the phone's previous request; txt_cstm_phone_TextChanged reads stk_code and qty
        /// from its first row.
        /// </summary>
        private DataSet GetPrevUnitsRequest(string phone)
        {
            try
            {
                int Out = 0;
                SqlParameter[] parameters = new SqlParameter[]
                {
                    new SqlParameter("@phone",phone)
                };
                return SQL_HELLPER.Data_Set(ref Out, "spr_get_prev_sal_units_request", parameters, "showman");
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// Returns true when the procedure's scalar count is above 0, which both buttons treat as
        /// the phone already having a request that day.
        /// </summary>
        private bool CheckCustomer(string phone)
        {
            try
            {
                int Out = 0;
                SqlParameter[] parameters = new SqlParameter[]
                {
                    new SqlParameter("@phone",phone)
                };
                object obj = SQL_HELLPER.Scalar(ref Out, "spr_check_customer_unit", parameters, "showman");
                if (int.Parse(obj.ToString()) > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        private int InsertUpdateCustomer(string custm_name, string phone, string user_code)
        {
            try
            {
                int Out = 0;
                SqlParameter[] parameters = new SqlParameter[]
                {
                    new SqlParameter("@custm_name",custm_name),
                    new SqlParameter("@phone1",phone),
                    new SqlParameter("@custm_code",System.Data.SqlDbType.Int),
                    new SqlParameter("@user_code",user_code)
                };
                parameters[2].Direction = System.Data.ParameterDirection.Output;
                if (SQL_HELLPER.Non_Query(ref Out, "spr_Update_Insert_tbl_mst_customer_CentralPayment", parameters, "showman") > 0)
                {
                    return int.Parse(parameters[2].Value.ToString());
                }
                return 0;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// Passes the request fields to the insert procedure and returns true only when Non_Query
        /// reports more than 0 affected rows.
        /// </summary>
        private bool AddSalesUnitRequest(int custm_code, string stk_code, int qty, string loc_code, string user_code, string isUrgent, string isFeed)
        {
            try
            {
                int Out = 0;
                SqlParameter[] parameters = new SqlParameter[]
                {
                    new SqlParameter("@custm_code",custm_code),
                    new SqlParameter("@stk_code",stk_code),
                    new SqlParameter("@qty",qty),
                    new SqlParameter("@loc_code",loc_code),
                    new SqlParameter("@user_code",user_code),
                    new SqlParameter("@isUrgent",isUrgent),
                    new SqlParameter("@isFeed",isFeed)
                };
                if (SQL_HELLPER.Non_Query(ref Out, "spr_Insert_Sales_Unit_Request_New", parameters, "showman") > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// Parses the procedure's scalar result as the request id; a non-numeric result throws to
        /// the caller.
        /// </summary>
        private int GetMaxReqIDByLocCode(string loc_code, string user_code)
        {
            try
            {
                int Out = 0;
                SqlParameter[] parameters = new SqlParameter[]
                {
                    new SqlParameter("@loc_code",loc_code),
                    new SqlParameter("@user_code",user_code)
                };
                object obj = SQL_HELLPER.Scalar(ref Out, "spr_GetMAXRequestIDByLocCode", parameters, "showman");
                return int.Parse(obj.ToString());
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// Returns a request's notes as text; btn_submit_Click only checks it for a marker word.
        /// </summary>
        private string GetRequestNotes(int req_id)
        {
            try
            {
                int Out = 0;
                SqlParameter[] parameters = new SqlParameter[]
                {
                    new SqlParameter("@req_id",req_id)
                };
                object obj = SQL_HELLPER.Scalar(ref Out, "spr_GetRequestNotesByID", parameters, "showman");
                return obj.ToString();
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        #endregion

    }
}
