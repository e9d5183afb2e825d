/*
 * Reads warranty records joined to stock descriptions, either as a location's whole list or one
 * serial at a time, and sums store quantity for a stock description. Each method builds SQL text
 * from quote-doubled input, runs it through SQL_HELLPER and copies the rows into GenWarranty
 * objects. Date columns are rewritten in the "u" format, so every date string has the same
 * sortable shape. The list method ends its array with a marker object whose text fields are all
 * "Done", so a filled array always has that marker last. No state is kept between calls.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Web;

namespace DorviRa
{
    [DataContract]
    [Serializable]
    public class GenWarranty
    {
        [DataMember]
        public string mobile_slno { get; set; }

        [DataMember]
        public string loc_code { get; set; }

        [DataMember]
        public string model_code { get; set; }

        [DataMember]
        public string stk_code { get; set; }

        [DataMember]
        public string mobile_type { get; set; }

        [DataMember]
        public string wty_start_dt { get; set; }

        [DataMember]
        public string wty_end_dt { get; set; }

        [DataMember]
        public string upd_dt { get; set; }

        [DataMember]
        public string created_dt { get; set; }

        [DataMember]
        public string fcc_set { get; set; }

        [DataMember]
        public string void_wty { get; set; }

        [DataMember]
        public string stk_desc { get; set; }

        [DataMember]
        public string price { get; set; }

        [DataMember]
        public string Encrypted_code { get; set; }

        

        public GenWarranty() { }

        /// <summary>
        /// Sets only the serial number; every other field stays null.
        /// </summary>
        public GenWarranty(string mobile_slno)
        {
            this.mobile_slno = mobile_slno;
        }

        /// <summary>
        /// Twelve-value form used by GetGenWarrantyBySerial; Encrypted_code and created_dt stay
        /// null.
        /// </summary>
        public GenWarranty(string mobile_slno, string loc_code, string stk_code, string mobile_type, string wty_start_dt,
                            string wty_end_dt, string upd_dt, string fcc_set, string void_wty, string model_code, string stk_desc, string price)
        {
            this.mobile_slno = mobile_slno;
            this.loc_code = loc_code;
            this.stk_code = stk_code;
            this.mobile_type = mobile_type;
            this.wty_start_dt = wty_start_dt;
            this.wty_end_dt = wty_end_dt;
            this.upd_dt = upd_dt;
            this.fcc_set = fcc_set;
            this.void_wty = void_wty;
            this.model_code = model_code;
            this.stk_desc = stk_desc;
            this.price = price;
        }

        /// <summary>
        /// Fourteen-value form used by GetGenWarranty for both data rows and the "Done" marker. The
        /// argument order differs from the property order: model_code, stk_desc and price come
        /// after void_wty.
        /// </summary>
        public GenWarranty(string mobile_slno, string loc_code, string stk_code, string mobile_type, string wty_start_dt,
                            string wty_end_dt, string upd_dt, string fcc_set, string void_wty, string model_code, string stk_desc, string price,string encrypted_code,string created_dt)
        {
            this.mobile_slno = mobile_slno;
            this.loc_code = loc_code;
            this.stk_code = stk_code;
            this.mobile_type = mobile_type;
            this.wty_start_dt = wty_start_dt;
            this.wty_end_dt = wty_end_dt;
            this.upd_dt = upd_dt;
            this.fcc_set = fcc_set;
            this.void_wty = void_wty;
            this.model_code = model_code;
            this.stk_desc = stk_desc;
            this.price = price;
            this.Encrypted_code = encrypted_code;
            this.created_dt = created_dt;
        }

       

        /// <summary>
        /// Get warranty records of a location, followed by a "Done" end marker
        /// </summary>
        /// <param name="loc_code">location code</param>
        /// <returns></returns>
        public static GenWarranty[] GetGenWarranty(string loc_code)
        {
            GenWarranty[] results = null;
            int count = 0;
            // Quotes are doubled once here, and the same value is spliced into all three parts of
            // the union below.
            string safeLoc = (loc_code ?? "").Replace("'", "''");
            // The query unites three parts, all for this location and mobile_type 'SL'. The first
            // takes descriptions without SRV, excluding model APPINSTALL. The second takes SRV
            // descriptions other than "_(SRV)" or "-(SRV)" ones, with active='Y' and RowNo at most
            // 11; rows are numbered per stk_code inside the subquery, before the joins and other
            // filters, so fewer than 11 may survive. The third takes all "-(SRV)" descriptions.
            // [_] and [-] make LIKE match those characters literally, UNION drops duplicate rows,
            // and UPPER lets codes that differ only in case join.
            System.Data.DataSet ds = SQL_HELLPER.Data_Set(ref count, @"select w.mobile_slno, w.loc_code, w.stk_code,w.model_code,
                            mobile_type, wty_start_dt, wty_end_dt, w.upd_dt, fcc_set,
                            void_wty,s.stk_desc,code encrypted_code,w.created_dt
                    from tbl_gen_warranty w inner join tbl_mst_stock s on UPPER(w.stk_code)= UPPER(s.stk_code)
					left join tbl_encrypted_serials es on w.mobile_slno = es.mobile_slno 
							 where loc_code='" + safeLoc + "' and mobile_type='SL' and w.model_code<>'APPINSTALL' and stk_desc not like '%SRV%'\r\n                    union \r\n                    SELECT t.mobile_slno, t.loc_code, t.stk_code,t.model_code,\r\n                            mobile_type, wty_start_dt, wty_end_dt, t.upd_dt, fcc_set,\r\n                            void_wty,s.stk_desc,code encrypted_code,t.created_dt\r\n                     FROM (\r\n                        SELECT mobile_slno, loc_code, w.stk_code,w.model_code,\r\n                            mobile_type, wty_start_dt, wty_end_dt, w.upd_dt, fcc_set,w.created_dt,\r\n                            void_wty, ROW_NUMBER() \r\n                        over (\r\n                            PARTITION BY stk_code \r\n                            order by stk_code\r\n                        ) AS RowNo \r\n                        FROM tbl_gen_warranty w where loc_code='" + safeLoc + "' and mobile_type='SL'\r\n                    ) t inner join tbl_mst_stock s on UPPER(t.stk_code)= UPPER(s.stk_code) left join tbl_encrypted_serials es on t.mobile_slno = es.mobile_slno \r\n                    where RowNo<=11 and active='Y' and stk_desc like '%SRV%' and stk_desc not like '%[_](SRV)%' and stk_desc not like '%[-](SRV)%'\r\n                    union\r\n                    select w.mobile_slno, loc_code, w.stk_code,w.model_code,\r\n                            mobile_type, wty_start_dt, wty_end_dt, w.upd_dt, fcc_set,\r\n                            void_wty,s.stk_desc,code encrypted_code,w.created_dt\r\n                     from tbl_gen_warranty w inner join tbl_mst_stock s on UPPER(w.stk_code)= UPPER(s.stk_code) left join tbl_encrypted_serials es on w.mobile_slno = es.mobile_slno \r\n\t\t\t\t\t\t\t where loc_code='" + safeLoc + "' and mobile_type='SL' and stk_desc like '%[-](SRV)%'", null, "showman");

            if (Control.CheckDataSet(ds))
            {
                // One extra slot holds the end marker. For 3 rows the array has length 4: indices
                // 0 to 2 come from rows 0 to 2, and index 3 is the marker. When the data set is
                // rejected, null is returned and there is no marker.
                results = new GenWarranty[ds.Tables[0].Rows.Count + 1];
                for (int i = 0; i < results.Length; i++)
                {
                    GenWarranty warrantyObj = null;
                    // Every index except the last maps to the row of the same index, which stays
                    // in range because the array is exactly one longer than the row count.
                    if (i != results.Length - 1)
                    {
                        // Price is passed as "" because this query has no price column.
                        // Convert.ToDateTime throws on a DBNull value, so upd_dt and created_dt
                        // must be filled in every returned row; "u" renders them as yyyy-MM-dd
                        // HH:mm:ssZ.
                        warrantyObj = new GenWarranty(ds.Tables[0].Rows[i]["mobile_slno"].ToString(),
                                                            ds.Tables[0].Rows[i]["loc_code"].ToString(),
                                                            ds.Tables[0].Rows[i]["stk_code"].ToString(),
                                                            ds.Tables[0].Rows[i]["mobile_type"].ToString(),
                                                            ds.Tables[0].Rows[i]["wty_start_dt"].ToString(),
                                                            ds.Tables[0].Rows[i]["wty_end_dt"].ToString(),
                                                            Convert.ToDateTime(ds.Tables[0].Rows[i]["upd_dt"]).ToString("u"),
                                                            ds.Tables[0].Rows[i]["fcc_set"].ToString(),
                                                            ds.Tables[0].Rows[i]["void_wty"].ToString(),
                                                            ds.Tables[0].Rows[i]["model_code"].ToString(),
                                                            ds.Tables[0].Rows[i]["stk_desc"].ToString(),
                                                            "",
                                                            ds.Tables[0].Rows[i]["encrypted_code"].ToString(),
                                                            Convert.ToDateTime(ds.Tables[0].Rows[i]["created_dt"]).ToString("u")
                                                            );
                    }
                    else
                    {
                        // The marker puts "Done" in every text field and a fixed date, in the same
                        // "u" format, in both date fields, so its dates have the same shape as
                        // real rows.
                        warrantyObj = new GenWarranty("Done", "Done", "Done", "Done", "Done",
                            "Done", Convert.ToDateTime("1993-02-20").ToString("u"), "Done", "Done", "Done", "Done", "Done","Done",Convert.ToDateTime("1993-02-20").ToString("u"));
                    }
                    results[i] = warrantyObj;
                }

            }
            return results;
        }

        /// <summary>
        /// Get warranty record with location price by serial number
        /// </summary>
        /// <param name="mobile_slno">serial number</param>
        /// <returns>warranty object</returns>
        public static GenWarranty GetGenWarrantyBySerial(string mobile_slno, string loc_code)
        {
            GenWarranty results = null;
            int count = 0;
            // Quotes in the serial are doubled; a null serial becomes empty text.
            string safeSerial = (mobile_slno ?? "").Replace("'", "''");
            // Price depends on the location's price_group and loc_type2. With 'V', groups 1 to 3
            // pick ws_price, ws_price2 or ws_price3; with 'R', they pick sel_price, shw_price2 or
            // shw_price3; anything else, such as group 4, gives '0'. For example, group 2 with 'R'
            // yields shw_price2. The stock join here is an exact match, and the location inner
            // join drops warranties whose location is missing from tbl_mst_location.
            System.Data.DataSet ds = SQL_HELLPER.Data_Set(ref count, @"select mobile_slno, w.loc_code, w.stk_code,w.model_code,
                            mobile_type, wty_start_dt, wty_end_dt, w.upd_dt, fcc_set,
                            void_wty,stk_desc, case when l.price_group=1 and loc_type2='V' then s.ws_price
											when l.price_group=2 and loc_type2='V' then s.ws_price2
											when l.price_group=3 and loc_type2='V' then s.ws_price3
											when l.price_group=1 and loc_type2='R' then s.sel_price
											when l.price_group=2 and loc_type2='R' then s.shw_price2
											when l.price_group=3 and loc_type2='R' then s.shw_price3
											else '0' end as price
                    from tbl_gen_warranty w inner join tbl_mst_stock s on w.stk_code=s.stk_Code
						                    inner join tbl_mst_location l on w.loc_code=l.loc_code
                      where w.model_code<>'APPINSTALL' and stk_desc not like '%SRV%' and mobile_slno='" + safeSerial + "' ;", null, "showman");

            // Only the first row is read, so extra matches are ignored. The result is null when
            // the data set is rejected.
            if (Control.CheckDataSet(ds))
            {
                results = new GenWarranty(ds.Tables[0].Rows[0]["mobile_slno"].ToString(),
                                                       ds.Tables[0].Rows[0]["loc_code"].ToString(),
                                                       ds.Tables[0].Rows[0]["stk_code"].ToString(),
                                                       ds.Tables[0].Rows[0]["mobile_type"].ToString(),
                                                       ds.Tables[0].Rows[0]["wty_start_dt"].ToString(),
                                                       ds.Tables[0].Rows[0]["wty_end_dt"].ToString(),
                                                       Convert.ToDateTime(ds.Tables[0].Rows[0]["upd_dt"]).ToString("u"),
                                                       ds.Tables[0].Rows[0]["fcc_set"].ToString(),
                                                       ds.Tables[0].Rows[0]["void_wty"].ToString(),
                                                       ds.Tables[0].Rows[0]["model_code"].ToString(),
                                                       ds.Tables[0].Rows[0]["stk_desc"].ToString(),
                                                       ds.Tables[0].Rows[0]["price"].ToString());

            }
            return results;
        }

        /// <summary>
        /// Sums stock on hand over active locations with loc_type 'S' and loc_type2 'R', for every
        /// stock code whose description equals stock_desc exactly, and returns the total as text.
        /// </summary>
        public static string CheckQty(string stock_desc)
        {
            try
            {
                int count = 0;
                // isnull turns an empty sum into 0, so a description with no match or no stock
                // yields 0 from the query itself. Quotes are doubled, and null becomes empty text.
                string sql = "select isnull(sum(qty),0) qty from tbl_gen_stock_on_hand h inner join tbl_mst_location l on h.loc_code = l.loc_code where l.loc_type='S' and loc_type2='R' and l.active='Y' and h.stk_code in (select stk_code from tbl_mst_stock where stk_desc = '" + (stock_desc ?? "").Replace("'", "''") + "')";
                object obj = SQL_HELLPER.Scalar(ref count, sql, null, "showman");

                // A null result or empty text falls back to "0", so a normal return is never null
                // or empty.
                if (obj != null && obj.ToString() != "")
                {
                    return obj.ToString();
                }
                return "0";
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        
    }

}
