/*
 * Reads and writes device registrations kept in tbl_mst_push_notification, each holding reg_id,
 * IMEI, mac_address and loc_code. GetMstReg loads every row into MstReg objects. InsertReg passes
 * one object's four fields to the spr_insert_tbl_mst_push_notification procedure.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using System.Runtime.Serialization;
using System.Data.SqlClient;

namespace DorviRa
{
    [DataContract]
    public class MstReg
    {
        [DataMember]
        public string reg_id { get; set; }
        [DataMember]
        public string IMEI { get; set; }
        [DataMember]
        public string mac_address { get; set; }
        [DataMember]
        public string loc_code { get; set; }

        public MstReg() { }

        public MstReg(string reg_id, string IMEI, string mac_address, string loc_code)
        {
            this.reg_id = reg_id;
            this.IMEI = IMEI;
            this.mac_address = mac_address;
            this.loc_code = loc_code;

        }




        /// <summary>
        /// One entry per row of tbl_mst_push_notification, or null with no rows.
        /// </summary>
        public static MstReg[] GetMstReg()
        {

            MstReg[] output = null;
            int rowAffected = 0;

            DataSet dsInvoice = SQL_HELLPER.Data_Set(ref rowAffected, "select * from tbl_mst_push_notification;", null, "showman");
            if (Control.CheckDataSet(dsInvoice) == true)
            {
                output = new MstReg[dsInvoice.Tables[0].Rows.Count];
                for (int i = 0; i < dsInvoice.Tables[0].Rows.Count; i++)
                {
                    // Columns are read by position 0 to 3, so the table's column order must be
                    // reg_id, IMEI, mac_address, loc_code. With select *, an added or reordered
                    // column shifts the values into the wrong properties.
                    output[i] = new MstReg(dsInvoice.Tables[0].Rows[i][0].ToString(), 
                                dsInvoice.Tables[0].Rows[i][1].ToString(),
                                dsInvoice.Tables[0].Rows[i][2].ToString(), 
                                dsInvoice.Tables[0].Rows[i][3].ToString());

                }
            }
            return output;

        }

          /// <summary>
          /// temp is not changed, and Non_Query's return value is discarded, so a caller gets no
          /// success signal. Only an exception, rethrown from the catch, reports a failure.
          /// </summary>
          public static void InsertReg(ref MstReg temp)
          {
              try
              {
                  int rowAffected = 0;
                  SqlParameter[] prms = new SqlParameter[]{
                    new SqlParameter("@reg_id",temp.reg_id),
                    new SqlParameter("@IMEI",temp.IMEI),
                    new SqlParameter("@mac_address",temp.mac_address),
                    new SqlParameter("@loc_code",temp.loc_code)                 
                    
                };

                  SQL_HELLPER.Non_Query(ref rowAffected, "[spr_insert_tbl_mst_push_notification]", prms, "showman");

              }
              catch (Exception ex)
              {
                  throw ex;
              }

          }

    }
}
