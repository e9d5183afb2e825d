/*
 * Represents one sales-invoice detail line and loads such lines from tbl_sal_invoice_det and
 * tbl_sal_resinvoice_det through SQL_HELLPER. Instances are plain field holders. Each static
 * method queries once by the keys it is given. It then fills a new array, builds a flat text
 * string, or, in GetMstStockPrices, writes a price into the caller's object. The array loaders
 * report problems in-band: an exception inside their try yields one element whose Stk_code holds
 * the message, while a data set that Control.CheckDataSet rejects yields null.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.Serialization;

namespace DorviRa
{
    public class Inv_det
    {

        private int line_no = 0;
        private double price = 0;
        private double offer_save = 0;
        private double disc = 0;
        private double final_price = 0;
        private double qty=0;
        /// <summary>
        /// No method here sets qtyAfterSale or stk_desc, and loc_code is only read, by
        /// GetMstStockPrices. These fields keep their defaults unless a caller assigns them.
        /// </summary>
        private double qtyAfterSale = 0;
        private string inv_no;
        private string stk_code;
        private string cat_code;
        private string mobile_slno;
        private string model_code;
        private string loc_code;
        private string stk_desc;


        [DataMember]
        public int Line_no
        {
            get { return line_no; }
            set { line_no = value; }
        }
        [DataMember]
        public string Inv_no
        {
            get { return inv_no; }
            set { inv_no = value; }
        }
        [DataMember]
        public string Stk_code
        {
            get { return stk_code; }
            set { stk_code = value; }
        }
        [DataMember]
        public string Cat_code
        {
            get { return cat_code; }
            set { cat_code = value; }
        }
        [DataMember]
        public string Mobile_slno
        {
            get { return mobile_slno; }
            set { mobile_slno = value; }
        }
        [DataMember]
        public string Model_code
        {
            get { return model_code; }
            set { model_code = value; }
        }
        [DataMember]
        public string Loc_code
        {
            get { return loc_code; }
            set { loc_code = value; }
        }
        [DataMember]
        public string Stk_desc
        {
            get { return stk_desc; }
            set { stk_desc = value; }
        }
        [DataMember]
        public double Price
        {
            get { return price; }
            set { price = value; }
        }
        [DataMember]
        public double Offer_save
        {
            get { return offer_save; }
            set { offer_save = value; }
        }
        [DataMember]
        public double Disc
        {
            get { return disc; }
            set { disc = value; }
        }
        [DataMember]
        public double Final_price
        {
            get { return final_price; }
            set { final_price = value; }
        }
        [DataMember]
        public double Qty
        {
            get { return qty; }
            set { qty = value; }
        }
        [DataMember]
        public double QtyAfterSale
        {
            get { return qtyAfterSale; }
            set { qtyAfterSale = value; }
        }

        public Inv_det()
        {
        }

        public static void GetMstStockPrices(ref Inv_det temp)
        {
            int rowAffected = 0;

            SqlParameter[] prms = new SqlParameter[] { new SqlParameter("@stk_code", temp.stk_code), new SqlParameter("@loc_code", temp.loc_code) };
            object val = SQL_HELLPER.Scalar(ref rowAffected, "GetStkPrice ", prms, "showman");

            // -1 marks that no price was found.
            temp.price = (val == null || val == DBNull.Value) ? -1 : Convert.ToDouble(val);
        }
        /// <summary>
        /// Concatenates the stk_code and final_price of every detail line into one comma list, with
        /// a separator after every value. For example, two lines A1 at 100 and B2 at 50 give "A1,
        /// 100, B2, 50, ". Lines are not delimited from each other, so a reader must take the
        /// values in pairs.
        /// </summary>
        public static string GetInvoiceDetByInvNo(string Inv_No)
        {
            int rowAffected = 0;

            string aImeiSet = "";

            // Data_Set runs before the try, so a failure in the query itself propagates to the
            // caller instead of producing null.
            DataSet invIMEIs = SQL_HELLPER.Data_Set(ref rowAffected, "select * from [tbl_sal_invoice_det] where inv_no='" + (Inv_No ?? "").Replace("'", "''") + "'", null, "showman");

            try
            {

                if (Control.CheckDataSet(invIMEIs) == true)
                {
                    for (int i = 0; i < invIMEIs.Tables[0].Rows.Count; i++)
                    {
                        aImeiSet += invIMEIs.Tables[0].Rows[i]["stk_code"].ToString() + ", ";
                        aImeiSet += invIMEIs.Tables[0].Rows[i]["final_price"].ToString() + ", ";
                        
                    }
                }

                // The result is an empty string when the data set is rejected, and null only when
                // the loop throws.
                return aImeiSet;
            }

            catch (Exception)
            {
                return null;
            }

        
        }

        /// <summary>
        /// Writes eight values per line and ends each line with "|". The first five values are
        /// followed by ", ", but offer_save and model_code by a bare ",", so a line can read "SN1,
        /// ST1, 1, 0, 100, 0,M1,C1|". Any split of this text must allow for both separators and
        /// trim spaces.
        /// </summary>
        public static string GetInvoiceDetByInvNo2(string Inv_No)
        {
            int rowAffected = 0;

            string aImeiSet = "";

            DataSet invIMEIs = SQL_HELLPER.Data_Set(ref rowAffected, "select * from [tbl_sal_invoice_det] where inv_no='" + (Inv_No ?? "").Replace("'", "''") + "'", null, "showman");

            try
            {

                if (Control.CheckDataSet(invIMEIs) == true)
                {
                    for (int i = 0; i < invIMEIs.Tables[0].Rows.Count; i++)
                    {
                        aImeiSet += invIMEIs.Tables[0].Rows[i]["mobile_slno"].ToString() + ", ";
                        aImeiSet += invIMEIs.Tables[0].Rows[i]["stk_code"].ToString() + ", ";
                        aImeiSet += invIMEIs.Tables[0].Rows[i]["qty"].ToString() + ", ";
                        aImeiSet += invIMEIs.Tables[0].Rows[i]["disc"].ToString() + ", ";
                        aImeiSet += invIMEIs.Tables[0].Rows[i]["final_price"].ToString() + ", ";
                        aImeiSet += invIMEIs.Tables[0].Rows[i]["offer_save"].ToString() + ",";
                        aImeiSet += invIMEIs.Tables[0].Rows[i]["model_code"].ToString() + ",";
                        aImeiSet += invIMEIs.Tables[0].Rows[i]["cat_code"].ToString() + "|";
                    }
                }

                // As in GetInvoiceDetByInvNo, the result is empty text when nothing is accepted
                // and null when the loop throws. Query errors from the earlier Data_Set call
                // propagate.
                return aImeiSet;
            }

            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Selects the detail lines whose invoice header has trn_dt strictly after dt and the given
        /// loc_code. Both values are quoted literals with single quotes doubled. Data_Set runs
        /// outside the try, so query errors propagate.
        /// </summary>
        public static Inv_det[] GetInvoiceDets(string dt, string loc_code)
        {
            int rowAffected = 0;

            Inv_det[] invDets = null;

            DataSet invIMEIs = SQL_HELLPER.Data_Set(ref rowAffected, "select * from [tbl_sal_invoice_det] where inv_no in (select inv_no from [tbl_sal_invoice_hdr] where trn_dt>'" + (dt ?? "").Replace("'", "''") + "' and loc_code='" + (loc_code ?? "").Replace("'", "''") + "')", null, "showman");

            try
            {

                if (Control.CheckDataSet(invIMEIs) == true)
                {
                    invDets = new Inv_det[invIMEIs.Tables[0].Rows.Count];

                    for (int i = 0; i < invDets.Length; i++)
                    {
                        invDets[i] = new Inv_det();
                        // Every numeric column goes through ToString and then Convert. A DBNull
                        // therefore becomes "", which throws FormatException, and the catch turns
                        // that into the error element.
                        invDets[i].line_no = Convert.ToInt32(invIMEIs.Tables[0].Rows[i]["line_no"].ToString());
                        invDets[i].inv_no = invIMEIs.Tables[0].Rows[i]["inv_no"].ToString();
                        invDets[i].stk_code = invIMEIs.Tables[0].Rows[i]["stk_code"].ToString();
                        invDets[i].cat_code = invIMEIs.Tables[0].Rows[i]["cat_code"].ToString();
                        invDets[i].mobile_slno = invIMEIs.Tables[0].Rows[i]["mobile_slno"].ToString();
                        invDets[i].model_code = invIMEIs.Tables[0].Rows[i]["model_code"].ToString();
                        invDets[i].qty = Convert.ToDouble(invIMEIs.Tables[0].Rows[i]["qty"].ToString());
                        invDets[i].price = Convert.ToDouble(invIMEIs.Tables[0].Rows[i]["price"].ToString());
                        invDets[i].offer_save = Convert.ToDouble(invIMEIs.Tables[0].Rows[i]["offer_save"].ToString());
                        invDets[i].disc = Convert.ToDouble(invIMEIs.Tables[0].Rows[i]["disc"].ToString());
                        invDets[i].final_price = Convert.ToDouble(invIMEIs.Tables[0].Rows[i]["final_price"].ToString());
                    }

                }

                // Null, not an empty array, is returned when Control.CheckDataSet rejects the set.
                return invDets;
            }

            catch (Exception ex)
            {
                // The error element is one Inv_det whose Stk_code holds ex.Message. Its Inv_no is
                // null and its numbers are zero, which is how a caller can tell it apart from a
                // real line.
                invDets = null;
                invDets = new Inv_det[1];
                invDets[0] = new Inv_det();
                invDets[0].stk_code = ex.Message;
                return invDets;
            }

        }

        /// <summary>
        /// Same flow and outcomes as GetInvoiceDets, but reads tbl_sal_resinvoice_hdr and
        /// tbl_sal_resinvoice_det.
        /// </summary>
        public static Inv_det[] GetResInvoiceDets(string dt, string loc_code)
        {
            int rowAffected = 0;

            Inv_det[] invDets = null;

            DataSet invIMEIs = SQL_HELLPER.Data_Set(ref rowAffected, "select * from [tbl_sal_resinvoice_det] where inv_no in (select inv_no from [tbl_sal_resinvoice_hdr] where trn_dt>'" + (dt ?? "").Replace("'", "''") + "' and loc_code='" + (loc_code ?? "").Replace("'", "''") + "')", null, "showman");

            try
            {

                if (Control.CheckDataSet(invIMEIs) == true)
                {
                    invDets = new Inv_det[invIMEIs.Tables[0].Rows.Count];

                    for (int i = 0; i < invDets.Length; i++)
                    {
                        invDets[i] = new Inv_det();
                        invDets[i].line_no = Convert.ToInt32(invIMEIs.Tables[0].Rows[i]["line_no"].ToString());
                        invDets[i].inv_no = invIMEIs.Tables[0].Rows[i]["inv_no"].ToString();
                        invDets[i].stk_code = invIMEIs.Tables[0].Rows[i]["stk_code"].ToString();
                        invDets[i].cat_code = invIMEIs.Tables[0].Rows[i]["cat_code"].ToString();
                        invDets[i].mobile_slno = invIMEIs.Tables[0].Rows[i]["mobile_slno"].ToString();
                        invDets[i].model_code = invIMEIs.Tables[0].Rows[i]["model_code"].ToString();
                        invDets[i].qty = Convert.ToDouble(invIMEIs.Tables[0].Rows[i]["qty"].ToString());
                        // Unlike the other numeric columns, a null price becomes 0 here instead of
                        // producing the error element.
                        invDets[i].price = invIMEIs.Tables[0].Rows[i]["price"] == DBNull.Value ? 0 : Convert.ToDouble(invIMEIs.Tables[0].Rows[i]["price"].ToString());
                        invDets[i].offer_save = Convert.ToDouble(invIMEIs.Tables[0].Rows[i]["offer_save"].ToString());
                        invDets[i].disc = Convert.ToDouble(invIMEIs.Tables[0].Rows[i]["disc"].ToString());
                        invDets[i].final_price = Convert.ToDouble(invIMEIs.Tables[0].Rows[i]["final_price"].ToString());
                    }

                }

                return invDets;
            }

            catch (Exception ex)
            {
                invDets = null;
                invDets = new Inv_det[1];
                invDets[0] = new Inv_det();
                invDets[0].stk_code = ex.Message;
                return invDets;
            }

        }
    }
}
