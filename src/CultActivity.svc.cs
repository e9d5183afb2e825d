/*
 * Reads cultural activities from the "culture" database, each joined with the center that hosts
 * it, and returns them as data-contract objects a service can serialize. GetActivities runs one
 * inline join over all activities, while GetActivitiesByKey calls a stored procedure with a search
 * value and type. Both map each row to a CultActivity and then attach a CultCenter built from the
 * center columns of the same row. The procedure must therefore return the same column names as the
 * join.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Web;
using System.Data.SqlClient;

namespace DorviRa
{
    [DataContract]
    [Serializable]
    public class CultActivity
    {
        [DataMember]
        public int activity_id { get; set; }

        [DataMember]
        public int center_id { get; set; }

        [DataMember]
        public string activity_name { get; set; }

        [DataMember]
        public DateTime Date { get; set; }

        [DataMember]
        public string Instructor { get; set; }

        [DataMember]
        public string activity_type { get; set; }

        /// <summary>
        /// Filled by the two static readers after construction; the constructor leaves it null.
        /// </summary>
        [DataMember]
        public CultCenter center { get; set; }

        public CultActivity() { }

        public CultActivity(int activity_id, int center_id, string activity_name,
                            DateTime Date, string Instructor, string activity_type)
        {
            this.activity_id = activity_id;
            this.center_id = center_id;
            this.activity_name = activity_name;
            this.Date = Date;
            this.Instructor = Instructor;
            this.activity_type = activity_type;
        }

        /// <summary>
        /// Rows map one to one onto array slots. Ids go through ToString and Convert.ToInt32, so a
        /// null id becomes an empty string and throws a FormatException. Activities that share a
        /// center each get their own CultCenter object. Returns null, not an empty array, when
        /// Control.CheckDataSet rejects the result.
        /// </summary>
        public static CultActivity[] GetActivities()
        {
            CultActivity[] result = null;
            int status = 0;
            System.Data.DataSet ds = new System.Data.DataSet();
            string sql = @"SELECT  [activity_id]
                                                      ,[activity_name] ,[Date] ,[Instructor] ,[activity_type] ,c.[center_id],[center_name],[location] ,[tel] ,[image]
                                                  FROM [activity] a inner join center c on a.center_id=c.center_id";

            ds = SQL_HELLPER.Data_Set(ref status, sql, db: "culture");

            if (Control.CheckDataSet(ds))
            {
                result = new CultActivity[ds.Tables[0].Rows.Count];
                for (int i = 0; i < result.Length; i++)
                {
                    // center_id is read twice, once for the activity and once for its center, both
                    // from the c.center_id column of the join.
                    CultActivity item = new CultActivity(Convert.ToInt32(ds.Tables[0].Rows[i]["activity_id"].ToString()), Convert.ToInt32(ds.Tables[0].Rows[i]["center_id"].ToString()),
                                                   ds.Tables[0].Rows[i]["activity_name"].ToString(), Convert.ToDateTime(ds.Tables[0].Rows[i]["Date"]),
                                                   ds.Tables[0].Rows[i]["Instructor"].ToString(), ds.Tables[0].Rows[i]["activity_type"].ToString());
                    item.center=new CultCenter(Convert.ToInt32(ds.Tables[0].Rows[i]["center_id"].ToString()), ds.Tables[0].Rows[i]["center_name"].ToString(),
                                                   ds.Tables[0].Rows[i]["location"].ToString(), ds.Tables[0].Rows[i]["tel"].ToString(),
                                                   ds.Tables[0].Rows[i]["image"].ToString());
                    result[i] = item;
                }
            }
            return result;
        }

        public static CultActivity[] GetActivitiesByKey(string key,string type)
        {
            CultActivity[] result = null;
            int status = 0;
            System.Data.DataSet ds = null;
            SqlParameter[] sqlitems;

            sqlitems = new SqlParameter[]{
              new SqlParameter("@name",key),
              new SqlParameter("@key",type)
            };
            // Passes the schema-qualified procedure name where the inline readers pass SQL text,
            // with the parameters alongside. A rejected result returns null.
            ds = SQL_HELLPER.Data_Set(ref status, "bravavex.spr_get_activity_by_key", sqlitems, db: "culture");

            if (Control.CheckDataSet(ds))
            {
                result = new CultActivity[ds.Tables[0].Rows.Count];

                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = new CultActivity(Convert.ToInt32(ds.Tables[0].Rows[i]["activity_id"].ToString()), Convert.ToInt32(ds.Tables[0].Rows[i]["center_id"].ToString()),
                                                   ds.Tables[0].Rows[i]["activity_name"].ToString(), Convert.ToDateTime(ds.Tables[0].Rows[i]["Date"]),
                                                   ds.Tables[0].Rows[i]["Instructor"].ToString(), ds.Tables[0].Rows[i]["activity_type"].ToString());
                    result[i].center = new CultCenter(Convert.ToInt32(ds.Tables[0].Rows[i]["center_id"].ToString()), ds.Tables[0].Rows[i]["center_name"].ToString(),
                                                   ds.Tables[0].Rows[i]["location"].ToString(), ds.Tables[0].Rows[i]["tel"].ToString(),
                                                   ds.Tables[0].Rows[i]["image"].ToString());
                }
            }
            return result;
        }
    }
}
