/*
 * Carries one sales invoice as a set of public properties and moves it to and from the database
 * through SQL_HELLPER on the "showman" connection. AddResInvoice sends the whole object to a
 * stored procedure, along with fixed values for the payment, loyalty and source parameters. The
 * other static methods read data back. The lookups by offline number let a caller that holds only
 * offline_inv_no find the header inv_no and trn_dt, and GetResInvoiceDetByInvNo then lists the
 * detail lines for that inv_no. GetPriceByModel reads a price through an output parameter.
 */
using System;
using System.Data;
using System.Security.Cryptography;
using System.Data.SqlClient;
using System.Runtime.Serialization;

namespace DorviRa
{
    /// <summary>
    /// Numeric codes and amounts are held as double, so they reach the SQL parameters as
    /// floating-point values. Text fields stay null until set, since the empty constructor assigns
    /// nothing.
    /// </summary>
    public class Res_Inv
    {
        #region Fields
        private double custm_code;
        private double disc_type;
        private double offer_discount;
        private double total_price;
        private double total_disc;
        private double total_final_price;
        private double shw_disc;
        private double pmt_amt;
        private double offer_no;
        private string inv_no;
        private string trn_dt;
        private string loc_code;
        private string user_code;
        private string remarks;
        private string offline_inv_no;
        private string det;
        private string cust_name;
        private string cust_phone;
        private string others;
        #endregion

        [DataMember]
        public string Cust_phone
        {
            get { return cust_phone; }
            set { cust_phone = value; }
        }

        [DataMember]
        public string Cust_name
        {
            get { return cust_name; }
            set { cust_name = value; }
        }

        [DataMember]
        public double Custm_code
        {
            get { return custm_code; }
            set { custm_code = value; }
        }

        [DataMember]
        public double Disc_type
        {
            get { return disc_type; }
            set { disc_type = value; }
        }

        [DataMember]
        public double Offer_discount
        {
            get { return offer_discount; }
            set { offer_discount = value; }
        }

        [DataMember]
        public double Total_price
        {
            get { return total_price; }
            set { total_price = value; }
        }

        [DataMember]
        public double Total_disc
        {
            get { return total_disc; }
            set { total_disc = value; }
        }

        [DataMember]
        public double Total_final_price
        {
            get { return total_final_price; }
            set { total_final_price = value; }
        }

        [DataMember]
        public double Shw_disc
        {
            get { return shw_disc; }
            set { shw_disc = value; }
        }

        [DataMember]
        public double Pmt_amt
        {
            get { return pmt_amt; }
            set { pmt_amt = value; }
        }

        [DataMember]
        public double Offer_no
        {
            get { return offer_no; }
            set { offer_no = value; }
        }

        [DataMember]
        public string Inv_no
        {
            get { return inv_no; }
            set { inv_no = value; }
        }
        
        [DataMember]
        public string Trn_dt
        {
            get { return trn_dt; }
            set { trn_dt = value; }
        }

        [DataMember]
        public string Loc_code
        {
            get { return loc_code; }
            set { loc_code = value; }
        }

        [DataMember]
        public string User_code
        {
            get { return user_code; }
            set { user_code = value; }
        }

        [DataMember]
        public string Remarks
        {
            get { return remarks; }
            set { remarks = value; }
        }

        [DataMember]
        public string Offline_inv_no
        {
            get { return offline_inv_no; }
            set { offline_inv_no = value; }
        }

        [DataMember]
        public string Det
        {
            get { return det; }
            set { det = value; }
        }

        [DataMember]
        public string Others
        {
            get { return others; }
            set { others = value; }
        }

        public Res_Inv()
        { 
        }

        /// <summary>
        /// Builds the parameter list from the backing fields of temp and runs
        /// spr_insert_sales_resinvoice_offline_mob, returning the helper's integer result as text.
        /// temp is passed by ref but is neither reassigned nor changed here.
        /// </summary>
        public static string AddResInvoice(ref Res_Inv temp)
        {
            try
            {
                int ret = 0;
                // Only some values come from temp. @redeem, @cash, @earned_lty_pts,
                // @total_lty_pts, @avail_kd, @redeem_pts, @pmt_mode, @src_code, @src_gp_code,
                // @trn_type and @cash_custm_code are fixed, and the fixed numbers are sent as
                // strings. A null Others is sent as the text "Others".
                SqlParameter[] ePrams = {
                                        
                                        new SqlParameter("@cust_name",temp.cust_name),
                                        new SqlParameter("@cust_phone",temp.cust_phone),
                                        new SqlParameter("@offline_inv_no",temp.offline_inv_no),
                                        new SqlParameter("@custm_code",temp.custm_code),
                                        new SqlParameter("@disc_type",temp.disc_type),
                                        new SqlParameter("@total_price",temp.total_price),
                                        new SqlParameter("@total_disc",temp.total_disc),
                                        new SqlParameter("@total_final_price",temp.total_final_price),
                                        new SqlParameter("@shw_disc",temp.shw_disc),
                                        //default
                                        new SqlParameter("@redeem","0"),
                                        new SqlParameter("@pmt_amt",temp.pmt_amt),
                                        new SqlParameter("@cash","0"),
                                        new SqlParameter("@earned_lty_pts","0"),
                                        new SqlParameter("@total_lty_pts","0"),
                                        new SqlParameter("@avail_kd","0"),
                                        new SqlParameter("@redeem_pts","0"),
                                        new SqlParameter("@pmt_mode","PY01"),
                                        new SqlParameter("@src_code",""),
                                        new SqlParameter("@src_gp_code",""),
                                        new SqlParameter("@others",temp.Others == null ? "Others" : temp.others),
                                        //default
                                        new SqlParameter("@remarks",temp.remarks),
                                        new SqlParameter("@loc_code",temp.loc_code),
                                        new SqlParameter("@user_code",temp.user_code),
                                        new SqlParameter("@trn_type","I"),
                                        new SqlParameter("@cash_custm_code","1000000"),
                                        //extra
                                        new SqlParameter("@inv_no",temp.inv_no),
                                        new SqlParameter("@offer_discount",temp.offer_discount),
                                        new SqlParameter("@offer_no",temp.offer_no),
                                        new SqlParameter("@details",temp.det)
                                        };

                // The returned string is Non_Query's integer result; ret is passed by ref and not
                // read after the call.
                int result = SQL_HELLPER.Non_Query(ref ret, "spr_insert_sales_resinvoice_offline_mob", ePrams, "showman");
                return result.ToString();
            }
            catch (Exception e)
            {
                throw e;
            }
        
        }

        /// <summary>
        /// Returns the header inv_no stored for an offline number, or null when no row matches. A
        /// database error is thrown on.
        /// </summary>
        public static string GetResInvoiceHdrNoByOfflineNo(string offline_invoice_number)
        {
            try
            {
                int ret = 0;

                // Single quotes in the offline number are doubled before it goes inside the quoted
                // literal, so A'1 becomes 'A''1'. A null number becomes an empty literal, which
                // matches rows whose offline_inv_no is empty.
                object obj = SQL_HELLPER.Scalar (ref ret,"select inv_no from [tbl_sal_resinvoice_hdr] where offline_inv_no='"+(offline_invoice_number ?? "").Replace("'", "''")+"' ;", null,"showman");

                // Both null and DBNull.Value count as no match, so the caller sees null either
                // way.
                if (obj != null && obj != DBNull.Value)
                    return obj.ToString();
                else
                    return null;
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        /// <summary>
        /// Returns trn_dt for the offline number as text in the universal sortable pattern "u", of
        /// the form yyyy-MM-dd HH:mm:ssZ. The value is not converted between time zones first.
        /// </summary>
        public static string GetResInvoiceHdrTrnDtByOfflineNo(string offline_invoice_number)
        {
            try
            {
                int ret = 0;
                DateTime temp = new DateTime ();
                object obj = SQL_HELLPER.Scalar(ref ret, "select trn_dt from [tbl_sal_resinvoice_hdr] where offline_inv_no='" + (offline_invoice_number ?? "").Replace("'", "''") + "' ;", null, "showman");

                // When no value is found, Convert.ToDateTime(null) gives DateTime.MinValue, so the
                // method returns that value's "u" text instead of null or an error.
                if (obj != null && obj != DBNull.Value)
                    temp = Convert.ToDateTime(obj);
                else
                    temp = Convert.ToDateTime(null);

                return temp.ToString("u");
            }
            catch (Exception e)
            {
                throw e;
            }
        }




        /// <summary>
        /// Lists every detail row of the invoice as alternating model_code and final_price values,
        /// each followed by ", ". Rows A (10) and B (5) give "A, 10, B, 5, " with the trailing
        /// separator kept, and no rows give "". The Data_Set call sits outside the try, so a query
        /// failure propagates, while an error while reading rows returns null.
        /// </summary>
        public static string GetResInvoiceDetByInvNo(string Inv_No)
        {
            int ret = 0;
            string model = "";
            DataSet d = SQL_HELLPER.Data_Set(ref ret, "select * from [tbl_sal_resinvoice_det] where inv_no='" + (Inv_No ?? "").Replace("'", "''") + "'", null,"showman");

            try
            {
                if (Control.CheckDataSet(d))
                {
                    for (int a = 0; a < d.Tables[0].Rows.Count; a++)
                    {
                        // final_price goes through the column value's ToString, so a numeric price
                        // is formatted with the current culture.
                        model = model + d.Tables[0].Rows[a]["model_code"].ToString() + ", ";
                        model = model + d.Tables[0].Rows[a]["final_price"].ToString() + ", ";
                    
                    }
                    
                }

                return model;
            }
            catch (Exception)
            {
                return null;
            }
        
        }


        public static string GetPriceByModel(string model_code,string loc_code)
        {
            try
            {
                int result = 0;
                SqlParameter[] iPrams = { new SqlParameter("@model_code", model_code),
                                          new SqlParameter("@loc_code", loc_code),
                                          new SqlParameter("@price", SqlDbType.VarChar, 25) };
                // Direction has to be Output before the call, or the procedure's value is not
                // copied back into iPrams[2].
                iPrams[2].Direction = ParameterDirection.Output;

                SQL_HELLPER.Scalar(ref result, "spr_GetPriceByModel", iPrams,"showman");
                // A SQL NULL price comes back as DBNull, whose ToString is the empty string.
                return iPrams[2].Value.ToString();
            }
            catch (Exception e)
            {
                throw e;
            }
        }



    }
}
