/*
 * MstRanges maps rows of tbl_mst_ranges (type code, description, two range values and a given
 * value, all kept as strings) and offers static lookups on that table through SQL_HELLPER on the
 * "showman" connection. GetMstRanges returns matching rows and GetDescByTypeCode returns one
 * description. DiscountOnApp chains several reads (the stock's category and price, the
 * 'appofferrange' bounds, a count of past invoices for a phone number, and the 'appdisconoffer'
 * value) to decide whether an app discount applies. No state is shared between calls: each method
 * builds its own parameters and queries.
 */
using DorviRa;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.Serialization;

namespace DorviRa
{
    /// <summary>
    /// DataContract plus DataMember on each property makes all five string properties part of the
    /// serialized contract.
    /// </summary>
    [DataContract]
    [Serializable]
    public class MstRanges
    {

        [DataMember]
        public String type_code { get; set; }

        [DataMember]
        public String description { get; set; }

        [DataMember]
        public String range1 { get; set; }

        [DataMember]
        public String range2 { get; set; }

        [DataMember]
        public String given_value { get; set; }

        public MstRanges(string type_code, string description, string range1, string range2, string given_value)
        {
            this.type_code = type_code;
            this.description = description;
            this.range1 = range1;
            this.range2 = range2;
            this.given_value = given_value;
        }

        /// <summary>
        /// Leaves every property null.
        /// </summary>
        public MstRanges() { }

        /// <summary>
        /// type_code is matched as a substring and description exactly, so a null or empty
        /// type_code matches every non-null type code. The result stays null, not an empty array,
        /// unless Control.CheckDataSet accepts the data set.
        /// </summary>
        public static MstRanges[] GetMstRanges(String type_code, String description)
        {
            MstRanges[] s = null;
            int ret = 0;
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@type_code", type_code ?? ""),
                new SqlParameter("@description", description ?? "")
            };
            DataSet ds = SQL_HELLPER.Data_Set(ref ret, "SELECT * FROM [tbl_mst_ranges] where [type_code] like '%' + @type_code + '%' and [description] = @description ;", parameters, "showman");
            if (Control.CheckDataSet(ds))
            {
                s = new MstRanges[ds.Tables[0].Rows.Count];
                for (int i = 0; i < s.Length; i++)
                {
                    // ToString on each column turns a database null into an empty string, so
                    // properties filled here are never null.
                    MstRanges x = new MstRanges(
                         ds.Tables[0].Rows[i]["type_code"].ToString(),
                         ds.Tables[0].Rows[i]["description"].ToString(),
                         ds.Tables[0].Rows[i]["range1"].ToString(),
                         ds.Tables[0].Rows[i]["range2"].ToString(),
                         ds.Tables[0].Rows[i]["given_value"].ToString());
                    s[i] = x;
                }
            }
            return s;

        }

        public static String GetDescByTypeCode(String type_code)
        {

            int ret = 0;
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@type_code", type_code ?? "")
            };
            Object s = SQL_HELLPER.Scalar(ref ret, "select description from tbl_mst_ranges where type_code = @type_code ", parameters, "showman");
            // A null scalar becomes an empty string, so callers cannot tell a missing row from an
            // empty description.
            if (s != null)
            {
                return s.ToString();
            }

            return "";
        }

        /// <summary>
        /// Results: the 'appdisconoffer' range1 with offer_no "1" when the offer applies; "0" when
        /// the price fits but no qualifying invoice exists; "" when the category or price check
        /// fails; null on any exception. offer_no is assigned on every path.
        /// </summary>
        public static String DiscountOnApp(String phone1, String stk_code, out String offer_no)
        {
            try
            {
                int ret = 0;
                offer_no = "-1";

                DataSet cat = SQL_HELLPER.Data_Set(ref ret, "select cat_code from tbl_mst_stock where stk_code = @stk_code", new SqlParameter[] { new SqlParameter("@stk_code", stk_code ?? "") }, "showman");

                // Proceeds only when exactly one stock row exists and its cat_code is "08";
                // otherwise control falls through to the empty-string return.
                if (cat.Tables[0].Rows.Count == 1 && cat.Tables[0].Rows[0][0].ToString() == "08")
                {
                    DataSet stk_price = SQL_HELLPER.Data_Set(ref ret, "select sel_price from tbl_mst_stock where stk_code = @stk_code", new SqlParameter[] { new SqlParameter("@stk_code", stk_code ?? "") }, "showman");
                    DataSet range = SQL_HELLPER.Data_Set(ref ret, "select range1,range2 from tbl_mst_ranges where type_code = 'appofferrange'", null, "showman");

                    // Missing rows or non-numeric text throw here and land in the catch. The
                    // bounds are parsed as int while the price is a double.
                    double price = double.Parse(stk_price.Tables[0].Rows[0][0].ToString());
                    int minimum = int.Parse(range.Tables[0].Rows[0][0].ToString());
                    int maximum = int.Parse(range.Tables[0].Rows[0][1].ToString());

                    // The price passes only when it lies between range1 and range2 of
                    // 'appofferrange', inclusive: range1 is the lower bound and range2 the upper;
                    // with range1 500 and range2 2000, a price of 1500 qualifies and 2500 does not.
                    if (price >= minimum && price <= maximum)
                    {
                        // Counts invoice lines for customers with this phone1 whose stock code is
                        // listed as a description under 'appofferstk', dated within range1 × 31
                        // days of now; with range1 of 3 the window is 93 days.
                        DataSet ds = SQL_HELLPER.Data_Set(ref ret, @"select count(*) cnt from tbl_sal_invoice_det d , tbl_sal_invoice_hdr h , tbl_mst_customer c 
                                                                       where d.inv_no = h.inv_no and h.custm_code=c.custm_code 
                                                                       and stk_code in (select description from tbl_mst_ranges where type_code='appofferstk') 
                                                                       and trn_dt between getdate() - (select range1 * 31  from tbl_mst_ranges where type_code='appinvocedate') and getdate()
                                                                       and c.phone1=@phone1", new SqlParameter[] { new SqlParameter("@phone1", phone1 ?? "") }, "showman");
                        DataSet discount = SQL_HELLPER.Data_Set(ref ret, "select range1 from tbl_mst_ranges where type_code = 'appdisconoffer'", null, "showman");

                        // Any non-zero count qualifies, whether one line or many.
                        if (int.Parse(ds.Tables[0].Rows[0][0].ToString()) != 0)
                        {
                            offer_no = "1";
                            return discount.Tables[0].Rows[0][0].ToString();
                        }
                        else
                        {
                            offer_no = "-1";
                            return "0";
                        }

                    }



                }

                // Reached when the category is not "08" or the price lies outside the bounds.
                return "";
            }
            catch
            {
                // Any failure, from a query or a parse, yields null with offer_no "-1".
                offer_no = "-1";
                return null;
            }

        }
    }
}
