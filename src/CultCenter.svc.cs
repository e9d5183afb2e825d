/*
 * Reads cultural centers from the "culture" database into CultCenter data contracts. It either
 * returns all rows of the center table or those a stored procedure returns for a search value and
 * type. CultActivity also builds CultCenter objects through the five-value constructor from its
 * own join columns, so that constructor's parameter order is shared with that file.
 */
using System;
using System.Web;
using System.Runtime.Serialization;
using System.Data;
using System.ServiceModel;
using System.Data.SqlClient;

namespace DorviRa
{
    [DataContract]
    [Serializable]
    public class CultCenter
    {
        [DataMember]
        public int center_id { get; set; }

        [DataMember]
        public string center_name { get; set; }

        [DataMember]
        public string location { get; set; }

        [DataMember]
        public string tel { get; set; }

        [DataMember]
        public string image { get; set; }

        public CultCenter() { }

        /// <summary>
        /// The readers here and in CultActivity all rely on the parameter order id, name, location,
        /// tel, image.
        /// </summary>
        public CultCenter(int center_id, string center_name, 
                            string location, string tel,string image)
        {
            this.center_id = center_id;
            this.center_name = center_name;
            this.location = location;
            this.tel = tel;
            this.image = image;
        }

        /// <summary>
        /// Columns are read by name from SELECT *, so added columns do not disturb the mapping. A
        /// null center_id makes Convert.ToInt32 throw, which this method does not catch.
        /// </summary>
        public static CultCenter[] GetCenters()
        {
            CultCenter[] result = null;
            int status = 0;
            DataSet ds = new DataSet();
            string sql = @"SELECT * FROM [center]";

            ds = SQL_HELLPER.Data_Set(ref status, sql, db: "culture");

            if (Control.CheckDataSet(ds))
            {
                result = new CultCenter[ds.Tables[0].Rows.Count];
                for (int i = 0; i < result.Length; i++)
                {
                    CultCenter item = new CultCenter(Convert.ToInt32(ds.Tables[0].Rows[i]["center_id"].ToString()), ds.Tables[0].Rows[i]["center_name"].ToString(),
                                                   ds.Tables[0].Rows[i]["location"].ToString(), ds.Tables[0].Rows[i]["tel"].ToString(),
                                                   ds.Tables[0].Rows[i]["image"].ToString());
                    result[i] = item;
                }
            }
            return result;
        }

        public static CultCenter[] GetCentersByKey(string key,string type)
        {
            CultCenter[] result = null;
            int status = 0;
            DataSet ds = null;
            SqlParameter[] sqlitems;
         
            sqlitems = new SqlParameter[]
            {   
                new SqlParameter("@name",key),
                new SqlParameter("@key",type)
            };
            ds = SQL_HELLPER.Data_Set(ref status, "bravavex.spr_get_center_by_key", sqlitems, db: "culture");
            if (Control.CheckDataSet(ds))
            {
                result = new CultCenter[ds.Tables[0].Rows.Count];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = new CultCenter(Convert.ToInt32(ds.Tables[0].Rows[i]["center_id"].ToString()), ds.Tables[0].Rows[i]["center_name"].ToString(),
                     ds.Tables[0].Rows[i]["location"].ToString(), ds.Tables[0].Rows[i]["tel"].ToString(),
                     ds.Tables[0].Rows[i]["image"].ToString());
                }
            }
            return result;
        }
    }
}
