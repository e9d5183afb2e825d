/*
 * Data-contract type carrying a serial's void flag and warranty end date, as read from
 * tbl_gen_warranty.
 */
using System;
using System.Linq;
using System.Web;
using System.Runtime.Serialization;
using System.Data.SqlClient;
using System.Data;

namespace DorviRa
{
[Serializable]
[DataContract]
public class voidwaranty
{

    #region Data Member
    [DataMember]
    public string void_wty { get; set; }

    [DataMember]
    public string wty_end_dt { get; set; } 
    #endregion

    public voidwaranty()
    {
    }

   public voidwaranty(string  void_wty , string wty_end_dt  )
    {
        this.void_wty = void_wty;
        this.wty_end_dt = wty_end_dt;
    }

   /// <summary>
   /// Returns one object per matching row, or null when Control.CheckDataSet rejects the result.
   /// </summary>
   public static voidwaranty[] GetVoidWtyBySerial(String mobile_slno)
   {
       voidwaranty[] voidwarantyArray = null;

       int error = 0;
       string qry = "select void_wty,wty_end_dt from tbl_gen_warranty where mobile_slno=@mobile_slno ;";
       SqlParameter[] param = new SqlParameter[] { new SqlParameter("@stmt", qry), new SqlParameter("@params", "@mobile_slno varchar(8000)"), new SqlParameter("@mobile_slno", mobile_slno ?? "") };
       DataSet dsWarranty = SQL_HELLPER.Data_Set(ref error, "sp_executesql", param, "showman");
       if (Control.CheckDataSet(dsWarranty))
       {
           voidwarantyArray = new voidwaranty[dsWarranty.Tables[0].Rows.Count];
           for (int i = 0; i < voidwarantyArray.Length; i++)
           {
               // The end date is parsed from its string form and rewritten in the "u" format,
               // yyyy-MM-dd HH:mm:ssZ. That format appends Z without converting the time to UTC.
               voidwaranty warrantyobj = new voidwaranty(dsWarranty.Tables[0].Rows[i]["void_wty"].ToString(), Convert.ToDateTime(dsWarranty.Tables[0].Rows[i]["wty_end_dt"].ToString()).ToString("u"));
               voidwarantyArray[i] = warrantyobj;
           }
       }
       return voidwarantyArray;

   }

}
}
