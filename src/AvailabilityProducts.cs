/*
 * Records a product a showroom could not supply, together with the stock code offered instead. The
 * DataMember properties let DataContractSerializer carry such a record. The static
 * AddAvailabilityProducts takes the six values as separate arguments and inserts one row into
 * tbl_availability_products on the showman connection.
 */
using System;
using System.Data.SqlClient;
using System.Runtime.Serialization;

namespace DorviRa
{
    /// <summary>
    /// A product a customer asked for at a showroom and could not get, with the one offered in its place.
    /// </summary>
    [DataContract]
    public class AvailabilityProducts
    {
        [DataMember]
        public string Stk_code { get; set; }
        [DataMember]
        public string Rep_Stk_code { get; set; }
        [DataMember]
        public string Loc_code { get; set; }
        [DataMember]
        public string Created_by { get; set; }
        [DataMember]
        public string Created_dt { get; set; }
        [DataMember]
        public string Notes { get; set; }

        /// <summary>
        /// True when the request row was written.
        /// </summary>
        public static bool AddAvailabilityProducts(string stk_code, string rep_stk_code, string loc_code, string created_by, string created_dt, string notes)
        {
            int rowAffected = 0;
            // Each null argument becomes DBNull.Value, because SqlClient treats a parameter whose
            // Value is null as not supplied. Every value, created_dt included, is passed as a
            // string for the database to convert.
            SqlParameter[] prm = new SqlParameter[] {
                new SqlParameter("@stk_code", (object)stk_code ?? DBNull.Value),
                new SqlParameter("@rep_stk_code", (object)rep_stk_code ?? DBNull.Value),
                new SqlParameter("@loc_code", (object)loc_code ?? DBNull.Value),
                new SqlParameter("@created_by", (object)created_by ?? DBNull.Value),
                new SqlParameter("@created_dt", (object)created_dt ?? DBNull.Value),
                new SqlParameter("@notes", (object)notes ?? DBNull.Value)
            };
            // Values reach the insert only through the parameters above, so the SQL text never
            // changes. The method returns true only when Non_Query returns more than zero.
            return SQL_HELLPER.Non_Query(ref rowAffected, "insert into tbl_availability_products (stk_code, rep_stk_code, loc_code, created_by, created_dt, notes) values (@stk_code, @rep_stk_code, @loc_code, @created_by, @created_dt, @notes)", prm, "showman") > 0;
        }
    }
}
