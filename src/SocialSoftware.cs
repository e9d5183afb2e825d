/*
 * Loads every row of a software table through SQL_HELLPER and maps the app_id, app_name, app_path
 * and app_desc columns onto SocialSoftware objects through the four-argument constructor.
 */
using ZENVATRA_Components;
using System;
using System.Runtime.Serialization;
using System.Web;
using System.Data.SqlClient;
using System.Data;

namespace DorviRa
{
    [DataContract]
    [Serializable]
    public class SocialSoftware
    {
        [DataMember]
        public int app_id { get; set; }
        [DataMember]
        public string app_name { get; set; }
        [DataMember]
        public string app_path { get; set; }
        [DataMember]
        public string app_desc { get; set; }
        public SocialSoftware()
        {

        }
        public SocialSoftware(int app_id, string app_name, string app_path, string app_desc)
        {
            this.app_id = app_id;
            this.app_name = app_name;
            this.app_path = app_path;
            this.app_desc = app_desc;
        }

        public static SocialSoftware[] GetSoftware()
        {
            SocialSoftware[] s_Lst = null;
            int error = 0;
            // Unlike the other readers, this one passes "culture" rather than "showman" and has no
            // try/catch, so exceptions from the query or the mapping reach the caller directly.
            DataSet ds = SQL_HELLPER.Data_Set(ref error, "SELECT * FROM dbo.tbl_zenvatra_mobile_software", null, "culture");

            if (Control.CheckDataSet(ds))
            {
                s_Lst = new SocialSoftware[ds.Tables[0].Rows.Count];
                for (int i = 0; i < s_Lst.Length; i++)
                {
                    // app_id goes through ToString and then Convert.ToInt32, so a DBNull id
                    // becomes an empty string and throws a FormatException.
                    SocialSoftware s = new SocialSoftware(Convert.ToInt32(ds.Tables[0].Rows[i]["app_id"].ToString()), ds.Tables[0].Rows[i]["app_name"].ToString(), ds.Tables[0].Rows[i]["app_path"].ToString(), ds.Tables[0].Rows[i]["app_desc"].ToString());
                    s_Lst[i] = s;
                }
            }

            // Null, not an empty array, when CheckDataSet rejects the data set.
            return s_Lst;

        }
    }
}
