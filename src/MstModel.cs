/*
 * Loads models flagged for sale and active from tbl_mst_model into serializable MstModel objects.
 * GetMstModel selects every column, filters on Sales_Cn 'Y' and active 'Y', and for each row of
 * the first table copies six columns by name into the constructor.
 */
using System;
using System.Runtime.Serialization;
using System.Web;

namespace DorviRa
{
    [DataContract]
    [Serializable]
    public class MstModel
    {

        [DataMember]
        public string model_code { get; set; }

        [DataMember]
        public string model_desc { get; set; }

        [DataMember]
        public string sales_cn { get; set; }

        [DataMember]
        public string pro_family { get; set; }

        [DataMember]
        public string brand_code { get; set; }

        [DataMember]
        public string upd_dt { get; set; }

        public MstModel()
        { }

        public MstModel(string model_code, string model_desc, string sales_cn,  string pro_family,string brand_code,string upd_dt)
        {
            this.model_code = model_code;
            this.model_desc = model_desc;
            this.sales_cn = sales_cn;
            this.pro_family = pro_family;
            this.brand_code = brand_code;
            this.upd_dt = upd_dt;
        }


        /// <summary>
        /// Get active models on sale
        /// </summary>
        /// <returns></returns>
        public static MstModel[] GetMstModel()
        {
            MstModel[] results = null;
            int count = 0;
            // SELECT * is read by column name, so the six named columns must exist in the table;
            // any further columns are ignored.
            System.Data.DataSet ds = SQL_HELLPER.Data_Set(ref count, @"SELECT * FROM  tbl_mst_model  WHERE (Sales_Cn = 'Y' and active='Y')", null, "showman");

            if (Control.CheckDataSet(ds))
            {
                results = new MstModel[ds.Tables[0].Rows.Count];
                for (int i = 0; i < results.Length; i++)
                {
                    // upd_dt is copied with plain ToString, so a date value comes out in the
                    // current culture's default format, not the "u" format GenWarranty uses. The
                    // method returns null when the data set is rejected.
                    MstModel customerObj = new MstModel(ds.Tables[0].Rows[i]["model_code"].ToString(),
                                                          ds.Tables[0].Rows[i]["model_desc"].ToString(),
                                                          ds.Tables[0].Rows[i]["sales_cn"].ToString(),
                                                          ds.Tables[0].Rows[i]["pro_family"].ToString(),
        ds.Tables[0].Rows[i]["brand_code"].ToString(),
        ds.Tables[0].Rows[i]["upd_dt"].ToString());

                    results[i] = customerObj;
                }

            }
            return results;
        }

       
    }

}
