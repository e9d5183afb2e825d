/*
 * Supplies static operations for mobile serial numbers and stock movements between locations,
 * built on stored procedures run through SQL_HELLPER on the "showman" connection. Receipt numbers,
 * serial numbers, bulk receipts and transfers are each produced by one method. GetAppSerial chains
 * them: it either creates a serial, receives it at the store from Control.GetMstStore and
 * transfers it to the target, or moves an existing serial there in two transfers. Transfer
 * performs a two-step move through an intermediate location and checks the result in
 * tbl_gen_warranty. SendNotification posts a message over HTTP.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Data.SqlClient;
using System.Net;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Runtime.Serialization;

namespace DorviRa
{
    /// <summary>
    /// Instances only carry serialNo and Loc_code for serialization; all the work is in static
    /// methods that keep no state between calls.
    /// </summary>
    [DataContract]
    [Serializable]
    public class wsSerial
    {
        [DataMember]
        public string serialNo { get; set; }

        [DataMember]
        public string Loc_code { get; set; }

        #region Newly Added




        /// <summary>
        /// Posts a form-encoded message to the address in the GcmSendUrl app setting, using the
        /// GcmServerApiKey setting as the Authorization key, and returns the response body as text.
        /// GetResponse throws a WebException when the server answers with an error status, and
        /// nothing here catches it.
        /// </summary>
        public static String SendNotification(String deviceId, String message)
        {

            string SERVER_API_KEY = System.Configuration.ConfigurationManager.AppSettings["GcmServerApiKey"];
            string SENDER_ID = "YOUR_SENDER_ID";
            WebRequest tRequest;
            tRequest = WebRequest.Create(System.Configuration.ConfigurationManager.AppSettings["GcmSendUrl"]);
            tRequest.Method = "post";
            tRequest.ContentType = " application/x-www-form-urlencoded;charset=UTF-8";
            // Headers.Add with a single "name: value" string parses the text into the header name
            // and its value.
            tRequest.Headers.Add(string.Format("Authorization: key={0}", SERVER_API_KEY));

            tRequest.Headers.Add(string.Format("Sender: id={0}", SENDER_ID));

            // message, time and deviceId are URL-encoded into the form body. time_to_live is 108
            // seconds, and every message shares one collapse key, so an undelivered message is
            // replaced by the next one.
            string postData = "collapse_key=score_update&time_to_live=108&delay_while_idle=1&data.message=" + HttpUtility.UrlEncode(message) + "&data.time=" + HttpUtility.UrlEncode(System.DateTime.Now.ToString()) + "&registration_id=" + HttpUtility.UrlEncode(deviceId) + "";

            // The full form body, including message and device id, is also written to the console.
            Console.WriteLine(postData);
            Byte[] byteArray = Encoding.UTF8.GetBytes(postData);
            // ContentLength must equal the byte count of the body and must be set before
            // GetRequestStream, because it cannot change once the request stream is open.
            tRequest.ContentLength = byteArray.Length;

            Stream dataStream = tRequest.GetRequestStream();
            dataStream.Write(byteArray, 0, byteArray.Length);
            dataStream.Close();

            WebResponse tResponse = tRequest.GetResponse();

            dataStream = tResponse.GetResponseStream();

            StreamReader tReader = new StreamReader(dataStream);

            String sResponseFromServer = tReader.ReadToEnd();

            tReader.Close();
            dataStream.Close();
            tResponse.Close();

            return sResponseFromServer;
        }











        #endregion





        #region GeneratePONo
        /// <summary>
        /// Takes the new receipt number from the 11-character output of spr_Generate_ReceiptNo. A
        /// failure is thrown on.
        /// </summary>
        public static string Generate_ReceiptNo(string loc_code)
        {
            try
            {
                int ret = 0;

                SqlParameter[] prm = {
                                      new SqlParameter("@strLocCode", loc_code),
                                      new SqlParameter("@strReceiptNo", SqlDbType.VarChar,11)
            
                                     };

                // Direction must be set before Non_Query runs so that the procedure's value is
                // copied back into prm[1]. The 11-character size caps the returned number.
                prm[1].Direction = ParameterDirection.Output;

                SQL_HELLPER.Non_Query(ref ret, "spr_Generate_ReceiptNo", prm,"showman");

                return prm[1].Value.ToString();
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        #endregion

        #region GenerateTransferNo
        /// <summary>
        /// Runs spr_Generate_transferNo for the given serials, types, stock codes and quantities
        /// and returns the four output values in one result. On any exception it returns a newly
        /// constructed result instead of throwing, so callers test strTransferNo; GetAppSerial
        /// treats a null or empty number as failure.
        /// </summary>
        public static ZENVATRA_Components.clsStoreAcc_Trn.StructStrTransResult GenerateTransferNo(string userCode,
                                                                              string rolename,
                                                                              string strMobileSerialNos,
                                                                              string strMobileTypes,
                                                                              string strStockCodes,
                                                                              string strQtys,
                                                                              string strYearlySn,
                                                                              string strRemarks,
                                                                              string strDriverCode,
                                                                              string strIssueLocCode,
                                                                              string strReceiveLocCode,
                                                                              string strLocCode,
                                                                              string strUserCode,
                                                                              string userType)
        {
            try
            {
                int ret = 0;

                // Positions matter here. Indexes 11 to 14 are the outputs read back below and
                // index 15 is the input strYearlySn, so inserting a parameter earlier shifts them.
                // @catCode turns userType into a quoted list through getCategoryConstraintsCond.
                SqlParameter[] prm = {                      
                                      
                                      new SqlParameter("@strMobileSerialNos", strMobileSerialNos),
                                      new SqlParameter("@strMobileTypes", strMobileTypes),
                                      new SqlParameter("@strStockCodes", strStockCodes),   
                                      new SqlParameter("@strQtys", strQtys),
                                      new SqlParameter("@strRemarks", strRemarks),
                                      new SqlParameter("@strDriverCode", strDriverCode),
                                      new SqlParameter("@strIssueLocCode", strIssueLocCode),
                                      new SqlParameter("@strReceiveLocCode", strReceiveLocCode),
                                      new SqlParameter("@strLocCode", strLocCode),
                                      new SqlParameter("@strUserCode", strUserCode),
                                      new SqlParameter("@catCode", getCategoryConstraintsCond(userType)),
                                      new SqlParameter("@strMobileSrNoResult", SqlDbType.VarChar,4000),
                                      new SqlParameter("@strStockCodesResult", SqlDbType.VarChar,4000),
                                      new SqlParameter("@strQtyResult", SqlDbType.VarChar,4000),
                                      new SqlParameter("@strTransferNo", SqlDbType.VarChar,11),
                                      new SqlParameter("@strYearlySn", strYearlySn)
                
                                     };

                prm[11].Direction = ParameterDirection.Output;
                prm[12].Direction = ParameterDirection.Output;
                prm[13].Direction = ParameterDirection.Output;
                prm[14].Direction = ParameterDirection.Output;

                int x = SQL_HELLPER.Non_Query(ref ret,
                                          "spr_Generate_transferNo", prm,"showman");

                ZENVATRA_Components.clsStoreAcc_Trn.StructStrTransResult result = new  ZENVATRA_Components.clsStoreAcc_Trn.StructStrTransResult();

                // A result of 2 from Non_Query is reported as transfer number "-2" with empty
                // result strings, and the outputs are not read. Any other result, including 0,
                // takes the output values.
                if (x == 2)
                {
                    result.strMobileSrNoResult = "";
                    result.strStockCodesResult = "";
                    result.strQtyResult = "";
                    result.strTransferNo = "-2";
                    return result;
                }

                else
                {
                    // An output left as SQL NULL becomes "" through DBNull's ToString.
                    result.strMobileSrNoResult = prm[11].Value.ToString();
                    result.strStockCodesResult = prm[12].Value.ToString();
                    result.strQtyResult = prm[13].Value.ToString();
                    result.strTransferNo = prm[14].Value.ToString();
                    
                    return result;
                }

                

            }
            catch (Exception)
            {
                return new ZENVATRA_Components.clsStoreAcc_Trn.StructStrTransResult();
            }
        }
        #endregion

        #region UserTypeConstraints
        /// <summary>
        /// Joins the first column of every row from spr_getCategoryConstraints with commas, so rows
        /// A and B give "A,B". No rows give "", and so does any error, including a null data set.
        /// </summary>
        public static string getCategoryConstraints(string strUserType)
        {
            try
            {
                int ret = 0;
                string result = "";

                SqlParameter[] prm ={
                                    new SqlParameter("@strUserType",strUserType)
                                    };

                DataSet ds = SQL_HELLPER.Data_Set(ref ret, "spr_getCategoryConstraints", prm,"showman");

                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        result += ds.Tables[0].Rows[i][0].ToString() + ",";
                    }
                }

                if (result != "")
                {
                    // Drops the comma added after the last value.
                    result = result.Remove(result.Length - 1, 1);
                }

                return result;
            }
            catch
            {
                return "";
            }

        }

        public static string getCategoryConstraintsCond(string strUserType)
        {


            try
            {
                string[] arrCats;

                string resultCat = "";

                arrCats = getCategoryConstraints(strUserType).Replace("'", "").Split(',');

                for (int i = 0; i < arrCats.Length; i++)
                {
                    resultCat += "'" + arrCats[i] + "',";
                }

                if (resultCat.Length > 0)
                {
                    // Split returns at least one item, so resultCat always ends with a comma at
                    // this point, which this removes.
                    resultCat = resultCat.Remove(resultCat.Length - 1, 1);
                }

                return resultCat;
            }
            catch (Exception)
            {
                return "";
            }





        }
        #endregion

        #region  GenerateBulkMobilReceiptNo
        /// <summary>
        /// Runs spr_Generate_bulkmobile_receipt and returns its scalar result as text. Any failure,
        /// including a null scalar whose ToString throws, returns "", which GetAppSerial treats as
        /// a failed receipt.
        /// </summary>
        public static string GenerateBulkMobilReceiptNo(string user_code,
                                                        string rolename,
                                                        string strReceiptNo,
                                                        string strFileData,
                                                        string strStockCode,
                                                        int intQty,
                                                        string strRemarks,
                                                        string strLocCode,
                                                        string strUserCode,
                                                        int intCount,
                                                        int customs_info,
                                                        string userType,
                                                        int flag)
        {
            try
            {
                int ret = 0;

                // strFileData carries the serial text to receive. GetAppSerial passes a single
                // serial with its trailing separator removed.
                SqlParameter[] prm = {                      
                                      new SqlParameter("@strFileData", strFileData),
                                      new SqlParameter("@strStockCode", strStockCode),
                                      new SqlParameter("@intQty", intQty),   
                                      new SqlParameter("@strRemarks", strRemarks),
                                      new SqlParameter("@strLocCode", strLocCode),
                                      new SqlParameter("@strUserCode", strUserCode),
                                      new SqlParameter("@strReceiptNo", strReceiptNo),
                                      new SqlParameter("@intCount", intCount),
                                      new SqlParameter("@catCode", getCategoryConstraintsCond(userType)),
                                      new SqlParameter("@customs_info", customs_info),
                                      new SqlParameter("@flag", flag)
                };

                return SQL_HELLPER.Scalar(ref ret, "spr_Generate_bulkmobile_receipt", prm,"showman").ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }
        #endregion

        #region GetSerialNumbers
        /// <summary>
        /// The database function builds qty serial numbers in one string. GetAppSerial drops the
        /// last character of this string, so it is assumed to end with a separator. A null result
        /// or an error is thrown.
        /// </summary>
        public static string GetSerialNumbers(int qty)
        {

            try
            {
                int ret = 0;
                // qty is an int, so only digits and a possible minus sign reach the SQL text.
                string query = "select  dbo.GenerateSerialNumbers(" + qty.ToString() + ")";

                object obj = SQL_HELLPER.Scalar(ref ret, query, null,"showman");
                return obj == null || obj == DBNull.Value ? throw new Exception("NULL!!") : obj.ToString();
            }
            catch (Exception e)
            {   
                throw e;            
            }
        }
        #endregion

        #region Transfer
        public static MstStock Transfer(string serial, string loc_code)
        {
            // helper is reassigned before each step, so the marker in an error message shows the
            // last step reached.
            string helper = "2222";
            try 
	        {	        
                int ret = 0;
                SqlParameter[] aPrams ={ new SqlParameter("@mobile_slno", serial),
                                         new SqlParameter("@loc_code", loc_code) };
                DataSet ds = SQL_HELLPER.Data_Set(ref ret, "spr_check_transfer", aPrams,"showman");
                // This query reads loc_type2 of the target location, while ds supplies the current
                // record's own loc_type2.
                DataSet ds2 = SQL_HELLPER.Data_Set(ref ret, "select loc_type2 from tbl_mst_location where loc_code='" + (loc_code ?? "").Replace("'", "''") + "'", null,"showman");

                if (Control.CheckDataSet(ds))
	            {
                    string loc_transfer_to = "";

                    // Choosing the intermediate: "V" at the target gives the wholesale store, "R"
                    // at both the target and the current record gives the secondary showroom, and
                    // anything else gives the wholesale store. When ds2 is empty, loc_transfer_to
                    // stays "" for both transfers.
                    if (Control.CheckDataSet(ds2))
                    {
                        if (ds2.Tables[0].Rows[0]["loc_type2"].ToString().ToUpper() == "V")
                        {
                            loc_transfer_to = Control.GetWholesaleStore();
                        }
                        else if (ds2.Tables[0].Rows[0]["loc_type2"].ToString().ToUpper().Trim() == "R" && ds.Tables[0].Rows[0]["loc_type2"].ToString().ToUpper().Trim() == "R")
                        {
                            loc_transfer_to = Control.GetSecondaryShowroom();
                        }
                        else
                        {
                            loc_transfer_to = Control.GetWholesaleStore();
                        }
                        
                    }
                    
                        helper = "6666";
                        // Only the first row of ds is used, so a serial with several matching
                        // records is moved from the first one's loc_code. The user code and
                        // @catCode are fixed for these automatic transfers, and indexes 11 to 14
                        // and 16 are outputs.
                        SqlParameter[] iPrams ={new SqlParameter("@strMobileSerialNos",serial),
                                            new SqlParameter("@strMobileTypes",ds.Tables[0].Rows[0]["mobile_type"].ToString()),
                                            new SqlParameter("@strStockCodes"," "),
                                            new SqlParameter("@strQtys","1"),
                                            new SqlParameter("@strRemarks","Auto"),
                                            new SqlParameter("@strDriverCode","Auto"),
                                            new SqlParameter("@strIssueLocCode", ds.Tables[0].Rows[0]["loc_code"].ToString()),
                                            new SqlParameter("@strReceiveLocCode",loc_transfer_to),
                                            new SqlParameter("@strLocCode",loc_transfer_to),
                                            new SqlParameter("@strUserCode","USR1373"),
                                            new SqlParameter("@catCode","U004"),
                                            new SqlParameter("@strMobileSrNoResult",SqlDbType.VarChar,4000),
                                            new SqlParameter("@strStockCodesResult",SqlDbType.VarChar,4000),
                                            new SqlParameter("@strQtyResult",SqlDbType.VarChar,4000),
                                            new SqlParameter("@strTransferNo", SqlDbType.VarChar,11),
                                            new SqlParameter("@strYearlySn","Auto"),
                                            new SqlParameter("@res", SqlDbType.VarChar,4000)
                        };

                        iPrams[11].Direction = ParameterDirection.Output;
                        iPrams[12].Direction = ParameterDirection.Output;
                        iPrams[13].Direction = ParameterDirection.Output;

                        helper = "8888";
                        iPrams[14].Direction = ParameterDirection.Output;

                        helper = "7777";
                        iPrams[16].Direction = ParameterDirection.Output;

                        ret = 0;

                        helper = "5555";
                        SQL_HELLPER.Non_Query(ref ret, "[spr_Generate_transferNo_2]", iPrams,"showman");

                        // For the second run only the locations change: the intermediate becomes
                        // the issuer and loc_code the receiver. The serial, type and output
                        // parameters at the other indexes stay in place.
                        iPrams[6] = new SqlParameter("@strIssueLocCode", loc_transfer_to);
                        iPrams[7] = new SqlParameter("@strReceiveLocCode", loc_code);
                        iPrams[8] = new SqlParameter("@strLocCode", loc_transfer_to);
                        
                        helper = "4444";
                        // ret is not checked after either run; success is judged only by
                        // CheckSerialTransfer below.
                        SQL_HELLPER.Non_Query(ref ret, "[spr_Generate_transferNo_2]", iPrams,"showman");

                        MstStock s = MstStock.GetMstStockByStkCode(ds.Tables[0].Rows[0]["stk_code"].ToString());

                        helper = "3333";
                        // The @res value left by the second run becomes the returned Loc_code.
                        s.Loc_code = iPrams[16].Value.ToString();
                        if (wsSerial.CheckSerialTransfer(serial, loc_code) > 0)
                        {
                            return s;
                        }
                        else
                        {
                            return new MstStock() { stk_code = "NULL!!" };
                        }
                    }
                
                else
                {   
                    return new MstStock() { stk_code = "NULL!!" };
                }

	        }
	        catch (Exception e)
	        {
                return new MstStock() { stk_code = e.Message +" "+ helper};
	        }
        }
        #endregion

        #region Transfer Check
        /// <summary>
        /// Counts tbl_gen_warranty rows for the serial at the location. SQL Server's COUNT(*)
        /// yields int, so the unboxing cast matches. Transfer treats any count above zero as
        /// arrival.
        /// </summary>
        public static int CheckSerialTransfer(string serial, string loc_code)
        {
            try
            {
                int ret = 0;

                string query = "select count(*) from tbl_gen_warranty where mobile_slno = '" + (serial ?? "").Replace("'", "''") + "' and loc_code = '" + (loc_code ?? "").Replace("'", "''") + "'";
                
                
                return (int)SQL_HELLPER.Scalar(ref ret, query, null,"showman");
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        #endregion

        #region GetSerial
        /// <summary>
        /// Convert.ToInt32 throws on non-numeric text, and the error is thrown on, as is a null
        /// result. This keeps the value numeric before it is placed into the SQL text.
        /// </summary>
        public static string GetSerial(string value)
        {
            try
            {
			 	int ret = 0;
                string query = "select  dbo.GenerateSerialNumbers(" + Convert.ToInt32(value).ToString() + ")";

                object obj = SQL_HELLPER.Scalar(ref ret, query, null,"showman");
                // Unlike GetSerialNumbers, only null is rejected here; a DBNull result becomes ""
                // through ToString.
                return obj == null ? throw new Exception("Null result!") : obj.ToString();
			}
	        catch (Exception e)
	        {
                throw e;	        
	        }
        }
        #endregion

        #region GetAppSerial
        /// <summary>
        /// Returns a serial for the stock code that ends at loc_code, or "" when none is found; a
        /// receipt or transfer that fails is thrown on. Serials are created for categories 08, 04
        /// and 07, and otherwise the oldest "SL" serial held elsewhere is taken.
        /// </summary>
        public static string GetAppSerial(string stk_code,string loc_code,string user_code)
        {
            try
            {
                int ret = 0;
                string online_serial = "";

                ZENVATRA_Components.clsStoreBulk_Trn sr = new ZENVATRA_Components.clsStoreBulk_Trn();
                ZENVATRA_Components.clsStoreAcc_Trn acc_trn = new ZENVATRA_Components.clsStoreAcc_Trn();
                string receipt;
                // The stock's category decides the path below; single quotes in the stock code are
                // doubled inside the literal.
                string query = "select cat_code from tbl_mst_stock where stk_code='" + (stk_code ?? "").Replace("'", "''") + "'";

                object obj = SQL_HELLPER.Scalar(ref ret, query, null,"showman");

                // A null scalar result for an unknown stock code throws here.
                if (obj.ToString() == "08" || obj.ToString() == "04" || obj.ToString() == "07")
                {

                    // Create path: a receipt number for loc_code, then one new serial whose
                    // trailing separator is removed. GetSerialNumbers throws instead of returning
                    // null, but an empty string would make Remove throw
                    // ArgumentOutOfRangeException.
                    receipt = wsSerial.Generate_ReceiptNo(loc_code);
                    online_serial = wsSerial.GetSerialNumbers(1);

                    online_serial = online_serial.Remove(online_serial.Length - 1, 1);

                    // The serial is first received as quantity 1 at the store from
                    // Control.GetMstStore. Because || stops at the first true test, the transfer
                    // from that store to loc_code runs only when the receipt returned non-empty
                    // text. The fixed user type "U004" becomes @catCode through
                    // getCategoryConstraintsCond.
                    if (wsSerial.GenerateBulkMobilReceiptNo(user_code, "SalesExecutive,", receipt, online_serial, stk_code,
                                   1, "Auto", Control.GetMstStore(), user_code, 0, 0, "U004", 0) == "" ||
                        string.IsNullOrEmpty(wsSerial.GenerateTransferNo(user_code, "SalesExecutive,", online_serial, "SL", "", "1",
                    "0", "Auto", "Auto", Control.GetMstStore(), loc_code, Control.GetMstStore(), user_code, "U004").strTransferNo))
                        throw new Exception("Serial " + online_serial + " was not received and moved to " + loc_code);
                }
                else
                {
                    // Existing path: the oldest serial of type SL for this stock code held
                    // anywhere except S630, by created_dt. With no such row, online_serial stays
                    // "" and that is returned.
                    string query2 = "select top 1 mobile_slno,loc_code from tbl_gen_warranty where stk_code = '" + (stk_code ?? "").Replace("'", "''") + "' and mobile_type = 'SL' and loc_code <> 'S630' order by created_dt asc";

                    DataSet data = SQL_HELLPER.Data_Set(ref ret, query2,null,"showman");

                    if (data.Tables[0].Rows.Count > 0)
                    {
                        string serial = data.Tables[0].Rows[0]["mobile_slno"].ToString();
                        string loc = data.Tables[0].Rows[0]["loc_code"].ToString();

                        // Two transfers: from the serial's location to the store from
                        // Control.GetMstStore, then from that store to loc_code. The second runs
                        // only when the first returned a number, and either failure throws an
                        // exception naming the serial. A serial already in that store is issued
                        // and received at the same location by the first transfer.
                        if (string.IsNullOrEmpty(wsSerial.GenerateTransferNo(user_code, "SalesExecutive,", serial, "SL", "", "1",
                        "0", "Auto", "Auto", loc, Control.GetMstStore(), Control.GetMstStore(), user_code,"U004").strTransferNo) ||
                            string.IsNullOrEmpty(wsSerial.GenerateTransferNo(user_code,"SalesExecutive,",serial, "SL", "", "1",
                        "0","Auto","Auto",Control.GetMstStore(),loc_code,Control.GetMstStore(),user_code, "U004").strTransferNo))
                            throw new Exception("Serial " + serial + " was not moved to " + loc_code);

                        online_serial = serial;
                    }
                   
                }

                // Returns "" only when the existing path finds no row; the create path either
                // returns its new serial or throws.
                return online_serial;
   
            }
	        catch (Exception e)
	        {
                throw e;	        
	        }
        }
        #endregion
    }
}
