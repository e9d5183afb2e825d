/*
 * Loads the non-zero stock-on-hand rows of one location, limited to mobile_type 'SL', and returns
 * them as serializable GenStock objects. GetgenStockOnHand builds the SQL text and runs it through
 * SQL_HELLPER.Data_Set. Only when Control.CheckDataSet accepts the result does it copy each row of
 * the first table into an object through the four-argument constructor.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Web;

namespace DorviRa
{
    [DataContract]
    [Serializable]
    public class GenStock
    {
        [DataMember]
        public string loc_code { get; set; }

        [DataMember]
        public string stk_code { get; set; }

        [DataMember]
        public string mobile_type { get; set; }

        [DataMember]
        public string qty { get; set; }

        public GenStock()
        { }

        public GenStock(string loc_code, string stk_code, string mobile_type, string qty)
        {
            this.loc_code = loc_code;
            this.stk_code = stk_code;
            this.mobile_type = mobile_type;
            this.qty = qty;

        }


        /// <summary>
        /// Get Stock on hand
        /// </summary>
        /// <param name="loc_code">Location code</param>
        /// <returns>Stock on hand list</returns>
        public static GenStock[] GetgenStockOnHand(string loc_code)
        {
            GenStock[] results = null;
            int count = 0;
            // Single quotes are doubled so the value stays inside the quoted literal. A null
            // location becomes empty text, which matches only rows whose loc_code is empty.
            string safeLoc = (loc_code ?? "").Replace("'", "''");
            System.Data.DataSet ds = SQL_HELLPER.Data_Set(ref count, @"select loc_code, stk_code,  mobile_type,
                         qty from tbl_gen_stock_on_hand where loc_code='" + safeLoc + "' and mobile_type='SL' and qty<>0;", null, "showman");

            if (Control.CheckDataSet(ds))
            {
                // There is one slot per row and no end marker, unlike GetGenWarranty. A rejected
                // data set leaves results null rather than an empty array.
                results = new GenStock[ds.Tables[0].Rows.Count];
                for (int i = 0; i < results.Length; i++)
                {
                    GenStock genStockObj = new GenStock(ds.Tables[0].Rows[i]["loc_code"].ToString(),
                                                            ds.Tables[0].Rows[i]["stk_code"].ToString(),
                                                            ds.Tables[0].Rows[i]["mobile_type"].ToString(),
                                                            ds.Tables[0].Rows[i]["qty"].ToString());
                    results[i] = genStockObj;
                }

            }
            return results;
        }

       

    }

}
