/*
 * Moves sales-invoice header records between callers and the database. An Inv_hdr instance only
 * holds one header's values. Its static methods either pack those values into SqlParameter arrays
 * for stored procedures, or build SELECT text, run it through SQL_HELLPER with the "showman"
 * argument and copy the result rows into new instances. Every caller value placed inside SQL text
 * first goes through SqlText. The writers and the scalar lookups rethrow errors. The row readers
 * catch failures during row conversion and return a placeholder object that carries the exception
 * message or a fixed marker.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using System.Runtime.Serialization;
namespace DorviRa
{
    /// <summary>
    /// One invoice header. The static methods read and write the private fields directly and also
    /// through the properties. Each property only passes its field through, so both paths see the
    /// same value.
    /// </summary>
    public class Inv_hdr
    {
        double custm_code;

        double disc_type;

        double offer_discount;

        double total_price;

        double total_disc;

        double total_final_price;

        double shw_disc;

        double pmt_amt;

        double offer_no;

        double invoice_no;

        string inv_no;

        /// <summary>
        /// Transaction date kept as text. GetInvoiceHdrs and GetResInvoiceHdrs store it in "u" form
        /// (yyyy-MM-dd HH:mm:ssZ). The other readers store the column's default ToString form,
        /// which depends on culture.
        /// </summary>
        string trn_dt;

        string loc_code;

        string user_code;

        string remarks;

        /// <summary>
        /// GetMaxOfflineInvoiceHdrNo treats this as six leading characters followed by an integer.
        /// Several readers also use this field to return an exception message or a marker.
        /// </summary>
        string offline_inv_no;

        string det;

        /// <summary>
        /// Besides the customer name, GetInvoiceHdrs and GetResInvoiceHdrs put the exception text
        /// here when a row fails to convert.
        /// </summary>
        string cust_name;

        string cust_phone;

        /// <summary>
        /// AddInvoice replaces a null value with the literal text "Others". An empty string is sent
        /// unchanged.
        /// </summary>
        string others;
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
        /// <summary>
        /// Only GetInvoiceHdrs fills this. Its query applies isnull(invoice_no,0), so a NULL column
        /// arrives as 0, and objects from the other readers keep the default 0.
        /// </summary>
        [DataMember]
        public double Invoice_No
        {
            get { return invoice_no; }
            set { invoice_no = value; }
        }

        /// <summary>
        /// Leaves every double at 0 and every string null. Readers assign only the columns they
        /// select, so unselected fields keep these defaults.
        /// </summary>
        public Inv_hdr()
        {
        }
        /// <summary>
        /// Builds the full parameter list for spr_insert_sales_invoice_offline_mob and returns the
        /// helper's integer result as text. The array is created here and handed back through par,
        /// so the caller ends up holding the exact SqlParameter objects that were sent. Any array
        /// the caller passed in is replaced.
        /// </summary>
        public static string AddInvoice(Inv_hdr temp, ref SqlParameter[] par)
        {
            try
            {
                int res = 0;
                // Only some parameters come from temp. @redeem, @cash, @earned_lty_pts,
                // @total_lty_pts, @avail_kd and @redeem_pts are always the string "0". @src_code
                // and @src_gp_code are always empty, and @pmt_mode, @trn_type and @cash_custm_code
                // are fixed constants that callers cannot set. Null string fields such as remarks
                // are passed as C# null, not DBNull.Value.
                par = new SqlParameter[]
                        {
                            new SqlParameter("@cust_name",temp.cust_name),
                            new SqlParameter("@cust_phone",temp.cust_phone),
                             new SqlParameter("@offline_inv_no",temp.offline_inv_no),
                            new SqlParameter("@custm_code",temp.custm_code),
                            new SqlParameter("@disc_type",temp.disc_type),
                            new SqlParameter("@total_price",temp.total_price),
                            new SqlParameter("@total_disc",temp.total_disc),
                            new SqlParameter("@total_final_price",temp.total_final_price),
                            new SqlParameter("@shw_disc",temp.shw_disc),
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
                            new SqlParameter("@remarks",temp.remarks),
                            new SqlParameter("@loc_code",temp.loc_code),
                            new SqlParameter("@user_code",temp.user_code),
                            new SqlParameter("@trn_type","I"),
                            new SqlParameter("@cash_custm_code","1000000"),
                                    new SqlParameter("@inv_no",temp.inv_no),

                            new SqlParameter("@offer_discount",temp.offer_discount),
                            new SqlParameter("@offer_no",temp.offer_no),
                            new SqlParameter("@details",temp.det),
                            new SqlParameter("@invoice_no",temp.Invoice_No)
                        };

                // The integer the helper returns becomes the method's result via ToString, so 1 is
                // returned as "1".
                int x = SQL_HELLPER.Non_Query(ref res, "spr_insert_sales_invoice_offline_mob", par, "showman");
                return x.ToString();
            }
            catch (Exception ex)
            {
                // Any error from building the parameters or from the helper reaches the caller.
                throw ex;
            }
        }

        /// <summary>
        /// Sends only six values: inv_no, the final price, the total discount, remarks, invoice_no
        /// and details. Other header fields on temp are not passed. It returns 1 when the helper's
        /// result is positive and 0 otherwise, so 3 gives 1 and 0 or -1 gives 0.
        /// </summary>
        public static int UpdateInvoice(Inv_hdr temp)
        {
            try
            {
                int res = 0;
                SqlParameter[] par = new SqlParameter[]{
                     new SqlParameter("@inv_no",temp.Inv_no),
                     new SqlParameter("@total_final_price",temp.Total_final_price),
                     new SqlParameter("@total_disc",temp.Total_disc),
                     new SqlParameter("@remarks",temp.Remarks),
                     new SqlParameter("@invoice_no",temp.Invoice_No),
                     new SqlParameter("@details",temp.Det)
                };

                int x = SQL_HELLPER.Non_Query(ref res, "spr_Update_Sales_Invoice_for_Showman", par, "showman");
                if (x > 0) return 1;
                else return 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// Lists one location's headers whose trn_dt is strictly later than dt, joined to the
        /// customer table for custm_name and phone1. A header whose custm_code has no customer row
        /// is dropped by the inner join. dt is inserted as a quoted literal, so it must be text the
        /// server can compare with trn_dt.
        /// </summary>
        public static Inv_hdr[] GetInvoiceHdrs(string dt, string loc_code)
        {
            int rs = 0;
            Inv_hdr[] objs = null;
            // The query runs before the try, so a failure inside Data_Set propagates to the caller
            // instead of producing the placeholder result.
            DataSet ds = SQL_HELLPER.Data_Set(ref rs, "select r.custm_code,disc_type,offer_discount,total_price,total_disc,total_final_price,phone1,\r\n                         shw_disc,pmt_amt,offer_no,inv_no,trn_dt,loc_code,user_code,remarks,offline_inv_no,custm_name,r.others,isnull(invoice_no,0) invoice_no  \r\n                from [tbl_sal_invoice_hdr] r inner join [tbl_mst_customer] c on r.custm_code=c.custm_code where trn_dt>'" + SqlText(dt) + "' and r.loc_code='" + SqlText(loc_code) + "'", null, "showman");
            // i is declared outside the loop so the catch can report which row failed. A bad value
            // in the fourth row reports index 3.
            int i = 0;
            try
            {
                // When this check fails, objs is still null, so the method returns null rather
                // than an empty array.
                if (Control.CheckDataSet(ds))
                {
                    objs = new Inv_hdr[ds.Tables[0].Rows.Count];
                    for (; i < objs.Length; i++)
                    {
                        objs[i] = new Inv_hdr();
                        objs[i].custm_code = Convert.ToDouble(ds.Tables[0].Rows[i]["custm_code"].ToString());
                        objs[i].disc_type = Convert.ToDouble(ds.Tables[0].Rows[i]["disc_type"].ToString());
                        objs[i].offer_discount = Convert.ToDouble(ds.Tables[0].Rows[i]["offer_discount"].ToString());
                        objs[i].total_price = Convert.ToDouble(ds.Tables[0].Rows[i]["total_price"].ToString());
                        objs[i].total_disc = Convert.ToDouble(ds.Tables[0].Rows[i]["total_disc"].ToString());
                        objs[i].total_final_price = Convert.ToDouble(ds.Tables[0].Rows[i]["total_final_price"].ToString());
                        objs[i].shw_disc = Convert.ToDouble(ds.Tables[0].Rows[i]["shw_disc"].ToString());
                        objs[i].pmt_amt = Convert.ToDouble(ds.Tables[0].Rows[i]["pmt_amt"].ToString());
                        objs[i].offer_no = Convert.ToDouble(ds.Tables[0].Rows[i]["offer_no"].ToString());
                        objs[i].inv_no = ds.Tables[0].Rows[i]["inv_no"].ToString();
                        // Convert.ToDateTime throws on DBNull. "u" formats the stored value as
                        // yyyy-MM-dd HH:mm:ssZ without converting the time zone.
                        objs[i].trn_dt = Convert.ToDateTime(ds.Tables[0].Rows[i]["trn_dt"]).ToString("u");
                        objs[i].loc_code = ds.Tables[0].Rows[i]["loc_code"].ToString();
                        objs[i].Others = ds.Tables[0].Rows[i]["others"].ToString();
                        objs[i].user_code = ds.Tables[0].Rows[i]["user_code"].ToString();
                        objs[i].remarks = ds.Tables[0].Rows[i]["remarks"].ToString();
                        // A database NULL here yields "" through DBNull's ToString.
                        objs[i].offline_inv_no = ds.Tables[0].Rows[i]["offline_inv_no"] == null ? "" : ds.Tables[0].Rows[i]["offline_inv_no"].ToString();
                        // Details are not loaded for the date-range listing. Callers needing them
                        // must fetch them separately.
                        objs[i].det = "";
                        objs[i].cust_name = ds.Tables[0].Rows[i]["custm_name"].ToString();
                        objs[i].cust_phone = ds.Tables[0].Rows[i]["phone1"].ToString();
                        objs[i].Invoice_No = Convert.ToDouble(ds.Tables[0].Rows[i]["invoice_no"].ToString());
                    }
                }
                return objs;
            }
            catch (Exception ex)
            {
                // The fallback is a one-element array whose cust_name is the exception message
                // followed directly by the row index, with no separator. A format error at row 2
                // ends in "...format.2". Rows converted before the failure are discarded.
                objs = null;
                objs = new Inv_hdr[1];
                objs[0] = new Inv_hdr();
                objs[0].cust_name = ex.Message + i.ToString();
                return objs;
            }
        }
        /// <summary>
        /// Same flow as GetInvoiceHdrs, but reads tbl_sal_resinvoice_hdr. Its query selects no
        /// invoice_no, so Invoice_No stays 0 on every returned object.
        /// </summary>
        public static Inv_hdr[] GetResInvoiceHdrs(string dt, string loc_code)
        {
            int rs = 0;
            Inv_hdr[] objs = null;
            // As in GetInvoiceHdrs, this query runs outside the try, so its failures propagate.
            // Only errors during row conversion become the placeholder array.
            DataSet ds = SQL_HELLPER.Data_Set(ref rs, "select r.custm_code,disc_type,offer_discount,total_price,total_disc,total_final_price,phone1,\r\n                         shw_disc,pmt_amt,offer_no,inv_no,trn_dt,loc_code,user_code,remarks,offline_inv_no,custm_name,r.others  \r\n                from [tbl_sal_resinvoice_hdr] r inner join [tbl_mst_customer] c on r.custm_code=c.custm_code where trn_dt>'" + SqlText(dt) + "' and r.loc_code='" + SqlText(loc_code) + "'", null, "showman");
            int i = 0;
            try
            {
                if (Control.CheckDataSet(ds))
                {
                    objs = new Inv_hdr[ds.Tables[0].Rows.Count];
                    // i survives the loop for the same reason as in GetInvoiceHdrs: the catch
                    // appends it to the message.
                    for (; i < objs.Length; i++)
                    {
                        objs[i] = new Inv_hdr();
                        objs[i].custm_code = Convert.ToDouble(ds.Tables[0].Rows[i]["custm_code"].ToString());
                        objs[i].disc_type = Convert.ToDouble(ds.Tables[0].Rows[i]["disc_type"].ToString());
                        objs[i].offer_discount = Convert.ToDouble(ds.Tables[0].Rows[i]["offer_discount"].ToString());
                        objs[i].total_price = Convert.ToDouble(ds.Tables[0].Rows[i]["total_price"].ToString());
                        objs[i].total_disc = Convert.ToDouble(ds.Tables[0].Rows[i]["total_disc"].ToString());
                        objs[i].total_final_price = Convert.ToDouble(ds.Tables[0].Rows[i]["total_final_price"].ToString());
                        objs[i].shw_disc = Convert.ToDouble(ds.Tables[0].Rows[i]["shw_disc"].ToString());
                        objs[i].pmt_amt = Convert.ToDouble(ds.Tables[0].Rows[i]["pmt_amt"].ToString());
                        objs[i].offer_no = Convert.ToDouble(ds.Tables[0].Rows[i]["offer_no"].ToString());
                        objs[i].inv_no = ds.Tables[0].Rows[i]["inv_no"].ToString();
                        objs[i].trn_dt = Convert.ToDateTime(ds.Tables[0].Rows[i]["trn_dt"]).ToString("u");
                        objs[i].loc_code = ds.Tables[0].Rows[i]["loc_code"].ToString();
                        objs[i].Others = ds.Tables[0].Rows[i]["others"].ToString();
                        objs[i].user_code = ds.Tables[0].Rows[i]["user_code"].ToString();
                        objs[i].remarks = ds.Tables[0].Rows[i]["remarks"].ToString();
                        objs[i].offline_inv_no = ds.Tables[0].Rows[i]["offline_inv_no"] == null ? "" : ds.Tables[0].Rows[i]["offline_inv_no"].ToString();
                        objs[i].det = ""; 
                        objs[i].cust_name = ds.Tables[0].Rows[i]["custm_name"].ToString();
                        objs[i].cust_phone = ds.Tables[0].Rows[i]["phone1"].ToString();
                    }
                }
                // Null when the data-set check fails, otherwise one object per row in the order
                // the query returned them.
                return objs;
            }
            catch (Exception ex)
            {
                objs = null;
                objs = new Inv_hdr[1];
                objs[0] = new Inv_hdr();
                objs[0].cust_name = ex.Message + i.ToString();
                return objs;
            }
        }
        /// <summary>
        /// Returns null when no invoice carries this offline number; an error is thrown on.
        /// </summary>
        public static string GetInvoiceHdrNoByOfflineNo(string offline_invoice_number)
        {
            try
            {
                int res = 0;
                // offline_invoice_number is escaped by SqlText before being placed in the quoted
                // literal.
                object x = SQL_HELLPER.Scalar(ref res,
                    "select inv_no from [tbl_sal_invoice_hdr] where offline_inv_no='" + SqlText(offline_invoice_number) + "' ;", null, "showman");
                // A matching row whose inv_no is NULL arrives as DBNull.Value and takes the same
                // null return as no row at all.
                if (x != null && x != DBNull.Value) return x.ToString();
                else return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Returns the transaction date of the header with this offline number in "u" form. When
        /// nothing matches or the column is NULL, Convert.ToDateTime(null) yields
        /// DateTime.MinValue. The method then returns that minimum date formatted with "u" rather
        /// than null.
        /// </summary>
        public static string GetInvoiceHdrTrnDtByOfflineNo(string offline_invoice_number)
        {
            try
            {
                int res = 0;
                DateTime dt = new DateTime();
                object x = SQL_HELLPER.Scalar(ref res,
                    "select trn_dt from [tbl_sal_invoice_hdr] where offline_inv_no='" + SqlText(offline_invoice_number) + "' ;", null, "showman");
                // Both branches produce a DateTime, so the "u" formatting below always runs on
                // success.
                dt = x != null && x != DBNull.Value ? Convert.ToDateTime(x) : Convert.ToDateTime(null);
                return dt.ToString("u");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Loads the first header row whose offline_inv_no matches, using select * on the header
        /// table alone. cust_name and cust_phone are therefore read from columns of that table, not
        /// from the customer join used elsewhere. Details come from Inv_det.GetInvoiceDetByInvNo,
        /// while the search readers use GetInvoiceDetByInvNo2. Returns null when the data-set check
        /// fails.
        /// </summary>
        public static Inv_hdr GetInvoiceHdrByOfflineNo(string offline_invoice_number)
        {
            int rs = 0;
            Inv_hdr obj = null;
            DataSet ds = SQL_HELLPER.Data_Set(ref rs,
                "select * from [tbl_sal_invoice_hdr] where offline_inv_no='" + SqlText(offline_invoice_number) + "' ;", null, "showman");
            try
            {
                if (Control.CheckDataSet(ds))
                {
                    obj = new Inv_hdr();

                    obj.custm_code = Convert.ToDouble(ds.Tables[0].Rows[0]["custm_code"].ToString());
                    obj.disc_type = Convert.ToDouble(ds.Tables[0].Rows[0]["disc_type"].ToString());
                    obj.offer_discount = Convert.ToDouble(ds.Tables[0].Rows[0]["offer_discount"].ToString());
                    obj.total_price = Convert.ToDouble(ds.Tables[0].Rows[0]["total_price"].ToString());
                    obj.total_disc = Convert.ToDouble(ds.Tables[0].Rows[0]["total_disc"].ToString());
                    obj.total_final_price = Convert.ToDouble(ds.Tables[0].Rows[0]["total_final_price"].ToString());
                    obj.shw_disc = Convert.ToDouble(ds.Tables[0].Rows[0]["shw_disc"].ToString());
                    obj.pmt_amt = Convert.ToDouble(ds.Tables[0].Rows[0]["pmt_amt"].ToString());
                    obj.offer_no = Convert.ToDouble(ds.Tables[0].Rows[0]["offer_no"].ToString());
                    obj.inv_no = ds.Tables[0].Rows[0]["inv_no"].ToString();
                    // Unlike the list readers, trn_dt is copied through plain ToString, so its
                    // form follows the server culture.
                    obj.trn_dt = ds.Tables[0].Rows[0]["trn_dt"].ToString();
                    obj.loc_code = ds.Tables[0].Rows[0]["loc_code"].ToString();
                    obj.others = ds.Tables[0].Rows[0]["others"].ToString();
                    obj.user_code = ds.Tables[0].Rows[0]["user_code"].ToString();
                    obj.remarks = ds.Tables[0].Rows[0]["remarks"].ToString();
                    obj.offline_inv_no = ds.Tables[0].Rows[0]["offline_inv_no"].ToString();
                    obj.det = Inv_det.GetInvoiceDetByInvNo(ds.Tables[0].Rows[0]["inv_no"].ToString());
                    obj.cust_name = ds.Tables[0].Rows[0]["cust_name"].ToString();
                    obj.cust_phone = ds.Tables[0].Rows[0]["cust_phone"].ToString();
                }
                return obj;
            }
            catch (Exception)
            {
                // The exception is discarded. Callers see only an object whose Offline_inv_no is
                // the fixed marker "11111", with every other field at its default.
                return new Inv_hdr() { Offline_inv_no = "11111" };
            }
        }
        /// <summary>
        /// Finds the highest numeric offline suffix for a location across both header tables and
        /// returns it in Offline_inv_no, which callers can compare against or increment. It also
        /// looks up a push-notification registration for user_code and the device address. Remarks
        /// becomes "NL" when none is found and null when one exists. All three queries run before
        /// the try, so their failures propagate.
        /// </summary>
        public static Inv_hdr GetMaxOfflineInvoiceHdrNo(string loc_code,string user_code,string mac_address)
        {
            int rs = 0;
            Inv_hdr obj = null;
            // The max is taken over the number after the first six characters of offline_inv_no, so
            // "10" comes after "9"; a six-character prefix plus "42" yields "42". Rows with a null
            // offline_inv_no are skipped, and isnull turns an empty set into 0.
            object s = SQL_HELLPER.Scalar(ref rs, "select isnull( max(cast(SUBSTRING(offline_inv_no, 7, len(offline_inv_no)-6) as int)),0) from [tbl_sal_invoice_hdr] where loc_code='" + SqlText(loc_code) + "' and  offline_inv_no is not null;", null, "showman");
            // Same maximum over tbl_sal_resinvoice_hdr. The suffix numbering is compared across
            // both tables for the location.
            object st = SQL_HELLPER.Scalar(ref rs, "select isnull( max(cast(SUBSTRING(offline_inv_no, 7, len(offline_inv_no)-6) as int)),0) from [tbl_sal_resinvoice_hdr] where loc_code='" + SqlText(loc_code) + "' and  offline_inv_no is not null;", null, "showman");
            // The address arrives with ';' separators and is matched with ':', so "aa;bb;cc" is
            // looked up as "aa:bb:cc". A null mac_address throws here, outside the try.
            string s_mac_address = mac_address.Replace(';', ':');
            // user_code is compared with the reg_id column of the registration table, not with a
            // user column.
            object res_mac_address = SQL_HELLPER.Scalar(ref rs, " SELECT loc_code FROM [dbo].[tbl_mst_push_notification]  where reg_id='" + SqlText(user_code) + "' and [mac_address]='" + SqlText(s_mac_address) + "' ;", null, "showman");
            
            
            try
            {
                 obj = new Inv_hdr();
                 // The larger of the two maxima wins. With s = 42 and st = 40 the result is "42",
                 // and a tie takes st, which holds the same number. A parse failure or null scalar
                 // is caught, and its message is returned in Offline_inv_no.
                 if (int.Parse(s.ToString()) > int.Parse(st.ToString()))
                 {
                    obj.Offline_inv_no = s.ToString();
                 }
                 else
                 {
                    obj.offline_inv_no = st.ToString();
                 }

                // Only the existence of a registration row matters; the returned loc_code value
                // itself is not kept.
                obj.Remarks = (res_mac_address == null || res_mac_address == DBNull.Value) ? "NL" : null;
                
                return obj;
            }
            catch (Exception ex)
            {
                return new Inv_hdr() { Offline_inv_no = ex.Message };
            }
        }

        /// <summary>
        /// Finds headers whose customer phone1 equals phone exactly, with distinct removing
        /// duplicate joined rows. Each row also gets its details through one
        /// Inv_det.GetInvoiceDetByInvNo2 call. Returns null when the data-set check fails. On a
        /// conversion error it returns one placeholder whose Offline_inv_no holds the exception
        /// message.
        /// </summary>
        public static Inv_hdr[] GetInvoiceHdrByPhone(string phone)
        {
            int rs = 0;
            Inv_hdr[] objs = null;
            DataSet ds = SQL_HELLPER.Data_Set(ref rs, "select distinct r.custm_code,disc_type,offer_discount,total_price,total_disc,total_final_price,phone1,\r\n" +
                                                                     "shw_disc,pmt_amt,offer_no,inv_no,trn_dt,loc_code,user_code,remarks,offline_inv_no,custm_name,r.others  \r\n" +
                                                            "from [tbl_sal_invoice_hdr] r inner join [tbl_mst_customer] c on r.custm_code=c.custm_code \r\n" +
                                                            "where phone1='" + SqlText(phone) + "'", null, "showman");
            try
            {
                if (Control.CheckDataSet(ds))
                {
                    objs = new Inv_hdr[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < objs.Length; i++)
                    {
                        objs[i] = new Inv_hdr();

                        objs[i].custm_code = Convert.ToDouble(ds.Tables[0].Rows[i]["custm_code"].ToString());
                        objs[i].disc_type = Convert.ToDouble(ds.Tables[0].Rows[i]["disc_type"].ToString());
                        objs[i].offer_discount = Convert.ToDouble(ds.Tables[0].Rows[i]["offer_discount"].ToString());
                        objs[i].total_price = Convert.ToDouble(ds.Tables[0].Rows[i]["total_price"].ToString());
                        objs[i].total_disc = Convert.ToDouble(ds.Tables[0].Rows[i]["total_disc"].ToString());
                        objs[i].total_final_price = Convert.ToDouble(ds.Tables[0].Rows[i]["total_final_price"].ToString());
                        objs[i].shw_disc = Convert.ToDouble(ds.Tables[0].Rows[i]["shw_disc"].ToString());
                        objs[i].pmt_amt = Convert.ToDouble(ds.Tables[0].Rows[i]["pmt_amt"].ToString());
                        objs[i].offer_no = Convert.ToDouble(ds.Tables[0].Rows[i]["offer_no"].ToString());
                        objs[i].inv_no = ds.Tables[0].Rows[i]["inv_no"].ToString();
                        // Copied with plain ToString, unlike the "u" form used by GetInvoiceHdrs.
                        objs[i].trn_dt = ds.Tables[0].Rows[i]["trn_dt"].ToString();
                        objs[i].loc_code = ds.Tables[0].Rows[i]["loc_code"].ToString();
                        objs[i].others = ds.Tables[0].Rows[i]["others"].ToString();
                        objs[i].user_code = ds.Tables[0].Rows[i]["user_code"].ToString();
                        objs[i].remarks = ds.Tables[0].Rows[i]["remarks"].ToString();
                        objs[i].offline_inv_no = ds.Tables[0].Rows[i]["offline_inv_no"].ToString();
                        // Uses the inv_no already copied above, so details match this row's
                        // header.
                        objs[i].det = Inv_det.GetInvoiceDetByInvNo2(objs[i].inv_no); ;
                        objs[i].cust_name = ds.Tables[0].Rows[i]["custm_name"].ToString();
                        objs[i].cust_phone = ds.Tables[0].Rows[i]["phone1"].ToString();
                    }
                }
                return objs;
            }
            catch (Exception ex)
            {
                // i is scoped to the loop here, so unlike GetInvoiceHdrs the failing row index is
                // not reported.
                Inv_hdr[] NullObjs = new Inv_hdr[1];
                NullObjs[0] = new Inv_hdr();
                NullObjs[0].Offline_inv_no = ex.Message;
                return NullObjs;
            }
        }

        /// <summary>
        /// Same mapping as GetInvoiceHdrByPhone, but matches custm_name exactly and orders newest
        /// first by trn_dt. The N prefix makes the literal Unicode, so names outside the server's
        /// default code page compare as typed.
        /// </summary>
        public static Inv_hdr[] GetInvoiceHdrByName(string name)
        {
            int rs = 0;
            Inv_hdr[] objs = null;
            DataSet ds = SQL_HELLPER.Data_Set(ref rs, "select distinct r.custm_code,disc_type,offer_discount,total_price,total_disc,total_final_price,phone1,\r\n" +
                                                                     "shw_disc,pmt_amt,offer_no,inv_no,trn_dt,loc_code,user_code,remarks,offline_inv_no,custm_name,r.others  \r\n" +
                                                            "from [tbl_sal_invoice_hdr] r inner join [tbl_mst_customer] c on r.custm_code=c.custm_code \r\n" +
                                                            "where custm_name=N'" + SqlText(name) + "' order by trn_dt desc", null, "showman");
            try
            {
                if (Control.CheckDataSet(ds))
                {
                    objs = new Inv_hdr[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < objs.Length; i++)
                    {
                        objs[i] = new Inv_hdr();

                        objs[i].custm_code = Convert.ToDouble(ds.Tables[0].Rows[i]["custm_code"].ToString());
                        objs[i].disc_type = Convert.ToDouble(ds.Tables[0].Rows[i]["disc_type"].ToString());
                        objs[i].offer_discount = Convert.ToDouble(ds.Tables[0].Rows[i]["offer_discount"].ToString());
                        objs[i].total_price = Convert.ToDouble(ds.Tables[0].Rows[i]["total_price"].ToString());
                        objs[i].total_disc = Convert.ToDouble(ds.Tables[0].Rows[i]["total_disc"].ToString());
                        objs[i].total_final_price = Convert.ToDouble(ds.Tables[0].Rows[i]["total_final_price"].ToString());
                        objs[i].shw_disc = Convert.ToDouble(ds.Tables[0].Rows[i]["shw_disc"].ToString());
                        objs[i].pmt_amt = Convert.ToDouble(ds.Tables[0].Rows[i]["pmt_amt"].ToString());
                        objs[i].offer_no = Convert.ToDouble(ds.Tables[0].Rows[i]["offer_no"].ToString());
                        objs[i].inv_no = ds.Tables[0].Rows[i]["inv_no"].ToString();
                        objs[i].trn_dt = ds.Tables[0].Rows[i]["trn_dt"].ToString();
                        objs[i].loc_code = ds.Tables[0].Rows[i]["loc_code"].ToString();
                        objs[i].others = ds.Tables[0].Rows[i]["others"].ToString();
                        objs[i].user_code = ds.Tables[0].Rows[i]["user_code"].ToString();
                        objs[i].remarks = ds.Tables[0].Rows[i]["remarks"].ToString();
                        objs[i].offline_inv_no = ds.Tables[0].Rows[i]["offline_inv_no"].ToString();
                        objs[i].det = Inv_det.GetInvoiceDetByInvNo2(objs[i].inv_no); ;
                        objs[i].cust_name = ds.Tables[0].Rows[i]["custm_name"].ToString();
                        objs[i].cust_phone = ds.Tables[0].Rows[i]["phone1"].ToString();
                    }
                }
                return objs;
            }
            catch (Exception ex)
            {
                Inv_hdr[] NullObjs = new Inv_hdr[1];
                NullObjs[0] = new Inv_hdr();
                NullObjs[0].Offline_inv_no = ex.Message;
                return NullObjs;
            }
        }


        /// <summary>
        /// Returns the header of an invoice that has a detail line with the given mobile_slno, or
        /// null when none does. The query has no ORDER BY, so if several invoices match, which one
        /// lands in row 0 is not fixed. On a conversion error the returned object carries the
        /// exception message in Offline_inv_no.
        /// </summary>
        public static Inv_hdr GetInvoiceHdrBySerial(string mobile_slno)
        {
            int rs = 0;
            Inv_hdr obj = null;
            DataSet ds = SQL_HELLPER.Data_Set(ref rs, "select r.custm_code,disc_type,offer_discount,total_price,total_disc,total_final_price,phone1,\r\n" +
                                                                     "shw_disc,pmt_amt,offer_no,inv_no,trn_dt,loc_code,user_code,remarks,offline_inv_no,custm_name,r.others  \r\n" +
                                                            "from [tbl_sal_invoice_hdr] r inner join [tbl_mst_customer] c on r.custm_code=c.custm_code \r\n" +
                                                            "where inv_no in (select inv_no from tbl_sal_invoice_det where mobile_slno='" + SqlText(mobile_slno) + "');", null, "showman");
            try
            {
                if (Control.CheckDataSet(ds))
                {
                    obj = new Inv_hdr();

                    obj.custm_code = Convert.ToDouble(ds.Tables[0].Rows[0]["custm_code"].ToString());
                    obj.disc_type = Convert.ToDouble(ds.Tables[0].Rows[0]["disc_type"].ToString());
                    obj.offer_discount = Convert.ToDouble(ds.Tables[0].Rows[0]["offer_discount"].ToString());
                    obj.total_price = Convert.ToDouble(ds.Tables[0].Rows[0]["total_price"].ToString());
                    obj.total_disc = Convert.ToDouble(ds.Tables[0].Rows[0]["total_disc"].ToString());
                    obj.total_final_price = Convert.ToDouble(ds.Tables[0].Rows[0]["total_final_price"].ToString());
                    obj.shw_disc = Convert.ToDouble(ds.Tables[0].Rows[0]["shw_disc"].ToString());
                    obj.pmt_amt = Convert.ToDouble(ds.Tables[0].Rows[0]["pmt_amt"].ToString());
                    obj.offer_no = Convert.ToDouble(ds.Tables[0].Rows[0]["offer_no"].ToString());
                    obj.inv_no = ds.Tables[0].Rows[0]["inv_no"].ToString();
                    obj.trn_dt = ds.Tables[0].Rows[0]["trn_dt"].ToString();
                    obj.loc_code = ds.Tables[0].Rows[0]["loc_code"].ToString();
                    obj.others = ds.Tables[0].Rows[0]["others"].ToString();
                    obj.user_code = ds.Tables[0].Rows[0]["user_code"].ToString();
                    obj.remarks = ds.Tables[0].Rows[0]["remarks"].ToString();
                    obj.offline_inv_no = ds.Tables[0].Rows[0]["offline_inv_no"].ToString();
                    // Details are fetched for the same inv_no that was read from this row.
                    obj.det = Inv_det.GetInvoiceDetByInvNo2(ds.Tables[0].Rows[0]["inv_no"].ToString());
                    obj.cust_name = ds.Tables[0].Rows[0]["custm_name"].ToString();
                    obj.cust_phone = ds.Tables[0].Rows[0]["phone1"].ToString();
                }
                return obj;
            }
            catch (Exception ex)
            {
                return new Inv_hdr() { Offline_inv_no = ex.Message };
            }
        }
        /// <summary>
        /// Calls spr_use_coupon_for_showman for an invoice and coupon and returns a readable status
        /// text instead of a code.
        /// </summary>
        public static string UseCoupon(string inv_no, string coupon_no)
        {
            try
            {
                int rs = 0;
                string res = "";
                SqlParameter[] par = new SqlParameter[]
                        {
                            new SqlParameter("@inv_no",inv_no),
                            new SqlParameter("@coupon_no",coupon_no),
                            new SqlParameter("@coupon_amount",SqlDbType.Int)
                        };
                // The direction must be set before the call, or the procedure's amount would not
                // be read back into par[2].
                par[2].Direction = ParameterDirection.Output;
                int x = SQL_HELLPER.Non_Query(ref rs, "spr_use_coupon_for_showman", par, "showman");
                if (x > 0)
                {
                    // The output is read only after a positive result. An amount of 50 yields
                    // "...Coupon Amount : 50", and a DBNull output would print as an empty amount.
                    res = "Use Coupon Done Successfully...Coupon Amount : " + par[2].Value.ToString();
                }
                else
                {
                    // A zero or negative helper result gives this fixed text; the output value is
                    // not read.
                    res = "Use Coupon Failed";
                }
                return res;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Returns the stored procedure's raw DataSet without mapping it into Inv_hdr objects.
        /// Callers must read the columns themselves.
        /// </summary>
        public static DataSet GetInvoiceHdrByInvNo(string inv_no)
        {
            try
            {
                int rs = 0;
                SqlParameter[] par = new SqlParameter[]
                {
                    new SqlParameter("@inv_no", inv_no)
                    
                };
                return SQL_HELLPER.Data_Set(ref rs, "spr_get_invoice_hdr_by_inv_no", par, "showman");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Doubles each single quote so a value stays inside one quoted SQL literal: O'Neil becomes
        /// O''Neil. A null input returns null, and concatenating null into the query text
        /// contributes nothing, so the literal becomes ''.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
