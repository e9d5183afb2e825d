/*
 * Loads the category and brand pairs listed in tbl_policyStatement for one user type.
 * GetMstPolicyStatement runs a single query, with single quotes in user_type doubled. It turns
 * each row into a MstPolicyStatement through the three-argument constructor, reading the columns
 * by name.
 */
using System;
using System.Web;
using System.Data;
using System.Runtime.Serialization;

namespace DorviRa
{
    [Serializable]
    [DataContract]
    public class MstPolicyStatement
    {
        [DataMember]
        public string user_type { get; set; }
        [DataMember]
        public string cat_code { get; set; }
        [DataMember]
        public string brand_code { get; set; }

        public MstPolicyStatement() { }

        public MstPolicyStatement(string user_type, string cat_code, string brand_code)
        {
            this.user_type = user_type;
            this.cat_code = cat_code;
            this.brand_code = brand_code;
        }




        /// <summary>
        /// Returns null, not an empty array, when Control.CheckDataSet rejects the set. There is no
        /// catch, so query or column errors reach the caller.
        /// </summary>
        public static MstPolicyStatement[] GetMstPolicyStatement(string user_type)
        {

            MstPolicyStatement[] output = null;
            int rowAffected = 0;

            DataSet dsInvoice = SQL_HELLPER.Data_Set(ref rowAffected, "SELECT [user_type] ,[cat_code] ,[brand_code] FROM [tbl_policyStatement] where [user_type]='" + (user_type ?? "").Replace("'", "''") + "'", null, "showman");
            if (Control.CheckDataSet(dsInvoice) == true)
            {
                output = new MstPolicyStatement[dsInvoice.Tables[0].Rows.Count];

                for (int i = 0; i < output.Length; i++)
                {
                    MstPolicyStatement temp = new MstPolicyStatement(dsInvoice.Tables[0].Rows[i]["user_type"].ToString(),
                                                                        dsInvoice.Tables[0].Rows[i]["cat_code"].ToString(),
                                                                        dsInvoice.Tables[0].Rows[i]["brand_code"].ToString()
                                                                );
                    output[i] = temp;
                }
            }
            return output;

        }

    }
}
