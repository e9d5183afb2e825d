/*
 * Renders a printable receipt for one stored payment request, identified by the pid query value
 * that the entry page passes after a submit. Page_Load loads the request and rebuilds the paid
 * total for the two ranged stock codes through its own GetRange2. It then spells the amount out in
 * Arabic, fills the receipt labels and binds a showroom grid. A missing pid or an unknown request
 * leaves the labels empty, and parse or data errors appear in lbl_Error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data;

namespace DorviRa
{
    public class CentralEPaymentPrint : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Panel printPanel;
        protected System.Web.UI.WebControls.Label lbl_location_name;
        protected System.Web.UI.WebControls.Label lbl_Error;
        protected System.Web.UI.WebControls.Label lbl_qty_value;
        protected System.Web.UI.WebControls.Label lbl_qty_text;
        protected System.Web.UI.WebControls.Label lbl_stk_desc;
        protected System.Web.UI.WebControls.Label lbl_phone;
        protected System.Web.UI.WebControls.Label lbl_process_id;
        protected System.Web.UI.WebControls.Label lbl_process_date;
        protected System.Web.UI.WebControls.DataGrid gridViewShowrooms;

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Without a pid nothing is loaded and the receipt renders blank.
                if (Request.QueryString["pid"] != null)
                {
                    DataSet ds = new DataSet();
                    // pid must parse as an integer; a non-numeric value throws, and the catch
                    // shows the message.
                    ds = GetRequestInfo(int.Parse(Request.QueryString["pid"]));
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        lbl_location_name.Text = ds.Tables[0].Rows[0]["loc_name"].ToString();
                        string stk_code = ds.Tables[0].Rows[0]["stk_code"].ToString();
                        string stk_desc = ds.Tables[0].Rows[0]["stk_desc"].ToString();
                        string qty = ds.Tables[0].Rows[0]["qty"].ToString();
                        string phone = ds.Tables[0].Rows[0]["phone"].ToString();
                        // The creation time is reformatted as hour:minute:second followed by
                        // day-month-year.
                        string created_dt = DateTime.Parse(ds.Tables[0].Rows[0]["created_dt"].ToString()).ToString("HH:mm:ss dd-MM-yyyy");

                        // For these two codes the stored qty is the bare range1 value, so the
                        // received amount is recomputed the same way as the entry form's summary
                        // total; other codes print the stored qty unchanged.
                        if (stk_code == "SYR3ABBILI1" || stk_code == "MTN3ABBILI1")
                        {
                            qty = GetRange2(stk_code, int.Parse(qty)).ToString();
                        }

                        List<NumberToWord.CurrencyInfo> currencies = new List<NumberToWord.CurrencyInfo>();
                        currencies.Add(new NumberToWord.CurrencyInfo(NumberToWord.CurrencyInfo.Currencies.Syria));
                        // The final amount, after any range2 addition, is what gets spelled out,
                        // so the figure and the words on the receipt agree.
                        NumberToWord.ToWord toWord = new NumberToWord.ToWord(Convert.ToDecimal(qty), currencies[0]);
                        string strQtyText = toWord.ConvertToArabic();

                        lbl_qty_value.Text = "تم قبض مبلغ وقدره " + qty + " ل.س";
                        lbl_qty_text.Text = strQtyText;
                        lbl_stk_desc.Text = "عن الاشتراك: " + stk_desc;
                        lbl_phone.Text = "برقم هاتف: " + phone;
                        // The process number shown is the raw pid text from the query string.
                        lbl_process_id.Text = "رقم العملية: "+Request.QueryString["pid"];
                        lbl_process_date.Text = "تاريخ العملية: " + created_dt;

                        DataSet dsShowrooms = new DataSet();
                        dsShowrooms = AllShowrooms.GetAllShowroomsDS();
                        gridViewShowrooms.DataSource = dsShowrooms;
                        gridViewShowrooms.DataBind();
                    }

                }
            }
            catch (Exception ex)
            {
                
                lbl_Error.Text = ex.Message;
                lbl_Error.Visible = true;
            }
        }

        #region Methods
        private DataSet GetRequestInfo(int Request_id)
        {
            try
            {
                int Out = 0;
                SqlParameter[] cmdParms1 = new SqlParameter[]
                {
                    new SqlParameter("@req_id",Request_id)
                };
                return SQL_HELLPER.Data_Set(ref Out, "spr_GetRequestInfoByID", cmdParms1, "showman");
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// Same lookup as the entry page: the 'ABBILI' row's given_value chooses a per-range1 or a
        /// single range2 addition, and the result is qty plus that addition, or qty alone when no
        /// value is found.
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
                return (qty + range2);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
    }
}
