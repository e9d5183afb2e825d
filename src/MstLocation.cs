/*
 * Lists sales locations as MstLocation objects, either all active ones or only stores holding
 * stock that matches a description. Both methods select the same nine columns from
 * tbl_mst_location and keep only active rows with loc_type2 'R' or 'V' and price_group 1 to 6.
 * Both map each row the same way, turning a null arabic_name into "" and null integer columns into
 * -1. The loc_type2 column is stored in the type property.
 */
using System;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.Web;

namespace DorviRa {
    [DataContract]
    [Serializable]
    public class MstLocation {
        [DataMember]
        public string loc_code { get; set; }

        [DataMember]
        public string loc_name { get; set; }

        [DataMember]
        public string arabic_name { get; set; }

        [DataMember]
        public string phone { get; set; }

        /// <summary>
        /// Both queries filter price_group to 1 through 6, which excludes nulls, so the -1 fallback
        /// in the mapping never applies to this field.
        /// </summary>
        [DataMember]
        public int price_group { get; set; }
        [DataMember]
        public string type { get; set; }

        /// <summary>
        /// int2, int3 and int4 hold -1 when their columns are null.
        /// </summary>
        [DataMember]
        public int int2 { get; set; }
        [DataMember]
        public int int3 { get; set; }
        [DataMember]
        public int int4 { get; set; }



        public MstLocation() { }

        public MstLocation(string loc_code, string loc_name, string arabic_name, string phone, int price_group, string type, int int2, int int3, int int4) {
            this.loc_code = loc_code;
            this.loc_name = loc_name;
            this.arabic_name = arabic_name;
            this.phone = phone;
            this.price_group = price_group;
            this.type = type;
            this.int2 = int2;
            this.int3 = int3;
            this.int4 = int4;

        }

        /// <summary>
        /// get mst location
        /// </summary>
        /// <returns></returns>
        public static MstLocation[] GetMstLocation() {
            MstLocation[] results = null;
            int count = 0;
            System.Data.DataSet ds = SQL_HELLPER.Data_Set(ref count, @"select loc_code, loc_name , arabic_name, phone,price_group,loc_type2,int2,int3,int4 from tbl_mst_location where active='Y' 
                          and (loc_type2='R' or loc_type2='V') and price_group in (1,2,3,4,5,6);", null, "showman");

            if (Control.CheckDataSet(ds)) {
                results = new MstLocation[ds.Tables[0].Rows.Count];
                for (int i = 0; i < results.Length; i++) {
                    // The DBNull checks run before Convert.ToInt32, which would fail on the empty
                    // text that DBNull turns into. A value that is not a whole number still
                    // throws.
                    MstLocation stockObj = new MstLocation(ds.Tables[0].Rows[i]["loc_code"].ToString(),
                                                          ds.Tables[0].Rows[i]["loc_name"].ToString(),
                                                          ds.Tables[0].Rows[i]["arabic_name"] == DBNull.Value ? "" : ds.Tables[0].Rows[i]["arabic_name"].ToString(),
                                                          ds.Tables[0].Rows[i]["phone"].ToString(),
                                                           ds.Tables[0].Rows[i]["price_group"] == DBNull.Value ? -1 : Convert.ToInt32(ds.Tables[0].Rows[i]["price_group"].ToString()),
                                                            ds.Tables[0].Rows[i]["loc_type2"].ToString(),
                                                              ds.Tables[0].Rows[i]["int2"] == DBNull.Value ? -1 : Convert.ToInt32(ds.Tables[0].Rows[i]["int2"].ToString()),
                    ds.Tables[0].Rows[i]["int3"] == DBNull.Value ? -1 : Convert.ToInt32(ds.Tables[0].Rows[i]["int3"].ToString()),
                   ds.Tables[0].Rows[i]["int4"] == DBNull.Value ? -1 : Convert.ToInt32(ds.Tables[0].Rows[i]["int4"].ToString())
                                                          );
                    results[i] = stockObj;
                }
            }
            return results;
        }

        /// <summary>
        /// Get stores holding stock whose description matches the first two words of stk_desc (or its one word)
        /// </summary>
        /// <returns></returns>
        public static MstLocation[] GetMstLocationByStkDesc(string stk_desc) {
            MstLocation[] results = null;
            int count = 0;
            // Splits on spaces, drops empty pieces and uses only the first two words. "ABC X1
            // Blue" gives the pattern '%ABC%X1%', which matches descriptions that contain ABC and,
            // later, X1. One word gives '%ABC%', and empty or all-space text gives '%%', which
            // matches every non-null description. A null stk_desc throws at Split.
            string[] modelIDs = stk_desc.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            // Adds loc_type 'S' to the filters used by GetMstLocation. A location counts when any
            // stock-on-hand row matches, whatever its qty. Quotes are doubled after the words are
            // joined, so they stay inside the literal.
            System.Data.DataSet ds = SQL_HELLPER.Data_Set(ref count, @"select loc_code, loc_name , arabic_name, phone,price_group,loc_type2,int2,int3,int4 
                    from tbl_mst_location 
                    where active='Y' and loc_type='S' and (loc_type2='R' or loc_type2='V') and price_group in (1,2,3,4,5,6) and 
                                    loc_code in (select loc_code from tbl_gen_stock_on_hand h inner join tbl_mst_stock s on h.stk_code=s.stk_code
                                                                 where s.stk_desc like '%" + string.Join("%", modelIDs.Take(2)).Replace("'", "''") + "%');", null, "showman");

            if (Control.CheckDataSet(ds)) {
                // The mapping is identical to GetMstLocation, so both must change together when
                // columns change.
                results = new MstLocation[ds.Tables[0].Rows.Count];
                for (int i = 0; i < results.Length; i++) {
                    MstLocation stockObj = new MstLocation(ds.Tables[0].Rows[i]["loc_code"].ToString(),
                                                          ds.Tables[0].Rows[i]["loc_name"].ToString(),
                                                          ds.Tables[0].Rows[i]["arabic_name"] == DBNull.Value ? "" : ds.Tables[0].Rows[i]["arabic_name"].ToString(),
                                                          ds.Tables[0].Rows[i]["phone"].ToString(),
                                                           ds.Tables[0].Rows[i]["price_group"] == DBNull.Value ? -1 : Convert.ToInt32(ds.Tables[0].Rows[i]["price_group"].ToString()),
                                                            ds.Tables[0].Rows[i]["loc_type2"].ToString(),
                                                              ds.Tables[0].Rows[i]["int2"] == DBNull.Value ? -1 : Convert.ToInt32(ds.Tables[0].Rows[i]["int2"].ToString()),
                    ds.Tables[0].Rows[i]["int3"] == DBNull.Value ? -1 : Convert.ToInt32(ds.Tables[0].Rows[i]["int3"].ToString()),
                   ds.Tables[0].Rows[i]["int4"] == DBNull.Value ? -1 : Convert.ToInt32(ds.Tables[0].Rows[i]["int4"].ToString())
                                                          );

                    results[i] = stockObj;
                }

            }
            return results;
        }

    }

}
