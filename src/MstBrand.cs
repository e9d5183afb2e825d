/*
 * Loads every row of tbl_mst_brand, with no filter, into serializable MstBrand objects holding a
 * code, a name and a description. GetMstBrand runs the query through SQL_HELLPER and, only when
 * Control.CheckDataSet accepts the data set, builds one object per row of its first table.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Web;

namespace DorviRa
{
    [DataContract]
    [Serializable]
    public class MstBrand
    {
        [DataMember]
        public string brand_code { get; set; }

        [DataMember]
        public string brand_name { get; set; }

        [DataMember]
        public string brand_desc { get; set; }
        public MstBrand()
        { }
        public MstBrand(string brand_code, string brand_name, string brand_desc)
        {
            this.brand_code = brand_code;
            this.brand_name = brand_name;
            this.brand_desc = brand_desc;
        }


        /// <summary>
        /// Get all brands
        /// </summary>
        /// <returns></returns>
        public static MstBrand[] GetMstBrand()
        {
            MstBrand[] results = null;
            int count = 0;
            System.Data.DataSet ds = SQL_HELLPER.Data_Set(ref count, @"select brand_code, brand_name,  brand_desc
                          from tbl_mst_brand ;", null, "showman");

            if (Control.CheckDataSet(ds))
            {
                // There is one slot per row and no end marker. Null, not an empty array, comes
                // back when the data set is rejected, and null columns become empty strings
                // through ToString.
                results = new MstBrand[ds.Tables[0].Rows.Count];
                for (int i = 0; i < results.Length; i++)
                {
                    MstBrand customerObj = new MstBrand(ds.Tables[0].Rows[i]["brand_code"].ToString(),
                                                          ds.Tables[0].Rows[i]["brand_name"].ToString(),
                                                          ds.Tables[0].Rows[i]["brand_desc"].ToString());
                    results[i] = customerObj;
                }

            }
            return results;
        }


    }

}
