/*
 * Reads the read, write and delete policy values recorded for one table name in
 * tbl_mst_policyStatement. GetMstpolicy filters on tblName, with single quotes doubled, and builds
 * one Mstpolicy per matching row.
 */
using System;
using System.Web;
using System.Data;
using System.Runtime.Serialization;

namespace DorviRa
{
    [DataContract]
    public class Mstpolicy
    {
        [DataMember]
        public string tblName { get; set; }
        [DataMember]
        public string readPS { get; set; }
        [DataMember]
        public string writePS { get; set; }
        [DataMember]
        public string deletePS { get; set; }

        public Mstpolicy() { }

        public Mstpolicy(string tblName, string readPS, string writePS, string deletePS)
        {
            this.tblName = tblName;
            this.readPS = readPS;
            this.writePS = writePS;
            this.deletePS = deletePS;
        }




        /// <summary>
        /// Returns null rather than an empty array when Control.CheckDataSet rejects the set. There
        /// is no catch, so a failed query or a missing column throws to the caller.
        /// </summary>
        public static Mstpolicy[] GetMstpolicy(string tblName)
        {

            Mstpolicy[] output = null;
            int rowAffected = 0;

            // Although select * is used, only tblName, readPS, writePS and deletePS are read, by
            // name, so extra columns or their order do not matter.
            DataSet dsInvoice = SQL_HELLPER.Data_Set(ref rowAffected, "SELECT * FROM [tbl_mst_policyStatement] where tblName='" + (tblName ?? "").Replace("'", "''") + "'  ;", null, "showman");
            if (Control.CheckDataSet(dsInvoice) == true)
            {
                output = new Mstpolicy[dsInvoice.Tables[0].Rows.Count];

                for (int i = 0; i < output.Length; i++)
                {
                    Mstpolicy temp = new Mstpolicy(dsInvoice.Tables[0].Rows[i]["tblName"].ToString(),
                                                    dsInvoice.Tables[0].Rows[i]["readPS"].ToString(),
                                                    dsInvoice.Tables[0].Rows[i]["writePS"].ToString(),
                                                    dsInvoice.Tables[0].Rows[i]["deletePS"].ToString()
                                                );
                    output[i] = temp;
                }
            }
            return output;

        }


    }
}
