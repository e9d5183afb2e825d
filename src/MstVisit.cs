using System;
using System.Linq;
using System.Web;
using System.Data;
using System.Runtime.Serialization;
using System.Data.SqlClient;

namespace DorviRa
{
    [DataContract]
    public class MstVisit
    {
        [DataMember]
        public int custm_code { get; set; }
        [DataMember]
        public string loc_code { get; set; }
        [DataMember]
        public string visit_dt { get; set; }
        [DataMember]
        public int visit_duration { get; set; }
        [DataMember]
        public string created_by { get; set; }
        [DataMember]
        public int visit_code { get; set; }
        [DataMember]
        public double latitude { get; set; }
        [DataMember]
        public double longitude { get; set; }

        public MstVisit() { }

        public MstVisit(int custm_code, string loc_code, string visit_dt, int visit_duration, string created_by, int visit_code, double latitude, double longitude)
        {
            this.custm_code = custm_code;
            this.loc_code = loc_code;
            this.visit_dt = visit_dt;
            this.visit_duration = visit_duration;
            this.created_by = created_by;
            this.visit_code = visit_code;
            this.latitude = latitude;
            this.longitude = longitude;
        }




        /// <summary>
        /// Returns the latest visit time for a customer as a one-element array, or null when the
        /// customer has no visits or the query gives no table.
        /// </summary>
        public static MstVisit[] GetMstVisit(string custm_code)
        {

            MstVisit[] output = null;
            int rowAffected = 0;

            // max(visit_dt) yields one row even when the customer has no visits, with a null value
            // in it: then the result stays null.
            DataSet dsInvoice = SQL_HELLPER.Data_Set(ref rowAffected, "select max(visit_dt) from tbl_sal_visit where custm_code='" + (custm_code ?? "").Replace("'", "''") + "';", null, "showman");
            if (Control.CheckDataSet(dsInvoice) == true && dsInvoice.Tables[0].Rows[0][0] != DBNull.Value)
            {
                for (int i = 0; i < dsInvoice.Tables[0].Rows.Count; i++)
                {
                    // custm_code must be numeric, since Convert.ToInt32 throws on text. The "u" format gives a
                    // sortable universal time string like 2020-01-31 14:05:00Z.
                    output = new MstVisit[]{ new MstVisit(Convert.ToInt32(custm_code), "", Convert.ToDateTime(dsInvoice.Tables[0].Rows[i][0]).ToString("u"), 
                                0, 
                                null, 0, 0.00, 0.00)
                    };


                }
            }
            return output;

        }
    


          /// <summary>
          /// The visit_code passed in is sent to the procedure, and on return it is overwritten
          /// with the value Non_Query returns.
          /// </summary>
          public static void InsertVisit(ref MstVisit temp)
          {
              try
              {
                  int rowAffected = 0;
                  SqlParameter[] prms = new SqlParameter[]{
                    new SqlParameter("@custm_code",temp.custm_code),
                    new SqlParameter("@loc_code",temp.loc_code),
                    new SqlParameter("@visit_dt",temp.visit_dt),
                    new SqlParameter("@visit_duration",temp.visit_duration),
                    new SqlParameter("@created_by",temp.created_by),              
                    new SqlParameter("@visit_code",temp.visit_code),
                    new SqlParameter("@latitude",temp.latitude),  
                    new SqlParameter("@longitude",temp.longitude)             
                    ,                    
                };

                  // visit_code receives whatever integer Non_Query returns from the procedure.
                  temp.visit_code = SQL_HELLPER.Non_Query(ref rowAffected, "[spr_InertVisitForLocation_mob]", prms, "showman");


              }

              catch (Exception ex)
              {
                  throw ex;
              }

          }

    }
}
