/*
 * Creates and lists accessory swap requisitions in the "showman" database through stored
 * procedures. AddGenRequisition gathers the session user name, the quantity stored under the
 * "accessoryswap" range and the main store code from helper classes. It passes these with the
 * requisition's serials and location, and returns the receipt number the procedure writes to an
 * output parameter. GetGenRequisitionsByLoc reads back the requisitions for a location, and
 * CheckSerialReqAcc reads a value for a mobile serial.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Web;
using System.Data;
using System.Data.SqlClient;

namespace DorviRa
{
    [DataContract]
    [Serializable]
    public class GenRequisition
    {
        [DataMember]
        public string Old_serial { get; set; }

        [DataMember]
        public string New_serial { get; set; }

        [DataMember]
        public string From_loc_code { get; set; }

        [DataMember]
        public string From_user_code { get; set; }

        [DataMember]
        public string Trn_dt { get; set; }

        public GenRequisition() { }

        public GenRequisition(string old_serial,string new_serial,string from_loc_code,string from_user_code,string trn_dt)
        {
            Old_serial = old_serial;
            New_serial = new_serial;
            From_loc_code = from_loc_code;
            From_user_code = from_user_code;
            Trn_dt = trn_dt;
        }

        /// <summary>
        /// The new serial is sent as the stock code and the old serial as the remark. The result is
        /// the receipt number from the last parameter, and exceptions are rethrown to the caller.
        /// </summary>
        public static string AddGenRequisition(GenRequisition requisition)
        {
           
            try
            {
                int status = 0;
                string username = MstUser.GetUsernameByUsercode(requisition.From_user_code);
                string quantity = MstRanges.GetDescByTypeCode("accessoryswap");
                string store_code = Control.GetMstStore();

                SqlParameter[] sqlitems = new SqlParameter[8];
                sqlitems[0] = new SqlParameter("@strStockCodes", requisition.New_serial);
                sqlitems[1] = new SqlParameter("@strQtys", quantity);
                sqlitems[2] = new SqlParameter("@strRemarks", requisition.Old_serial);
                sqlitems[3] = new SqlParameter("@shwLocCode", requisition.From_loc_code);
                sqlitems[4] = new SqlParameter("@strUserCode", requisition.From_user_code);
                sqlitems[5] = new SqlParameter("@str_loc_code", store_code);
                sqlitems[6] = new SqlParameter("@strSessionUser", username);
                // An output parameter needs its type and size declared up front; its value is read
                // only after Non_Query returns.
                sqlitems[7] = new SqlParameter("@strReceiptNo", SqlDbType.VarChar,11);
                sqlitems[7].Direction = ParameterDirection.Output;

                SQL_HELLPER.Non_Query(ref status, "spr_Generate_req_receipt_by_sl_Acc", sqlitems,db:"showman");

                return sqlitems[7].Value.ToString();
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        /// <summary>
        /// Never returns null: a rejected result or any exception gives an empty array. trn_dt is
        /// formatted with "u", giving year-month-day hour:minute:second followed by Z, without
        /// converting the time to UTC.
        /// </summary>
        public static GenRequisition[] GetGenRequisitionsByLoc(string loc_code)
        {
            int status = 0;

            try
            {
                SqlParameter[] sqlitems = new SqlParameter[1];
                sqlitems[0] = new SqlParameter("@loc_code", loc_code);
                DataSet ds = SQL_HELLPER.Data_Set(ref status, "spr_get_requisition_acc_by_loc", sqlitems, db: "showman");
                GenRequisition[] results;
                if (Control.CheckDataSet(ds))
                {
                    results = new GenRequisition[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < results.Length; i++)
                    {
                        GenRequisition temp = new GenRequisition(ds.Tables[0].Rows[i]["old_serial"].ToString(),
                                                     ds.Tables[0].Rows[i]["new_serial"].ToString(), null, null,
                                                     Convert.ToDateTime(ds.Tables[0].Rows[i]["trn_dt"]).ToString("u"));
                        results[i] = temp;
                    }
                }
                else
                {
                    results = new GenRequisition[0];
                }
                return results;
                
            }
            catch
            {
                return new GenRequisition[0];
            }
        }

        /// <summary>
        /// A null scalar becomes "0", while a DBNull result becomes an empty string through
        /// ToString. Exceptions propagate to the caller.
        /// </summary>
        public static string CheckSerialReqAcc(string mobile_slno)
        {
            int status = 0;
            try
            {
                SqlParameter[] sqlitems = new SqlParameter[1];
                sqlitems[0] = new SqlParameter("@mobile_slno", mobile_slno);
                object result = SQL_HELLPER.Scalar(ref status, "spr_check_serial_req_acc", sqlitems, db: "showman");
                if(result==null)
                {
                    return "0";
            }
                return result.ToString();
            }
            catch(Exception exc)
            {
                throw exc;
            }
        }
    }
}
