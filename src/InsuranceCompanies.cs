/*
 * Represents an insurance company as a WCF data contract and loads lists of them from the
 * database. Each static loader calls SQL_HELLPER.Data_Set with a stored-procedure name and then
 * reads the first table of the returned DataSet row by row, building one object per row through a
 * constructor. When Control.CheckDataSet does not return true, the loader returns null rather than
 * an empty array. The by-pharmacy loader fills only the name, so its objects keep Company_ID at 0
 * and Icon at null.
 */
#region Using Directive
using System;
using System.Data.SqlClient;
using System.Data;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;
#endregion

namespace DorviRa
{
    [Serializable]
    [DataContract]
    public class InsuranceCompanies
    {
        int company_id;
        string company_name;
        string icon;

        #region Properities
        /// <summary>
        /// Because the class carries [DataContract], DataContractSerializer writes only the
        /// [DataMember] properties, while [Serializable] lets binary serialization work from the
        /// private fields.
        /// </summary>
        [DataMember]
        public int Company_ID
        {
            get { return company_id; }
            set { company_id = value; }
        }
        [DataMember]
        public string Company_Name
        {
            get { return company_name; }
            set { company_name = value; }
        }
        [DataMember]
        public string Icon
        {
            get { return icon; }
            set { icon = value; }
        }
        
        #endregion
        public InsuranceCompanies()
        { 
        
        }
        public InsuranceCompanies(int company_id, string company_name,string icon)
        {
            this.Company_ID = company_id;
            this.Company_Name = company_name;
            this.Icon = icon;
        }

        public InsuranceCompanies(string company_name)
        {
            this.Company_Name = company_name;            
        }

        public static InsuranceCompanies[] GetInsuranceCompanies()
        {
            int REC_CNT = 0;
            
            InsuranceCompanies[] result = null;
            DataSet DS = SQL_HELLPER.Data_Set(ref REC_CNT, "ph_spr_GetInsuranceCompanies", null, "showman");
            if (Control.CheckDataSet(DS) == true)
            {
                result = new InsuranceCompanies[DS.Tables[0].Rows.Count];
                for (int i = 0; i < result.Length; i++)
                {
                    // If company_id is not an integer, including DBNull, int.Parse throws
                    // FormatException, and that exception propagates to the caller uncaught.
                    InsuranceCompanies result1 = new InsuranceCompanies(int.Parse(DS.Tables[0].Rows[i]["company_id"].ToString())
                        , DS.Tables[0].Rows[i]["company_name"].ToString()
                        , DS.Tables[0].Rows[i]["icon"].ToString());


                    result[i] = result1;
                }

            }
            return result;

        }

        public static InsuranceCompanies[] GetInsuranceCompaniesByPharmacies(string  pharmacy_id)
        {
            int REC_CNT = 0;

            InsuranceCompanies[] result = null;
            SqlParameter[] sqlParameters = new SqlParameter[1];
            // The string id is sent as a typed SqlParameter, so its text is never concatenated
            // into the command.
            sqlParameters[0] = new SqlParameter("@pharmacy_id", pharmacy_id);


            DataSet DS = SQL_HELLPER.Data_Set(ref REC_CNT, "ph_GetInsurance_companiesByPharmacies", sqlParameters, "showman");
            if (Control.CheckDataSet(DS) == true)
            {
                result = new InsuranceCompanies[DS.Tables[0].Rows.Count];
                for (int i = 0; i < result.Length; i++)
                {
                    InsuranceCompanies result1 = new InsuranceCompanies( DS.Tables[0].Rows[i]["company_name"].ToString());
                    result[i] = result1;
                }

            }
            return result;

        }



    }
}
