/*
 * Lists the current day's stock transfers that leave from or arrive at one location.
 * GetTrfInquiryByLocation runs one query and copies each row into a MstTransferReport. It then
 * appends a final marker element after the data. On an exception it instead returns a one-element
 * array with the message in trf_no.
 */
using System;
using System.Web;
using System.Data;
using System.Runtime.Serialization;

namespace DorviRa
{
    [Serializable]
    [DataContract]
    public class MstTransferReport
    {           
        [DataMember]
        public string trf_no { get; set; }
        [DataMember]
        public string remarks { get; set; }
        [DataMember]
        public string mobile_slno { get; set; }
        [DataMember]
        public string stk_code { get; set; }

        [DataMember]
        public string stk_desc { get; set; }
        [DataMember]
        public string model_code { get; set; }
        /// <summary>
        /// Holds 'To' or 'From', as computed by the query's case expression.
        /// </summary>
        [DataMember]
        public string type { get; set; }
        [DataMember]
        public string cat_code { get; set; }
         public MstTransferReport()
        {
        }
         public MstTransferReport(string trf_no, string remarks, string mobile_slno, string stk_code, string stk_desc, string model_code, string type, string cat_code)
        {
            this.trf_no = trf_no;
            this.remarks = remarks;
            this.mobile_slno = mobile_slno;
            this.stk_code = stk_code;
            this.stk_desc = stk_desc;
            this.model_code = model_code;
            this.type = type;
            this.cat_code = cat_code;
        }
        
        /// <summary>
        /// The location is inlined four times with single quotes doubled. The case expression tests
        /// to_loc_code first, so a line whose source and target are both this location is labelled
        /// 'To'.
        /// </summary>
        public static MstTransferReport[] GetTrfInquiryByLocation(string loc_code)
        {
            MstTransferReport[] output = null;
            try
            {
                int rowAffected = 0;

                // The day is the server clock plus eight hours, written as yyyy-MM-dd and used as
                // both bounds, so only that one day matches. At 18:00 server time the shift lands
                // at 02:00 the next day, so that next day is selected. Style 120 cut to ten
                // characters gives the same yyyy-mm-dd form, so the text comparison orders dates
                // correctly.
                System.Data.DataSet dsTrf = SQL_HELLPER.Data_Set(ref rowAffected, @"SELECT DISTINCT H.trf_no, H.remarks,D.mobile_slno, D.stk_code, D.model_code, D.mobile_type, D.qty, S.stk_desc,
                                  case when D.to_loc_code = '" + (loc_code ?? "").Replace("'", "''") + "' then 'To' when D.from_loc_code = '" + (loc_code ?? "").Replace("'", "''") + @"' then 'From' end as [type]
                                  ,s.cat_code
			        FROM tbl_str_transfer_hdr AS H 
				        INNER JOIN tbl_str_transfer_det AS D ON H.trf_no=D.trf_no 
				        INNER JOIN tbl_mst_location AS L ON L.loc_code = H.loc_code		
				        AND (D.from_loc_code = '" + (loc_code ?? "").Replace("'", "''") + @"' OR 
				         D.to_loc_code = '" + (loc_code ?? "").Replace("'", "''") + @"') 
				        inner join tbl_msT_stock s on d.stk_code=s.stk_code
                    where  Convert(varchar(10),  H.trn_dt, 120) >='" + DateTime.Now.AddHours(8.00).ToString("yyyy-MM-dd") + @"' AND  Convert(varchar(10),  H.trn_dt, 120)  <=  '" + DateTime.Now.AddHours(8.00).ToString("yyyy-MM-dd") + @"';", null, "showman");

                if (Control.CheckDataSet(dsTrf) == true)
                {
                    // The array has one slot more than the rows. With 3 rows it holds 4 entries,
                    // and index 3 is the marker whose trf_no is "0" and whose other fields are all
                    // "Done". When the set is rejected, null is returned with no marker.
                    output = new MstTransferReport[dsTrf.Tables[0].Rows.Count + 1];

                    for (int i = 0; i < output.Length; i++)
                    {
                        MstTransferReport temp = null;
                        if (i != output.Length - 1)
                        {

                            temp = new MstTransferReport(dsTrf.Tables[0].Rows[i]["trf_no"].ToString(), dsTrf.Tables[0].Rows[i]["remarks"].ToString(), dsTrf.Tables[0].Rows[i]["mobile_slno"].ToString(), dsTrf.Tables[0].Rows[i]["stk_code"].ToString(),
                                                         dsTrf.Tables[0].Rows[i]["stk_desc"].ToString(), dsTrf.Tables[0].Rows[i]["model_code"].ToString(), dsTrf.Tables[0].Rows[i]["type"].ToString(), dsTrf.Tables[0].Rows[i]["cat_code"].ToString());
                        }
                        else
                        {
                            temp = new MstTransferReport("0", "Done", "Done", "Done", "Done", "Done", "Done", "Done");
                        }
                        output[i] = temp;
                    }
                }

                return output;
            }

            catch (Exception e)
            {
                output = new MstTransferReport[1];
                output[0] = new MstTransferReport(e.Message, "", "", "", "", "", "", "");
                return output;
            }
        }

    }
}
