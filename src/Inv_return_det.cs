/*
 * Builds a report of sales-return lines for one location after a given date. GetInvoiceReturnDets
 * joins each return detail to its stock description, its return header and an invoice detail line,
 * then copies the columns into Inv_return_det holders through their properties. Like the invoice
 * loaders, it returns null when Control.CheckDataSet rejects the set. When conversion fails, it
 * returns a single element with the exception message in Stk_code.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.Serialization;

namespace DorviRa
{
    public class Inv_return_det
    {
        private double offer_save = 0;
        private double inv_qty = 0;
        private double rev_amt = 0;
        private string stk_code;
        private string cat_code;
        private string stk_desc;
        private string trn_dt;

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
        public string Stk_desc
        {
            get { return stk_desc; }
            set { stk_desc = value; }
        }
        [DataMember]
        public double Offer_save
        {
            get { return offer_save; }
            set { offer_save = value; }
        }
        [DataMember]
        public double Inv_Qty
        {
            get { return inv_qty; }
            set { inv_qty = value; }
        }
        [DataMember]
        public string Trn_Dt
        {
            get { return trn_dt; }
            set { trn_dt = value; }
        }
        [DataMember]
        public double Rev_Amt
        {
            get { return rev_amt; }
            set { rev_amt = value; }
        }

        public Inv_return_det()
        {
        }



        public static Inv_return_det[] GetInvoiceReturnDets(string loc_code,string dt)
            {
            int rowAffected = 0;

            Inv_return_det[] invDets = null;

            // stk_desc comes from tbl_mst_stock, and offer_save from the tbl_sal_invoice_det row
            // matched on r.inv_line_no = de.line_no. The database resolves the unprefixed rev_amt,
            // inv_qty, trn_dt and loc_code among the joined tables. This call sits outside the
            // try, so its errors propagate.
            DataSet dsInvDets = SQL_HELLPER.Data_Set(ref rowAffected,
            "select r.stk_code,r.cat_code,s.stk_desc,de.offer_save,rev_amt,inv_qty,trn_dt" +
            @"
            from tbl_sal_return_det r inner join tbl_mst_stock s on r.stk_code=s.stk_code
						              inner join tbl_sal_return_hdr h on r.ret_no=h.ret_no
						              inner join tbl_sal_invoice_det de on r.inv_line_no=de.line_no
            where trn_dt>'" + (dt ?? "").Replace("'", "''") + "' and loc_code='" + (loc_code ?? "").Replace("'", "''") + "' ", null, "showman");

            try
            {
                if (Control.CheckDataSet(dsInvDets) == true)
                {
                    invDets = new Inv_return_det[dsInvDets.Tables[0].Rows.Count];

                    for (int i = 0; i < invDets.Length; i++)
                    {
                        invDets[i] = new Inv_return_det();
                        invDets[i].Stk_code = dsInvDets.Tables[0].Rows[i]["stk_code"].ToString();
                        invDets[i].Cat_code = dsInvDets.Tables[0].Rows[i]["cat_code"].ToString();
                        invDets[i].Offer_save = Convert.ToDouble(dsInvDets.Tables[0].Rows[i]["offer_save"].ToString());
                        invDets[i].Stk_desc = dsInvDets.Tables[0].Rows[i]["stk_desc"].ToString();
                        invDets[i].Inv_Qty=Convert.ToDouble(dsInvDets.Tables[0].Rows[i]["inv_qty"].ToString());
                        // trn_dt is turned into a string and parsed back before the "u" pattern is
                        // applied. The result looks like yyyy-MM-dd HH:mm:ssZ, with no time-zone
                        // conversion.
                        invDets[i].Trn_Dt = Convert.ToDateTime(dsInvDets.Tables[0].Rows[i]["trn_dt"].ToString()).ToString("u");
                        invDets[i].Rev_Amt= Convert.ToDouble(dsInvDets.Tables[0].Rows[i]["rev_amt"].ToString());
                    }

                }

                return invDets;
            }

            catch (Exception ex)
            {
                // In the error element only Stk_code is set, to ex.Message; the numbers stay zero
                // and the other strings null.
                invDets = null;
                invDets = new Inv_return_det[1];
                invDets[0] = new Inv_return_det();
                invDets[0].stk_code = ex.Message;
                return invDets;
            }

        }

    }
}
