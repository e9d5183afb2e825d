/*
 * Reads and creates customer records through SQL_HELLPER. GetCustomersByLocation joins customers
 * to their location link and region and maps each row into a mstcustomer. The other methods pass
 * SqlParameter arrays to named procedures. They read the first column of returned rows, a scalar,
 * or an output parameter filled during Non_Query. Each call stands alone and keeps no state.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.Serialization;
using System.Web;

namespace DorviRa
{
    [DataContract]
    [Serializable]
    public class mstcustomer
    {
      [DataMember]
      public string custm_code { get; set; }

      [DataMember]
      public string custm_name { get; set; }

      [DataMember]
      public string phone{ get; set; }

         [DataMember]
      public string region_code { get; set; }
         [DataMember]
         public string region_name { get; set; }
         [DataMember]
         public string disc_class { get; set; }
         /// <summary>
         /// ext1 and ext2 come back as "0" when they are null in the database, because the query
         /// wraps them in isnull.
         /// </summary>
         [DataMember]
      public string ext1 { get; set; }
         [DataMember]
      public string ext2 { get; set; }


      public mstcustomer() { }
      public mstcustomer(string custm_code, string custm_name, string phone, string region_code, string region_name, string disc_class, string ext1, string ext2)
      {
          this.custm_code = custm_code;
          this.custm_name = custm_name;
          this.phone = phone;
          this.region_code = region_code;
          this.region_name = region_name;
          this.disc_class = disc_class;
          this.ext1 = ext1;
          this.ext2 = ext2;


      }

      public static mstcustomer[] GetCustomersByLocation(string loc_code)
      {
          mstcustomer[] results = null;
          int count = 0;
          string safeLoc = (loc_code ?? "").Replace("'", "''");
          // custm_code comes from the link table, and phone comes from the phone1 column. Inner
          // joins drop customers without a matching region, and quotes in the location are
          // doubled.
          System.Data.DataSet ds = SQL_HELLPER.Data_Set(ref count, @"select cu.custm_code, c.custm_name,c.phone1,c.region_code,r.region_name,disc_class,isnull(ext1,0) ext1,isnull(ext2,0) ext2
                    from tbl_mst_customer c inner join tbl_customer_location cu on c.custm_code=cu.custm_code
						                    inner join tbl_mst_region r on c.region_code=r.region_code
                    where cu.loc_code='" + safeLoc + "'", null, "showman");

          if (Control.CheckDataSet(ds))
          {
              // There is one slot per row; null comes back when the data set is rejected.
              results = new mstcustomer[ds.Tables[0].Rows.Count];
              for (int i = 0; i < results.Length; i++)
              {
                  mstcustomer customerObj = new mstcustomer(ds.Tables[0].Rows[i]["custm_code"].ToString(),
                                                        ds.Tables[0].Rows[i]["custm_name"].ToString(),
                                                        ds.Tables[0].Rows[i]["phone1"].ToString(),
                                                        ds.Tables[0].Rows[i]["region_code"].ToString(),
                                                        ds.Tables[0].Rows[i]["region_name"].ToString(),
                                                        ds.Tables[0].Rows[i]["disc_class"].ToString(),
                                                        ds.Tables[0].Rows[i]["ext1"].ToString(),
                                                        ds.Tables[0].Rows[i]["ext2"].ToString());
                  results[i] = customerObj;
              }
          }
          return results;
      }

      public static string getCustmAndNotifByPh(string phone1)
      {
          int count = 0;
          DataSet ds = null;
          // The phone is bound as a parameter rather than spliced into the text, so no quote
          // doubling is needed.
          SqlParameter[] parm = new SqlParameter[1]{new SqlParameter("@phone1", phone1)};
          ds = SQL_HELLPER.Data_Set(ref count, "[spr_count_customer_mabcoapp]", parm, "showman");

          // Reads the first column of the first two rows of the first table and joins them with a
          // comma, so values 5 and 2 give "5,2". A result with fewer than two rows, or no data set
          // at all, throws instead of returning.
          return ds.Tables[0].Rows[0][0].ToString() + "," + ds.Tables[0].Rows[1][0].ToString();
      }

      public static String AddNewCustomer(string custm_name, string phone1)
      {
          int count = 0;
          SqlParameter[] parm = new SqlParameter[3];
          parm[0] = new SqlParameter("@custm_name", custm_name);
          parm[1] = new SqlParameter("@phone1", phone1);
          // The customer code comes back through this output parameter, sized to 11 characters.
          // Its Value is read only after Non_Query has run.
          parm[2] = new SqlParameter("@custm_code", SqlDbType.VarChar, 11);
          parm[2].Direction = ParameterDirection.Output;
          SQL_HELLPER.Non_Query(ref count, "[spr_Insert_tbl_mst_customer_APP2017]", parm, "showman");
          return parm[2].Value.ToString();
      }

      /// <summary>
      /// Takes the same inputs and output as AddNewCustomer but sends them to a different
      /// procedure.
      /// </summary>
      public static String AddNewCustomer4Showman(string custm_name, string phone1)
      {
          int count = 0;
          SqlParameter[] parm = new SqlParameter[3];
          parm[0] = new SqlParameter("@custm_name", custm_name);
          parm[1] = new SqlParameter("@phone1", phone1);
          parm[2] = new SqlParameter("@custm_code", SqlDbType.VarChar, 11);
          parm[2].Direction = ParameterDirection.Output;
          SQL_HELLPER.Non_Query(ref count, "[ADDnewCustomar4Showman]", parm, "showman");
          return parm[2].Value.ToString();
      }
       
      /// <summary>
      /// Adds a whatsapp input, which moves the output code to index 3, so the returned value is
      /// read from parm[3].
      /// </summary>
      public static String AddNewCustomer4ShowmanNew(string custm_name, string phone1, string whatsapp)
      {
          int count = 0;
          SqlParameter[] parm = new SqlParameter[4];
          parm[0] = new SqlParameter("@custm_name", custm_name);
          parm[1] = new SqlParameter("@phone1", phone1);
          parm[2] = new SqlParameter("@whatsapp", whatsapp);
          parm[3] = new SqlParameter("@custm_code", SqlDbType.VarChar, 11);
          parm[3].Direction = ParameterDirection.Output;
          SQL_HELLPER.Non_Query(ref count, "[ADDnewCustomar4Showman_new]", parm, "showman");
          return parm[3].Value.ToString();
      }

      public static String AddNewCustomer2(string ID, string custm_name, string phone1)
      {
          int count = 0;
          SqlParameter[] parm = new SqlParameter[5];
          parm[0] = new SqlParameter("@ID", ID);
          parm[1] = new SqlParameter("custm_name", custm_name);
          parm[2] = new SqlParameter("@phone1", phone1);
          parm[3] = new SqlParameter("@custm_code", SqlDbType.VarChar, 11);
          parm[3].Direction = ParameterDirection.Output;
          parm[4] = new SqlParameter("@not", SqlDbType.NVarChar, 1000);
          parm[4].Direction = ParameterDirection.Output;
          SQL_HELLPER.Non_Query(ref count, "spr_Insert_tbl_mst_customer_APP2017_2", parm, "showman");
          return parm[4].Value.ToString();
      }

      public static string GetTokenByPhone(string phone)
      {
          int count = 0; 
          SqlParameter[] parm = new SqlParameter[1];
          parm[0] = new SqlParameter("@phone", phone);
          // A null scalar gives "", and a database NULL also gives "", because DBNull's text is
          // empty.
          object obj = SQL_HELLPER.Scalar(ref count, "spr_get_token_by_phone", parm, "showman");
          if (obj != null)
          {
              return obj.ToString();
          }
          return "";
      }
       
    }
}
