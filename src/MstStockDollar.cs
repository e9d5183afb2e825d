using System;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.Serialization;

namespace DorviRa
{
    /// <summary>
    /// A stock on hand at a location with its price there and that price in dollars.
    /// </summary>
    [DataContract]
    [Serializable]
    public class MstStockDollar
    {
        [DataMember]
        public string stk_code { get; set; }

        [DataMember]
        public string stk_desc { get; set; }

        [DataMember]
        public int qty { get; set; }

        [DataMember]
        public double price { get; set; }

        [DataMember]
        public double dollar_price { get; set; }

        public MstStockDollar()
        { }
        public MstStockDollar(string stk_code, string stk_desc, int qty, double price, double dollar_price)
        {
            this.stk_code = stk_code;
            this.stk_desc = stk_desc;
            this.qty = qty;
            this.price = price;
            this.dollar_price = dollar_price;
        }

        /// <summary>
        /// The dollar rate (local currency per dollar), range1 of the 'dollarprice' range; null when not set.
        /// </summary>
        public static string GetDollarPrice()
        {
            int count = 0;
            object o = SQL_HELLPER.Scalar(ref count, "select range1 from tbl_mst_ranges where type_code='dollarprice'", null, "showman");
            return (o == null || o == DBNull.Value) ? null : o.ToString();
        }

        /// <summary>
        /// The "SL" stocks on hand at the location with their price there (price group and location type)
        /// and that price in dollars at the current rate (0 without a rate).
        /// </summary>
        public static MstStockDollar[] GetMstStockDollar(string loc_code)
        {
            MstStockDollar[] results = null;
            int count = 0;
            double rate;
            double.TryParse(GetDollarPrice(), out rate);
            DataSet ds = SQL_HELLPER.Data_Set(ref count, @"select h.stk_code, s.stk_desc, h.qty, isnull(dbo.fn_loc_price(h.stk_code, h.loc_code), 0) price
                          from tbl_gen_stock_on_hand h inner join tbl_mst_stock s on s.stk_code = h.stk_code
                          where h.loc_code = @loc_code and h.mobile_type = 'SL' and h.qty > 0 order by h.stk_code", new SqlParameter[] { new SqlParameter("@loc_code", loc_code ?? "") }, "showman");

            if (Control.CheckDataSet(ds))
            {
                results = new MstStockDollar[ds.Tables[0].Rows.Count];
                for (int i = 0; i < results.Length; i++)
                {
                    double price = Convert.ToDouble(ds.Tables[0].Rows[i]["price"]);
                    results[i] = new MstStockDollar(ds.Tables[0].Rows[i]["stk_code"].ToString(),
                                                    ds.Tables[0].Rows[i]["stk_desc"].ToString(),
                                                    Convert.ToInt32(ds.Tables[0].Rows[i]["qty"]),
                                                    price,
                                                    rate > 0 ? Math.Round(price / rate, 2) : 0);
                }
            }
            return results;
        }
    }
}
