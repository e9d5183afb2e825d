/*
 * Loads the warranty table as brand, category and warranty triples. GetMstWarranty reads every row
 * of tbl_warranty with no filter and maps the warranty column to the wty property, keeping all
 * values as text.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using System.Runtime.Serialization;

namespace DorviRa
{
    [Serializable]
    [DataContract]
    public class MstWarranty
    {
        [DataMember]
        public string brand_code { get; set; }
        [DataMember]
        public string cat_code { get; set; }
        [DataMember]
        public string wty { get; set; }

        public MstWarranty() { }

        public MstWarranty(string brand_code, string cat_code, string wty)
        {
            this.brand_code = brand_code;
            this.cat_code = cat_code;
            this.wty = wty;
        }




        /// <summary>
        /// Returns null rather than an empty array when Control.CheckDataSet rejects the set.
        /// Nothing is caught, so query errors propagate to the caller.
        /// </summary>
        public static MstWarranty[] GetMstWarranty()
        {

            MstWarranty[] output = null;
            int rowAffected = 0;

            DataSet dsInvoice = SQL_HELLPER.Data_Set(ref rowAffected, @"select brand_code, cat_code,  warranty
                          from tbl_warranty ;", null, "showman");
            if (Control.CheckDataSet(dsInvoice) == true)
            {
                output = new MstWarranty[dsInvoice.Tables[0].Rows.Count];

                for (int i = 0; i < output.Length; i++)
                {
                    MstWarranty temp = new MstWarranty(dsInvoice.Tables[0].Rows[i]["brand_code"].ToString(),
                                                    dsInvoice.Tables[0].Rows[i]["cat_code"].ToString(),
                                                    dsInvoice.Tables[0].Rows[i]["warranty"].ToString() 
                                                );
                    output[i] = temp;
                }
            }
            return output;

        }

    }
}
