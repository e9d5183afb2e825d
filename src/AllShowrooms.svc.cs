/*
 * Reads showroom names and phone numbers, and one day's service takings, from the "showman"
 * database, and shapes them into AllShowrooms objects that a service can return as data contracts.
 * GetAllShowrooms splits each wide table row, which holds up to four location/phone pairs, into
 * separate objects. GetLocName builds one object per qualifying location row. GetService builds
 * its SQL by putting text through SqlText, and GetAllShowroomsDS returns the raw DataSet. Every
 * method is static and keeps no state between calls.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Web;
using System.Data;

namespace DorviRa
{
    [DataContract]
    [Serializable]
    public class AllShowrooms
    {
        [DataMember]
        public string loc_name { get; set; }

        [DataMember]
        public string phone { get; set; }

        public AllShowrooms() { }

        /// <summary>
        /// Phone comes first and the name second, so callers must pass the row columns in that
        /// order.
        /// </summary>
        public AllShowrooms(string phone, string loc_name) {
            this.loc_name = loc_name;
            this.phone = phone;
        }

        /// <summary>
        /// Sizes the array at four slots per row, the most a row can give, and fills it from the
        /// front with a running counter. Pairs whose location is "-" are skipped, and any slots
        /// left over at the end stay null. For example, two rows where the first has Loc3 and Loc4
        /// set to "-" give an array of 8 holding 6 objects followed by 2 nulls. Returns null when
        /// Control.CheckDataSet rejects the result.
        /// </summary>
        public static AllShowrooms[] GetAllShowrooms()
        {
            AllShowrooms[] result = null;
            int status = 0;
            DataSet ds = new DataSet();
            string sql = @"SELECT [Loc1],[Phone1],[Loc2],[Phone2],[Loc3],[Phone3],[Loc4],[Phone4]
                     FROM [tbl_all_showrooms]";

            ds = SQL_HELLPER.Data_Set(ref status, sql, db: "showman");

            if (Control.CheckDataSet(ds))
            {
                result = new AllShowrooms[ds.Tables[0].Rows.Count * 4];
                int counter = 0;
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    // Columns are read by position: each even index is a location and the odd
                    // index after it is that location's phone.
                    if (ds.Tables[0].Rows[i][0].ToString()!="-")
                    {
                        AllShowrooms item = new AllShowrooms(ds.Tables[0].Rows[i][1].ToString(),
                                            ds.Tables[0].Rows[i][0].ToString());
                        result[counter] = item;
                        counter++;
                    }
                    if (ds.Tables[0].Rows[i][2].ToString() != "-")
                    {
                        AllShowrooms item1 = new AllShowrooms(ds.Tables[0].Rows[i][3].ToString(),
                                            ds.Tables[0].Rows[i][2].ToString());
                        result[counter] = item1;
                        counter++;
                    }
                    if (ds.Tables[0].Rows[i][4].ToString() != "-")
                    {
                        AllShowrooms item2 = new AllShowrooms(ds.Tables[0].Rows[i][5].ToString(),
                                            ds.Tables[0].Rows[i][4].ToString());
                        result[counter] = item2;
                        counter++;
                    }
                    if (ds.Tables[0].Rows[i][6].ToString() != "-")
                    {
                        AllShowrooms item3 = new AllShowrooms(ds.Tables[0].Rows[i][7].ToString(),
                                            ds.Tables[0].Rows[i][6].ToString());
                        result[counter] = item3;
                        counter++;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the query result without shaping it, holding three of the location/phone pairs.
        /// </summary>
        public static DataSet GetAllShowroomsDS()
        {
            int status = 0;
            string sql = @"SELECT [Loc1],[Phone1],[Loc2],[Phone2],[Loc3],[Phone3]
                     FROM [tbl_all_showrooms]";

            return SQL_HELLPER.Data_Set(ref status, sql, db: "showman");
        }

        /// <summary>
        /// Totals the day's service invoices for the location and for every child listed for it in
        /// tbl_Rel_Loc. The total is spare, workshop and labour charges less maintenance and
        /// showroom discounts. A DATEDIFF of 0 days keeps invoices whose trn_dt falls on the same
        /// calendar day as date. ISNULL turns an empty sum into 0, so -1 is returned only when the
        /// scalar call itself yields null or DBNull.
        /// </summary>
        public static double GetService(string loc_code, string date)
        {
            int status = 0;
            string sql = @"SELECT isnull(SUM(spare_charge_total+wksp_charge+labour_charge-maintenance_disc-tbl_ser_invoice_hdr.shw_disc),0) 
                    FROM tbl_ser_invoice_hdr
                    WHERE (tbl_ser_invoice_hdr.loc_code in (select child from tbl_Rel_Loc where parent='" + SqlText(loc_code) + @"')  or tbl_ser_invoice_hdr.loc_code='" + SqlText(loc_code) + @"' ) 
										AND DATEDIFF(day,trn_dt,'"+SqlText(date)+@"')=0";
            object result_obj = SQL_HELLPER.Scalar(ref status, sql, db: "showman");
            if (result_obj == null || result_obj == DBNull.Value)
            {
                return -1;
            }
            return Convert.ToDouble(result_obj);
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a quoted SQL literal, so O'Hara
        /// becomes O''Hara. Null becomes an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Builds one object per location that is active, has loc_type S and has loc_type2 R,
        /// reading columns by name. Returns null when Control.CheckDataSet rejects the result.
        /// </summary>
        public static AllShowrooms[] GetLocName()
        {
            AllShowrooms[] result = null;
            int status = 0;
            DataSet ds = new DataSet();
            string sql = @"SELECT phone,loc_name from tbl_mst_location where active='Y' and loc_type='S' and loc_type2='R'";

            ds = SQL_HELLPER.Data_Set(ref status, sql, db: "showman");

            if (Control.CheckDataSet(ds))
            {
                result = new AllShowrooms[ds.Tables[0].Rows.Count];
                for (int i = 0; i < result.Length; i++)
                {
                    AllShowrooms item = new AllShowrooms(ds.Tables[0].Rows[i]["phone"].ToString(),ds.Tables[0].Rows[i]["loc_name"].ToString());
                    result[i] = item;
                }
            }
            return result;
        }
    }
}
