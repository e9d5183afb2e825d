/*
 * Describes one stock item as a serializable data contract of codes, description, flags and many
 * price tiers, and loads such items from the database through static methods. Each query goes
 * through SQL_HELLPER with the same final argument. Rows are mapped only when Control.CheckDataSet
 * accepts the returned data set; otherwise the methods return null. GetMstStock, GetStock and
 * GetMstStocksByDesc fill the 21-argument constructor from each row and append one extra "Done"
 * sentinel element, while GetMstStockByBrandAndCat and GetStockByModel return exactly one element
 * per row. Text queries splice caller strings in after EscapeSqlLiteral doubles their single
 * quotes; the other calls bind SqlParameter arrays.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Runtime.Serialization;

namespace DorviRa
{
    /// <summary>
    /// mst_stock
    /// </summary>
    [DataContract]
    [Serializable]
    public class MstStock
    {

        #region fields




        #endregion

        #region properties
        /// <summary>
        ///stk_code varchar(50)=50
        /// </summary>
        [DataMember]
        public string stk_code { get; set; }
        /// <summary>
        ///stk_desc varchar(100)=100
        /// </summary>
        [DataMember]
        public string stk_desc { get; set; }
        /// <summary>
        /// Gets or sets the device title.
        /// </summary>
        /// <value>
        /// The device title.
        /// </value>
        [DataMember]
        public string device_title { get; set; }
        /// <summary>
        /// cat_code varchar(2)=2
        /// </summary>
        [DataMember]
        public string cat_code { get; set; }
        /// <summary>
        ///model_code varchar(10)=10
        /// </summary>
        [DataMember]
        public string model_code { get; set; }
        /// <summary>
        ///upd_dt datetime=8
        /// </summary>
        [DataMember]
        public string upd_dt { get; set; }
        /// <summary>
        ///on_sale varchar(1)=1
        /// </summary>
        [DataMember]
        public string on_sale { get; set; }
        /// <summary>
        ///active varchar(1)=1
        /// </summary>
        [DataMember]
        public string active { get; set; }

        /// <summary>
        ///sell_price float=8
        /// </summary>
        [DataMember]
        public double sell_price { get; set; }
        /// <summary>
        ///ws_price float=8
        /// </summary>
        [DataMember]
        public double ws_price { get; set; }
        /// <summary>
        ///shelf_price float=8
        /// </summary>
        [DataMember]
        public double shelf_price { get; set; }
        /// <summary>
        ///shw_price2 float=8
        /// </summary>
        [DataMember]
        public double shw_price2 { get; set; }
        /// <summary>
        ///shw_price3 float=8
        /// </summary>
        [DataMember]
        public double shw_price3 { get; set; }
        /// <summary>
        ///shw_price4 float=8
        /// </summary>
        [DataMember]
        public double shw_price4 { get; set; }
        /// <summary>
        ///shw_price5 float=8
        /// </summary>
        [DataMember]
        public double shw_price5 { get; set; }
        /// <summary>
        ///shw_price6 float=8
        /// </summary>
        [DataMember]
        public double shw_price6 { get; set; }
        /// <summary>
        /// Column:loc_code varchar(5)=5
        /// </summary>
        [DataMember]
        public string Loc_code { get; set; }
        /// <summary>
        ///ws_price2 float=8
        /// </summary>
        [DataMember]
        public double ws_price2 { get; set; }
        /// <summary>
        ///ws_price3 float=8
        /// </summary>
        [DataMember]
        public double ws_price3 { get; set; }
        /// <summary>
        ///offer varchar(16)=16
        /// </summary>
        [DataMember]
        public string offer { get; set; }
        /// <summary>
        ///ws_price4 float=8
        /// </summary>
        [DataMember]
        public double ws_price4 { get; set; }
        /// <summary>
        ///ws_price5 float=8
        /// </summary>
        [DataMember]
        public double ws_price5 { get; set; }
        /// <summary>
        ///ws_price6 float=8
        /// </summary>
        [DataMember]
        public double ws_price6 { get; set; }
        /// <summary>
        /// Column:image_link varchar(4000)=2147483647
        /// </summary>
        [DataMember]
        public string image_link { get; set; }

        /// <summary>
        /// Column:brand_code varchar(5)=5
        /// </summary>
        [DataMember]
        public string brand_code { get; set; }

        #endregion


        #region ext properties


        #endregion
        #region constructors

        /// <summary>
        /// Leaves every string property null and every double at 0. MstStockByModel starts from
        /// this state and sets just two properties through an object initializer.
        /// </summary>
        public MstStock()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MstStock"/> class.
        /// </summary>
        /// <param name="brand_code">The brand_code.</param>
        /// <param name="cat_code">The cat_code.</param>
        public MstStock(string brand_code, string cat_code)
        {
            // Only brand_code and cat_code are set here. GetMstStockByBrandAndCat builds such an
            // instance just to carry its two filter values into the SqlParameters it sends.
            this.brand_code = brand_code;
            this.cat_code = cat_code;
        }
        /// <summary>
        /// Builds a lightweight item with only code and description set, which is the shape
        /// GetStockByModel returns for each row. Every other property keeps the default from the
        /// parameterless constructor.
        /// </summary>
        public static MstStock MstStockByModel(String stk_code, String stk_desc)
        {
            // Inside the object initializer the left-hand names bind to the properties and the
            // right-hand names to the method parameters, so renaming either side changes which one
            // is read.
            MstStock m = new MstStock()
            {
                stk_code = stk_code,
                stk_desc = stk_desc
            };
            return m;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MstStock"/> class.
        /// </summary>
        /// <param name="stk_code">The STK_code.</param>
        /// <param name="device_title">The device_title.</param>
        /// <param name="image_link">The image_link.</param>
        /// <param name="shelf_price">The shelf_price.</param>
        public MstStock(string stk_code, string device_title, string image_link, double shelf_price)
        {
            // Fills the four values a catalogue listing needs and leaves the rest at their
            // defaults. GetMstStockByBrandAndCat passes an already URL-encoded code here, so
            // stk_code on these instances can differ from the raw database value.
            this.stk_code = stk_code;
            this.device_title = device_title;
            this.image_link = image_link;
            this.shelf_price = shelf_price;


        }
        /// <summary>
        /// Initializes a new instance of the <see cref="MstStock"/> class.
        /// </summary>
        /// <param name="stk_code">The STK_code.</param>
        /// <param name="stk_desc">The STK_desc.</param>
        /// <param name="cat_code">The cat_code.</param>
        /// <param name="upd_dt">The upd_dt.</param>
        /// <param name="model_code">The model_code.</param>
        /// <param name="sell_price">The sell_price.</param>
        /// <param name="on_sale">The on_sale.</param>
        /// <param name="active">The active.</param>
        /// <param name="ws_price">The ws_price.</param>
        /// <param name="shelf_price">The shelf_price.</param>
        /// <param name="shw_price2">The shw_price2.</param>
        /// <param name="shw_price3">The shw_price3.</param>
        /// <param name="shw_price4">The shw_price4.</param>
        /// <param name="shw_price5">The shw_price5.</param>
        /// <param name="shw_price6">The shw_price6.</param>
        /// <param name="ws_price2">The ws_price2.</param>
        /// <param name="ws_price3">The ws_price3.</param>
        /// <param name="offer">The offer.</param>
        /// <param name="ws_price4">The ws_price4.</param>
        /// <param name="ws_price5">The ws_price5.</param>
        /// <param name="ws_price6">The ws_price6.</param>
        public MstStock(string stk_code, string stk_desc, string cat_code, string upd_dt, string model_code, string on_sale, string active, double sell_price, double ws_price, double shelf_price, double shw_price2, double shw_price3, double shw_price4, double shw_price5, double shw_price6, double ws_price2, double ws_price3, double ws_price4, double ws_price5, double ws_price6, string offer)
        {
            //stk_code varchar(50)=50
            this.stk_code = stk_code; //stk_code varchar(50)=50
            // The signature takes upd_dt before model_code, and on_sale and active before the
            // prices, which is not the order of the XML param list above. Most arguments share a
            // type (string or double), so a call site with swapped arguments still compiles and
            // silently stores values in the wrong properties; every loader below depends on this
            // exact order.
            this.stk_desc = stk_desc; //stk_desc varchar(100)=100
            this.cat_code = cat_code; //cat_code varchar(2)=2
            this.model_code = model_code; //model_code varchar(10)=10

            // upd_dt is kept as text. Every loader passes it already formatted with the "u"
            // pattern, yyyy-MM-dd HH:mm:ss followed by Z. That pattern appends the Z without
            // converting the time to UTC.
            this.upd_dt = upd_dt; //upd_dt datetime=8
            this.on_sale = on_sale; //on_sale varchar(1)=1
            this.active = active; //active varchar(1)=1
            // The property is named sell_price, but every loader in this class reads it from the
            // sel_price column.
            this.sell_price = sell_price; //sell_price float=8
            this.ws_price = ws_price; //ws_price float=8
            this.shelf_price = shelf_price; //shelf_price float=8
            this.shw_price2 = shw_price2; //shw_price2 float=8
            this.shw_price3 = shw_price3; //shw_price3 float=8
            this.shw_price4 = shw_price4; //shw_price4 float=8
            this.shw_price5 = shw_price5; //shw_price5 float=8
            this.shw_price6 = shw_price6; //shw_price6 float=8

            this.ws_price2 = ws_price2; //ws_price2 float=8
            this.ws_price3 = ws_price3; //ws_price3 float=8
            // Loaders that select isnull(s.offer, '') never pass null here. GetStock reads the raw
            // column instead, where a database NULL arrives as an empty string because DBNull's
            // ToString returns "".
            this.offer = offer; //offer varchar(16)=16
            this.ws_price4 = ws_price4; //ws_price4 float=8
            this.ws_price5 = ws_price5; //ws_price5 float=8
            this.ws_price6 = ws_price6; //ws_price6 float=8
        }


        #endregion
        #region static methods
        /// <summary>
        /// Escapes a value for use inside a quoted SQL string literal.
        /// </summary>
        /// <param name="value">The value.</param>
        private static string EscapeSqlLiteral(string value)
        {
            // Doubles each single quote so the value can sit between quotes in a T-SQL literal;
            // for example, ab'c becomes ab''c. Null passes through as null. String concatenation
            // then treats it as empty, so the spliced query compares against ''.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Gets the mst stock.
        /// </summary>
        /// <param name="loc_code">The loc_code.</param>
        public static MstStock[] GetMstStock(string loc_code)
        {
            // Stays null unless Control.CheckDataSet accepts the result. Callers must therefore
            // handle a null array as well as the sentinel-terminated one.
            MstStock[] MST = null;
            MstStock mst = null;
            // Builds today's date as day/month/year without zero padding; for example, day 5 of
            // month 3 gives "5/3/" plus the year. The fourth branch of the query reads this text
            // with CONVERT style 103, which expects that day-first order.
            string dt = DateTime.Today.Day.ToString() + "/" + DateTime.Today.Month.ToString() + "/" + DateTime.Today.Year.ToString();
            int aff = 0;
            // The five SELECTs return the same 24 columns in the same order, which UNION requires,
            // and UNION drops rows repeated across branches. Branch one takes warranty rows at the
            // given location or in category 09, at type S locations, with mobile_type SL or a
            // warranty update inside a window from two days ago to tomorrow, active and outside
            // categories 00, 05, 06, 11 and 12. Branch two adds category 00 items with positive
            // quantity on hand at type s locations. Branch three adds active items in categories
            // 03 or 10, or tagged (SRV). Branch four adds warranties starting after today. Branch
            // five adds category 06 codes beginning 21 or 24.
            String req = "SELECT DISTINCT " +
                            "  s.stk_code, s.stk_desc, s.cat_code, s.model_code, s.sel_price, s.on_sale, s.created_by, s.created_dt, " +
                            "  s.upd_by, s.upd_dt, s.active, s.ws_price, s.shelf_price, s.shw_price2, s.shw_price3, " +
                            "  s.shw_price4, s.shw_price5, s.shw_price6, s.ws_price2,s.ws_price3,s.ws_price4,s.ws_price5,s.ws_price6 , isnull(s.offer , '')  offer " +
                            "  FROM tbl_mst_stock s " +
                            "  INNER JOIN tbl_gen_warranty w ON (w.stk_code = s.stk_code) " +
                            "  inner join tbl_mst_location l on l.loc_Code = w.loc_Code " +
                            "  where (cat_code in ('09' , '00') or w.loc_code = '" + EscapeSqlLiteral(loc_code) + "' ) and loc_type = 'S' AND " +
                            "  (" +
                            "      mobile_type='SL'" +
                            "      or (w.upd_dt>'" + DateTime.Now.AddDays(-2).ToShortDateString() + "' and w.upd_dt<'" +
                            DateTime.Now.AddDays(1).ToShortDateString() + "')" +
                            "  )" +
                            "  AND s.active ='y'" +
                            "  AND s.cat_code<>'05'" +
                            "  AND s.cat_code<>'11'" +
                            "  AND s.cat_code<>'12'" +
                            "  AND s.cat_code<>'06'" +
                            "  AND s.cat_code<>'00'" +
                            "  union SELECT DISTINCT " +
                            " s.stk_code, s.stk_desc, s.cat_code, s.model_code, s.sel_price, s.on_sale, s.created_by, s.created_dt, " +
                            "  s.upd_by, s.upd_dt, s.active, s.ws_price, s.shelf_price, s.shw_price2, s.shw_price3," +
                            "  s.shw_price4, s.shw_price5, s.shw_price6, s.ws_price2,s.ws_price3,s.ws_price4,s.ws_price5,s.ws_price6,isnull(s.offer , '')  offer" +
                            "  FROM tbl_mst_stock s" +
                            "  INNER JOIN tbl_gen_stock_on_hand w ON (w.stk_code = s.stk_code)" +
                            "  inner join tbl_mst_location  l on l.loc_Code = w.loc_code " +
                            "  where qty > 0 and mobile_type='SL' and l.loc_type = 's'" +
                            "  AND s.active ='y'" +
                            "  AND s.cat_code='00' " +
                            "  union" +
                            " SELECT DISTINCT " +
                            " s.stk_code, s.stk_desc, s.cat_code, s.model_code, s.sel_price, s.on_sale, s.created_by, " +
                            " s.created_dt, s.upd_by, s.upd_dt, s.active, s.ws_price, s.shelf_price, s.shw_price2, s.shw_price3," +
                            " s.shw_price4, s.shw_price5, s.shw_price6, s.ws_price2,s.ws_price3,s.ws_price4,s.ws_price5,s.ws_price6,isnull(s.offer , '')  offer" +
                            " FROM tbl_mst_stock s" +
                            " where (" +
                            " s.cat_code='03' " +
                            " or s.cat_code='10'" +
                            " or (s.stk_desc like '%(SRV)%' and stk_desc not like '%[_](SRV)%'))" +
                            " and active = 'Y'" +
                            "  union" +
                            "  SELECT DISTINCT" +
                            "  s.stk_code, s.stk_desc, s.cat_code, s.model_code, s.sel_price, s.on_sale, s.created_by, s.created_dt," +
                            "   s.upd_by, s.upd_dt, s.active, s.ws_price, s.shelf_price, s.shw_price2, s.shw_price3,s.shw_price4," +
                            "  s.shw_price5, s.shw_price6, s.ws_price2,s.ws_price3,s.ws_price4,s.ws_price5,s.ws_price6 , isnull(s.offer , '')  offer" +
                            "  FROM tbl_mst_stock s" +
                            "  INNER JOIN tbl_gen_warranty w ON (w.stk_code = s.stk_code)" +
                            "   inner join tbl_mst_location l on l.loc_code = w.loc_code" +
                            "  where (cat_code in ('09' , '00') or  w.loc_code = '" + EscapeSqlLiteral(loc_code) + "') and loc_type = 'S' AND" +
                            "  w.wty_start_dt > convert(datetime,'" + dt + "',103) " + 
                            "  UNION" +
                            " SELECT DISTINCT " +
                            " s.stk_code, s.stk_desc, s.cat_code, s.model_code, s.sel_price, s.on_sale, s.created_by, s.created_dt," +
                            "  s.upd_by, s.upd_dt, s.active, s.ws_price, s.shelf_price, s.shw_price2, s.shw_price3,s.shw_price4," +
                            " s.shw_price5, s.shw_price6, s.ws_price2, s.ws_price3,s.ws_price4,s.ws_price5,s.ws_price6 ,isnull(s.offer , '')  offer" +
                            " FROM tbl_mst_stock s where cat_code = '06' and (stk_code like '21%' or stk_code like '24%')";

            // Runs the assembled text. The window literals in branch one come from
            // ToShortDateString, so their text follows the current culture's short date pattern,
            // unlike dt. In branch three, [_] makes the underscore literal inside LIKE: a
            // description containing "_(SRV)" is excluded, while one with " (SRV)" is kept.
            DataSet ds = SQL_HELLPER.Data_Set(ref aff, req, null, "showman");
            // Everything below runs only when Control.CheckDataSet accepts the data set; otherwise
            // MST is returned still null.
            if (Control.CheckDataSet(ds))
            {
                // One slot more than the row count. For 3 rows the array has length 4: indices 0
                // to 2 hold the rows and index 3 holds the sentinel.
                MST = new MstStock[ds.Tables[0].Rows.Count + 1];
                for (int k = 0; k < MST.Length; k++)
                {
                    // The last index gets the sentinel instead of a row. Inside this branch k
                    // stays below Rows.Count, so Rows[k] is always in range.
                    if (k != MST.Length - 1)
                    {
                        mst = new
                            MstStock(ds.Tables[0].Rows[k]["stk_code"].ToString(),
                                    ds.Tables[0].Rows[k]["stk_desc"].ToString(),
                                    ds.Tables[0].Rows[k]["cat_code"].ToString(),
                                    Convert.ToDateTime(ds.Tables[0].Rows[k]["upd_dt"].ToString()).ToString("u"),
                                    ds.Tables[0].Rows[k]["model_code"].ToString(),

                                    ds.Tables[0].Rows[k]["on_sale"].ToString(),
                                    ds.Tables[0].Rows[k]["active"].ToString(),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["sel_price"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["ws_price"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["shelf_price"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["shw_price2"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["shw_price3"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["shw_price4"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["shw_price5"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["shw_price6"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["ws_price2"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["ws_price3"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["ws_price4"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["ws_price5"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["ws_price6"].ToString()),
                                    ds.Tables[0].Rows[k]["offer"].ToString());
                    }
                    else
                    {


                        // The sentinel has "Done" in every text field, zero in every price, an
                        // empty offer and a fixed upd_dt. It can be recognised by stk_code equal
                        // to "Done", and it marks the end of the list.
                        mst = new
                                MstStock("Done",
                                            "Done",
                                            "Done",
                                        Convert.ToDateTime("1993-02-20").ToString("u"),
                                            "Done",

                                            "Done",
                                            "Done",
                                        Convert.ToDouble(0),
                                        Convert.ToDouble(0),
                                        Convert.ToDouble(0),
                                        Convert.ToDouble(0),
                                        Convert.ToDouble(0),
                                        Convert.ToDouble(0),
                                        Convert.ToDouble(0),
                                        Convert.ToDouble(0),
                                        Convert.ToDouble(0),
                                        Convert.ToDouble(0),
                                        Convert.ToDouble(0),
                                        Convert.ToDouble(0),
                                        Convert.ToDouble(0),
                                        "");
                    }
                    // Both branches assign a newly built instance through mst, so no two slots
                    // share an object.
                    MST[k] = mst;
                }
            }
            // Returns null, or the mapped rows followed by exactly one sentinel.
            return MST;
        }

        /// <summary>
        /// Gets the stock.
        /// </summary>
        /// <param name="stk_code">The STK_code.</param>
        public static MstStock[] GetStock(string stk_code)
        {
            // Same contract as GetMstStock: null when the check fails, otherwise the rows plus one
            // trailing sentinel.
            MstStock[] MST = null;
            MstStock mst = null;

            int aff = 0;
            // Selects every column of the rows whose code matches, after EscapeSqlLiteral. The
            // mapping below therefore needs tbl_mst_stock itself to have sel_price, offer and all
            // the price-tier columns. Unlike the other loaders, offer is read without isnull here.
            DataSet ds = SQL_HELLPER.Data_Set(ref aff, "SELECT * " +
                                               " FROM tbl_mst_stock s where stk_Code ='" + EscapeSqlLiteral(stk_code) + "'", null, "showman");
            if (Control.CheckDataSet(ds))
            {
                // For example, one matching row gives an array of length 2: the item at index 0
                // and the sentinel at index 1.
                MST = new MstStock[ds.Tables[0].Rows.Count + 1];
                for (int k = 0; k < MST.Length; k++)
                {
                    if (k != MST.Length - 1)
                    {
                        // Mapping is identical to GetMstStock, so a NULL upd_dt or price raises
                        // the same FormatException and no array is returned.
                        mst = new MstStock(ds.Tables[0].Rows[k]["stk_code"].ToString(),
                                    ds.Tables[0].Rows[k]["stk_desc"].ToString(),
                                    ds.Tables[0].Rows[k]["cat_code"].ToString(),
                                    Convert.ToDateTime(ds.Tables[0].Rows[k]["upd_dt"].ToString()).ToString("u"),
                                    ds.Tables[0].Rows[k]["model_code"].ToString(),

                                    ds.Tables[0].Rows[k]["on_sale"].ToString(),
                                    ds.Tables[0].Rows[k]["active"].ToString(),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["sel_price"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["ws_price"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["shelf_price"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["shw_price2"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["shw_price3"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["shw_price4"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["shw_price5"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["shw_price6"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["ws_price2"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["ws_price3"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["ws_price4"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["ws_price5"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["ws_price6"].ToString()),
                                    ds.Tables[0].Rows[k]["offer"].ToString());
                    }
                    else
                    {
                        // Same "Done" sentinel as GetMstStock, built with zero prices and an empty
                        // offer.
                        mst = new MstStock("Done",
                                    "Done",
                                    "Done",
                                    Convert.ToDateTime("1993-02-20").ToString("u"),
                                    "Done",

                                    "Done",
                                    "Done",
                                    Convert.ToDouble(0),
                                    Convert.ToDouble(0),
                                    Convert.ToDouble(0),
                                    Convert.ToDouble(0),
                                    Convert.ToDouble(0),
                                    Convert.ToDouble(0),
                                    Convert.ToDouble(0),
                                    Convert.ToDouble(0),
                                    Convert.ToDouble(0),
                                    Convert.ToDouble(0),
                                    Convert.ToDouble(0),
                                    Convert.ToDouble(0),
                                    Convert.ToDouble(0),
                                    "");
                    }
                    MST[k] = mst;
                }
            }
            // Null when Control.CheckDataSet rejects the data set; otherwise the
            // sentinel-terminated array.
            return MST;
        }



        /// <summary>
        /// Gets the mst stock by stk code.
        /// </summary>
        /// <param name="stk_code">The stk_code.</param>

        public static MstStock GetMstStockByStkCode(string stk_code)
        {
            // Stays null when the check fails; no sentinel is used for this single-item lookup.
            MstStock MST = null;
            int aff = 0;
            // top 25 limits the rows fetched, but only the first row is mapped below. The query
            // has no ORDER BY, so if several rows share the code, the server decides which one
            // comes first.
            DataSet ds = SQL_HELLPER.Data_Set(ref aff, "SELECT top 25 s.stk_code, s.stk_desc, s.cat_code, s.model_code, s.sel_price, s.on_sale, s.created_by, " +
                                        "s.created_dt, s.upd_by, s.upd_dt, s.active, s.ws_price, s.shelf_price, s.shw_price2, s.shw_price3,s.shw_price4, s.shw_price5, s.shw_price6 , s.ws_price2,s.ws_price3,s.ws_price4,s.ws_price5,s.ws_price6 ,isnull(s.offer , '') offer " +
                                        "FROM tbl_mst_stock s where stk_Code='" + EscapeSqlLiteral(stk_code) + "';", null, "showman");
            // The row is mapped only when Control.CheckDataSet accepts the result.
            if (Control.CheckDataSet(ds))
            {
                // Uses the same column-to-argument order and conversions as the list loaders, so
                // NULL upd_dt or price values throw FormatException here as well.
                MST = new
                    MstStock(ds.Tables[0].Rows[0]["stk_code"].ToString(),
                                ds.Tables[0].Rows[0]["stk_desc"].ToString(),
                                ds.Tables[0].Rows[0]["cat_code"].ToString(),
                                Convert.ToDateTime(ds.Tables[0].Rows[0]["upd_dt"].ToString()).ToString("u"),
                                ds.Tables[0].Rows[0]["model_code"].ToString(),

                                ds.Tables[0].Rows[0]["on_sale"].ToString(),
                                ds.Tables[0].Rows[0]["active"].ToString(),
                                Convert.ToDouble(ds.Tables[0].Rows[0]["sel_price"].ToString()),
                                Convert.ToDouble(ds.Tables[0].Rows[0]["ws_price"].ToString()),
                                Convert.ToDouble(ds.Tables[0].Rows[0]["shelf_price"].ToString()),
                                Convert.ToDouble(ds.Tables[0].Rows[0]["shw_price2"].ToString()),
                                Convert.ToDouble(ds.Tables[0].Rows[0]["shw_price3"].ToString()),
                                Convert.ToDouble(ds.Tables[0].Rows[0]["shw_price4"].ToString()),
                                Convert.ToDouble(ds.Tables[0].Rows[0]["shw_price5"].ToString()),
                                Convert.ToDouble(ds.Tables[0].Rows[0]["shw_price6"].ToString()),
                                Convert.ToDouble(ds.Tables[0].Rows[0]["ws_price2"].ToString()),
                                Convert.ToDouble(ds.Tables[0].Rows[0]["ws_price3"].ToString()),
                                Convert.ToDouble(ds.Tables[0].Rows[0]["ws_price4"].ToString()),
                                Convert.ToDouble(ds.Tables[0].Rows[0]["ws_price5"].ToString()),
                                Convert.ToDouble(ds.Tables[0].Rows[0]["ws_price6"].ToString()),
                                ds.Tables[0].Rows[0]["offer"].ToString());


            }
            // Returns a single instance or null, never an array.
            return MST;
        }

        /// <summary>
        /// Generates the transfer number3th party with spare serials.
        /// </summary>
        /// <param name="userCode">The user code.</param>
        /// <param name="rolename">The rolename.</param>
        /// <param name="strMobileSerialNos">The string mobile serial nos.</param>
        /// <param name="strMobileType">Type of the string mobile.</param>
        /// <param name="strStockCodes">The string stock codes.</param>
        /// <param name="strQtys">The string qtys.</param>
        /// <param name="strYearlySn">The string yearly sn.</param>
        /// <param name="strRemarks">The string remarks.</param>
        /// <param name="strDriverCode">The string driver code.</param>
        /// <param name="strIssueLocCode">The string issue loc code.</param>
        /// <param name="strReceiveLocCode">The string receive loc code.</param>
        /// <param name="strLocCode">The string loc code.</param>
        /// <param name="strUserCode">The string user code.</param>
        /// <param name="strIssueLocCode1">The string issue loc code1.</param>
        /// <param name="strReceiveLocCode1">The string receive loc code1.</param>
        /// <param name="userType">Type of the user.</param>
        /// <param name="spareSerials">The spare serials.</param>
        public static void GenerateTransferNo3thPartyWithSpareSerials(string userCode, string rolename, string strMobileSerialNos,  string strMobileType,
                                                                    string strStockCodes, string strQtys, string strYearlySn, string strRemarks,
                                                                    string strDriverCode, string strIssueLocCode, string strReceiveLocCode, string strLocCode,
                                                                    string strUserCode, string strIssueLocCode1, string strReceiveLocCode1, string userType, string spareSerials)
        {
            // Sends a transfer request to the stored procedure
            // spr_Generate_transferNo3thParty_with_serials and returns nothing to the caller.
            try
            {
                int aff =0;
                // Several inputs are sent as fixed values: mobile types "SL,", quantities "1,",
                // empty remarks and driver code "Auto". The serial numbers, stock codes, both
                // pairs of issue and receive locations, location, user, spare serials and yearly
                // serial arguments are forwarded as given.
                SqlParameter[] SPs = new SqlParameter[]{new SqlParameter("@strMobileSerialNos", strMobileSerialNos),
                                                        new SqlParameter("@strMobileTypes", "SL,"),
                                                        new SqlParameter("@strStockCodes", strStockCodes),
                                                        new SqlParameter("@strQtys", "1,"),
                                                        new SqlParameter("@strRemarks", ""),
                                                        new SqlParameter("@strDriverCode", "Auto"),
                                                        new SqlParameter("@strIssueLocCode", strIssueLocCode),
                                                        new SqlParameter("@strReceiveLocCode", strReceiveLocCode),
                                                        new SqlParameter("@strLocCode", strLocCode),
                                                        new SqlParameter("@strUserCode", strUserCode),
                                                        new SqlParameter("@catCode", SqlDbType.BigInt),
                                                        new SqlParameter("@strMobileSrNoResult", SqlDbType.VarChar, 4000),
                                                        new SqlParameter("@strStockCodesResult", SqlDbType.VarChar, 4000),
                                                        new SqlParameter("@strQtyResult", SqlDbType.VarChar, 4000),
                                                        new SqlParameter("@strTransferNo", SqlDbType.VarChar,11),
                                                        new SqlParameter("@strIssueLocCode1", strIssueLocCode1),
                                                        new SqlParameter("@strReceiveLocCode1", strReceiveLocCode1),
                                                        new SqlParameter("@strSpareSerialNos", spareSerials),
                                                        new SqlParameter("@strYearlySn", strYearlySn)
                                                        };
                // Positions 11 to 14 are the three result lists and @strTransferNo. Inserting or
                // removing an entry earlier in the array would mark the wrong parameters as
                // output.
                SPs[11].Direction = ParameterDirection.Output;
                SPs[12].Direction = ParameterDirection.Output;
                SPs[13].Direction = ParameterDirection.Output;
                SPs[14].Direction = ParameterDirection.Output;
                // Executes the procedure by name through SQL_HELLPER.Non_Query with the same final
                // argument as every other call in this class.
                SQL_HELLPER.Non_Query(ref aff, "spr_Generate_transferNo3thParty_with_serials", SPs, "showman");
            }
            catch (Exception ex)
            {

                // Any exception from building the parameters or running the procedure reaches the
                // caller as the same exception object.
                throw ex;
            }
        }
        /// <summary>
        /// Gets the name of the image path by STK code.
        /// </summary>
        /// <param name="stk_code">The STK_code.</param>
        public static string GetImagePathByStkCode(string stk_code)
        {
            int aff = 0;
            // Joins tbl_images to tbl_stock_image on image_id and keeps image_type '1' for the
            // escaped stock code. The scalar result is converted to a string with ToString.
            string imagelink = SQL_HELLPER.Scalar(ref aff, "SELECT i.image_link FROM [tbl_images] i, [tbl_stock_image] si where i.image_id=si.image_id and i.image_type='1' and stk_Code='" + EscapeSqlLiteral(stk_code) + "';", null, "showman").ToString();
            return imagelink;
        }

        /// <summary>
        /// Gets the mst stocks by desc.
        /// </summary>
        /// <param name="stk_desc">The stk_desc.</param>
        /// <param name="stk_code">The stk_code.</param>
        /// <param name="model_code">The model_code.</param>
        public static MstStock[] GetMstStocksByDesc(string stk_desc, string stk_code, string model_code)
        {
            // Same contract as GetMstStock, except that each mapped item also carries a location
            // code.
            MstStock[] MST = null;
            MstStock mst = null;
            int aff = 0;
            // The three filters are bound as parameters, not spliced into query text, so
            // EscapeSqlLiteral is not needed here.
            SqlParameter[] SPs = new SqlParameter[3];
            SPs[0] = new SqlParameter("@stk_desc", stk_desc);
            SPs[1] = new SqlParameter("@stk_code", stk_code);
            SPs[2] = new SqlParameter("@model_code", model_code);

            // Passes the name GetMstStocksByDesc and the three parameters to SQL_HELLPER.Data_Set.
            DataSet ds = SQL_HELLPER.Data_Set(ref aff, "GetMstStocksByDesc", SPs, "showman");
            if (Control.CheckDataSet(ds))
            {
                // One slot more than the row count, for the trailing sentinel.
                MST = new MstStock[ds.Tables[0].Rows.Count + 1];
                for (int k = 0; k < MST.Length; k++)
                {
                    if (k != MST.Length - 1)
                    {
                        // Uses the same argument order and conversions as GetMstStock, so NULL
                        // dates or prices throw FormatException.
                        mst = new MstStock(ds.Tables[0].Rows[k]["stk_code"].ToString(),
                                    ds.Tables[0].Rows[k]["stk_desc"].ToString(),
                                    ds.Tables[0].Rows[k]["cat_code"].ToString(),
                                    Convert.ToDateTime(ds.Tables[0].Rows[k]["upd_dt"].ToString()).ToString("u"),
                                    ds.Tables[0].Rows[k]["model_code"].ToString(),

                                    ds.Tables[0].Rows[k]["on_sale"].ToString(),
                                    ds.Tables[0].Rows[k]["active"].ToString(),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["sel_price"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["ws_price"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["shelf_price"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["shw_price2"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["shw_price3"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["shw_price4"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["shw_price5"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["shw_price6"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["ws_price2"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["ws_price3"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["ws_price4"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["ws_price5"].ToString()),
                                    Convert.ToDouble(ds.Tables[0].Rows[k]["ws_price6"].ToString()),
                                    ds.Tables[0].Rows[k]["offer"].ToString());
                        // This is the only loader that fills Loc_code, taken from a loc_code
                        // column in the result. The sentinel's Loc_code stays null.
                        mst.Loc_code = ds.Tables[0].Rows[k]["loc_code"].ToString();
                    }
                    else
                    {
                        // Same "Done" sentinel as the other list loaders.
                        mst = new MstStock("Done",
                                    "Done",
                                    "Done",
                                    Convert.ToDateTime("1993-02-20").ToString("u"),
                                    "Done",

                                    "Done",
                                    "Done",
                                    Convert.ToDouble(0),
                                    Convert.ToDouble(0),
                                    Convert.ToDouble(0),
                                    Convert.ToDouble(0),
                                    Convert.ToDouble(0),
                                    Convert.ToDouble(0),
                                    Convert.ToDouble(0),
                                    Convert.ToDouble(0),
                                    Convert.ToDouble(0),
                                    Convert.ToDouble(0),
                                    Convert.ToDouble(0),
                                    Convert.ToDouble(0),
                                    Convert.ToDouble(0),
                                    "");
                    }
                    // The sentinel goes into the last slot, after every mapped row.
                    MST[k] = mst;
                }
            }
            // Null when Control.CheckDataSet rejects the result; otherwise the rows plus one
            // sentinel.
            return MST;
        }

        /// <summary>
        /// Gets the mst stock by brand and cat.
        /// </summary>
        /// <param name="brand_code">The brand_code.</param>
        /// <param name="cat_code">The cat_code.</param>
        public static MstStock[] GetMstStockByBrandAndCat(string brand_code, string cat_code)
        {
            int aff = 0;

            MstStock mst_stock = null;
            MstStock[] mst_stock_arr = null;
            // This instance only carries the two filter values into the parameters below; none of
            // its other properties are read.
            MstStock mst = new MstStock(brand_code, cat_code);

            SqlParameter[] SPs = new SqlParameter[2];
            SPs[0] = new SqlParameter("@brand_code", mst.brand_code);
            SPs[1] = new SqlParameter("@cat_code", mst.cat_code);
            // Sends the brand and category codes as @brand_code and @cat_code under the name
            // GetStockByBrandAndCat.
            DataSet ds = SQL_HELLPER.Data_Set(ref aff, "GetStockByBrandAndCat", SPs, "showman");
            if (Control.CheckDataSet(ds))
            {
                // No sentinel here: the array length equals the row count, so zero rows give an
                // empty array once the check passes.
                mst_stock_arr = new MstStock[ds.Tables[0].Rows.Count];
                for (int k = 0; k < mst_stock_arr.Length; k++)
                {
                    // stk_code is URL-encoded before storing; for example, a code "AB 1/2" becomes
                    // "AB+1%2f2". device_title and image_link are copied as text, and shelf_price
                    // must parse as a double, or FormatException aborts the method.
                    mst_stock = new MstStock(HttpUtility.UrlEncode(ds.Tables[0].Rows[k]["stk_code"].ToString()),
                                   ds.Tables[0].Rows[k]["device_title"].ToString(),
                                   ds.Tables[0].Rows[k]["image_link"].ToString(),
                                   Convert.ToDouble(ds.Tables[0].Rows[k]["shelf_price"].ToString())
                                   );
                    mst_stock_arr[k] = mst_stock;
                }

            }

            // Null when the check fails; otherwise exactly one catalogue item per row.
            return mst_stock_arr;
        }

        /// <summary>
        /// Checkforupdateses the specified text.
        /// </summary>
        /// <param name="text">The text.</param>
        public static bool checkforupdates(string text)
        {
            int aff = 0;
            // Reads the description of the tbl_mst_ranges row with the fixed type_code and
            // converts the scalar to a string.
            string version = SQL_HELLPER.Scalar(ref aff, "SELECT description FROM [tbl_mst_ranges]  where type_code='mabcoappver';", null, "showman").ToString();
            // The == operator compares ordinally and case-sensitively, so "1.0" and "1.0 " differ,
            // and a null text never equals the converted value. The method returns true only on an
            // exact match.
            if (version == text)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Gets the stock by model.
        /// </summary>
        /// <param name="model_code">The model_code.</param>
        /// <param name="cat_code">The cat_code.</param>
        public static MstStock[] GetStockByModel(String model_code, String cat_code)
        {
            try
            {
                int aff = 0;

                MstStock[] MST = null;
                DataSet ds = null;
                MstStock mst = null;
                SqlParameter[] SPs = new SqlParameter[]{new SqlParameter("@model_code", model_code),
                                                        new SqlParameter("@cat_code", cat_code)};
                // Runs spr_Get_Stock_By_Model_and_Cat with the model and category codes bound as
                // parameters.
                ds = SQL_HELLPER.Data_Set(ref aff, "spr_Get_Stock_By_Model_and_Cat", SPs, "showman");
                if (Control.CheckDataSet(ds))
                {
                    // Exactly one element per row, with no sentinel, unlike GetMstStock.
                    MST = new MstStock[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < MST.Length; i++)
                    {
                        // Each element carries only stk_code and stk_desc, set through
                        // MstStockByModel; prices stay 0 and the other strings stay null.
                        mst = MstStockByModel(ds.Tables[0].Rows[i]["stk_code"].ToString(), ds.Tables[0].Rows[i]["stk_desc"].ToString());

                        MST[i] = mst;
                    }
                }
                // Null when Control.CheckDataSet rejects the data set.
                return MST;
            }
            catch (Exception ex)
            {
                // Passes on whatever the query or the mapping raised.
                throw ex;
            }
        }
        #endregion
        #region ext static methods

        #endregion
    }
}
