/*
 * Reads all rows of tbl_gen_category through SQL_HELLPER.Data_Set, using the "showman" argument,
 * and turns each into a serializable GenCategory holding a code and a description. Callers get an
 * array, or null when Control.CheckDataSet rejects the result.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Runtime.Serialization;

namespace DorviRa
{
    [Serializable]
    [DataContract()]
    public class GenCategory
    {
        [DataMember()]
        public string cat_code { get; set; }
        [DataMember()]
        public string cat_desc { get; set; }

        public GenCategory()
        {
        }

        public GenCategory(string cat_code, string cat_desc)
        {
            this.cat_code = cat_code;
            this.cat_desc = cat_desc;
        }

        public static GenCategory[] GetGenCategory()
        {
            // Stays null unless the check passes, so callers must handle null, not just an empty
            // array.
            GenCategory[] cat = null;
            int Reccount = 0;
            DataSet dtEmp = SQL_HELLPER.Data_Set(ref Reccount, @"SELECT cat_code,cat_desc from tbl_gen_category", null, "showman");
            if (Control.CheckDataSet(dtEmp))
            {
                // Sized from the first table's row count, so three rows give three entries in row
                // order.
                cat = new GenCategory[dtEmp.Tables[0].Rows.Count];
                for (int i = 0; i < cat.Length; i++)
                {
                    GenCategory catA = new GenCategory(dtEmp.Tables[0].Rows[i]["cat_code"].ToString(),
                        dtEmp.Tables[0].Rows[i]["cat_desc"].ToString());

                    cat[i] = catA;
                }
            }
            return cat;
        }

    }
}
