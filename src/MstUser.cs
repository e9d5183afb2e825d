/*
 * Maps rows of tbl_mst_user to serializable MstUser objects and answers small lookups on that
 * table through SQL_HELLPER. GetUsernameByUsercode and GetUserType both funnel into GetUserColumn,
 * which returns one column of one user's row.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.Serialization;

namespace DorviRa
{
    /// <summary>
    /// With DataContract present, DataContractSerializer writes only the four DataMember
    /// properties. Serializers such as BinaryFormatter use the Serializable mark and the fields
    /// instead.
    /// </summary>
    [DataContract]
    [Serializable]
    public class MstUser
    {
        [DataMember]
        public string user_code { get; set; }

        [DataMember]
        public string user_name { get; set; }

        [DataMember]
        public string user_type { get; set; }

        [DataMember]
        public string loc_code { get; set; }

        public MstUser()
        { }
        public MstUser(string user_code, string user_name, string user_type, string loc_code)
        {
            this.user_code = user_code;
            this.user_name = user_name;
            this.user_type = user_type;
            this.loc_code = loc_code;
        }

        /// <summary>
        /// Get all users
        /// </summary>
        public static MstUser[] GetMstUser()
        {
            // results stays null when the query returns no rows, so callers receive null, not an
            // empty array.
            MstUser[] results = null;
            int count = 0;
            DataSet ds = SQL_HELLPER.Data_Set(ref count, @"select user_code, user_name, user_type, loc_code
                          from tbl_mst_user ;", null, "showman");

            if (Control.CheckDataSet(ds))
            {
                results = new MstUser[ds.Tables[0].Rows.Count];
                for (int i = 0; i < results.Length; i++)
                {
                    // A NULL column gives "" here, because DBNull.ToString() returns an empty
                    // string.
                    results[i] = new MstUser(ds.Tables[0].Rows[i]["user_code"].ToString(),
                                             ds.Tables[0].Rows[i]["user_name"].ToString(),
                                             ds.Tables[0].Rows[i]["user_type"].ToString(),
                                             ds.Tables[0].Rows[i]["loc_code"].ToString());
                }
            }
            return results;
        }

        /// <summary>
        /// The users' IP addresses, comma separated; null when none is set.
        /// </summary>
        public static string GetIPList()
        {
            int count = 0;
            DataSet ds = SQL_HELLPER.Data_Set(ref count, "select distinct ip_address from tbl_mst_user where ip_address is not null and ip_address<>'' order by ip_address;", null, "showman");
            if (!Control.CheckDataSet(ds))
                return null;
            // The query has already removed NULL, empty and duplicate addresses and sorted the
            // rest, so the joined string follows that order.
            return string.Join(",", ds.Tables[0].Rows.Cast<DataRow>().Select(r => r[0].ToString()));
        }

        public static string GetUsernameByUsercode(string user_code)
        {
            return GetUserColumn("user_name", user_code);
        }

        public string GetUserType(string user_code)
        {
            return GetUserColumn("user_type", user_code);
        }

        // One column of the user's row; null when the user is unknown.
        static string GetUserColumn(string column, string user_code)
        {
            int count = 0;
            // Only the fixed column names passed by the two callers above are concatenated into
            // the SQL. The user code goes in as a parameter, and a null user code is sent as an
            // empty string.
            object o = SQL_HELLPER.Scalar(ref count, "select " + column + " from tbl_mst_user where user_code = @user_code", new SqlParameter[] { new SqlParameter("@user_code", user_code ?? "") }, "showman");
            return (o == null || o == DBNull.Value) ? null : o.ToString();
        }
    }
}
