/*
 * Represents either a pharmacy or a bare region code and name, using one WCF data contract for
 * both. A pharmacy carries its insurance company, address, phone, opening times and date. Each
 * static loader sends a query or stored procedure through SQL_HELLPER.Data_Set and builds one
 * object per row of the first table, using the constructor that matches the columns it reads.
 * Properties outside that constructor stay at their defaults. Every loader returns null when
 * Control.CheckDataSet does not return true, and region objects come only from GetRegion.
 */
#region Using Directive
using System;
using System.Linq;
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
    public class Pharmacies
    {
        int company_id;        
        string name;
        string company_name;
        string address;
        string phone;
        string from_time;
        string to_time;
        string date;
        string pharmacy_id;
        string ph;

        #region regions
        /// <summary>
        /// Only the two-string constructor that GetRegion uses fills the region fields; the
        /// pharmacy loaders leave them null.
        /// </summary>
        string region_code;
        string region_name;
        #endregion
        #region Properities
        [DataMember]
        public int Company_ID
        {
            get { return company_id; }
            set { company_id = value; }
        }
        [DataMember]
        public string Pharmacy_ID
        {
            get { return pharmacy_id; }
            set { pharmacy_id = value; }
        }
        [DataMember]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        [DataMember]
        public string Company_Name
        {
            get { return company_name; }
            set { company_name = value; }
        }
        [DataMember]
        public string Address
        {
            get { return address; }
            set { address = value; }
        }
        [DataMember]
        public string Phone
        {
            get { return phone; }
            set { phone = value; }
        }
        [DataMember]
        public string From_Time
        {
            get { return from_time; }
            set { from_time = value; }
        }
        [DataMember]
        public string To_Time
        {
            get { return to_time; }
            set { to_time = value; }
        }
        [DataMember]
        public string Date
        {
            get { return date; }
            set { date = value; }
        }
        [DataMember]
        public string PH
        {
            get { return ph; }
            set { ph = value; }
        }
        [DataMember]
        public string Region_Code
        {
            get { return region_code; }
            set { region_code = value; }
        }
        [DataMember]
        public string Region_Name
        {
            get { return region_name; }
            set { region_name = value; }
        }
        #endregion
        public Pharmacies()
        { 
        
        }
        /// <summary>
        /// The constructors differ only in which properties they set; anything not set stays null,
        /// or 0 for Company_ID.
        /// </summary>
        public Pharmacies(int company_id, string name, string address, string phone, string from_time, string to_time)
        {
            this.Company_ID = company_id;            
            this.Name = name;          
            this.Address = address;
            this.Phone = phone;
            this.From_Time = from_time;
            this.To_Time = to_time;
        }
        public Pharmacies(int company_id, string name, string address, string phone)
        {
            this.Company_ID = company_id;
            this.Name = name;
            this.Address = address;
            this.Phone = phone;
        }

        public Pharmacies(int company_id, string pharmacy_id, string name, string company_name, string address, string phone, string from_time, string to_time, string date)
        {
            this.Company_ID = company_id;
            this.Pharmacy_ID = pharmacy_id;
            this.Name = name;
            this.Company_Name = company_name;
            this.Address = address;
            this.Phone = phone;
            this.From_Time = from_time;
            this.To_Time = to_time;
            this.Date = date;
        }

        public Pharmacies(int company_id, string pharmacy_id, string name, string company_name, string address, string phone, string from_time, string to_time, string date,string ph)
        {
            this.Company_ID = company_id;
            this.Pharmacy_ID = pharmacy_id;
            this.Name = name;
            this.Company_Name = company_name;
            this.Address = address;
            this.Phone = phone;
            this.From_Time = from_time;
            this.To_Time = to_time;
            this.Date = date;
            this.PH = ph;
        }
        public Pharmacies(int company_id, string pharmacy_id, string name, string company_name, string address, string phone,string ph)
        {
            this.Company_ID = company_id;
            this.Pharmacy_ID = pharmacy_id;
            this.Name = name;
            this.Company_Name = company_name;
            this.Address = address;
            this.Phone = phone;
            this.PH = ph;
        }

        /// <summary>
        /// Used for region rows, so a region object has Company_ID 0 and every pharmacy field null.
        /// </summary>
        public Pharmacies(string region_code,string region_name)
        {
            this.Region_Code = region_code;
            this.Region_Name = region_name;
            
        }
        public static Pharmacies[] GetpharmacybyInsuranceCompany(string company_id)
         {
            int REC_CNT = 0;
            
            Pharmacies[] result = null;
            SqlParameter[] sqlParameters = new SqlParameter[1];
            sqlParameters[0] = new SqlParameter("@company_id", company_id);
         

            DataSet DS = SQL_HELLPER.Data_Set(ref REC_CNT, "ph_spr_GetPharmacybyInsuranceCompany", sqlParameters, "showman");
            if (Control.CheckDataSet(DS) == true)
            {
                result = new Pharmacies[DS.Tables[0].Rows.Count];
                for (int i = 0; i < result.Length; i++)
                {
                    // The four-field constructor yields company id, name, address and phone only;
                    // pharmacy id, times, date and PH stay null.
                    result[i] = new Pharmacies(int.Parse(DS.Tables[0].Rows[i]["Company_id"].ToString())
                        ,  DS.Tables[0].Rows[i]["Name"].ToString()
                        , DS.Tables[0].Rows[i]["Address"].ToString()
                        , DS.Tables[0].Rows[i]["Phone"].ToString());
                }

            }
            return result;

        }
        public static Pharmacies[] GetpharmacybyDate(string date)
        {
            int REC_CNT = 0;
            
            Pharmacies[] result = null;
            // Each single quote is doubled so the value stays inside the quoted SQL literal it is
            // concatenated into, and a null date is treated as empty; for example, a'b becomes
            // a''b.
            string safeDate = (date ?? "").Replace("'", "''");
            // The inner join on company_id drops any pharmacy whose company has no row in
            // ph_Insurance_companies.
            string strSQL = @"select ph.company_id,Name,ic.company_name,Address,Phone,From_Time,To_Time,Date,pharmacy_id 
                                                           from ph_Pharmacies ph ,ph_Insurance_companies ic 
                                                           where ph.company_id=ic.company_id and Date='"+safeDate+"'";

            DataSet DS = SQL_HELLPER.Data_Set(ref REC_CNT,strSQL, null, "showman");
            if (Control.CheckDataSet(DS) == true)
            {
                result = new Pharmacies[DS.Tables[0].Rows.Count];
                for (int i = 0; i < result.Length; i++)
                {
                    // DataTable column lookup ignores case when no two columns differ only by
                    // case, so "Company_id" finds the company_id column that the query selects.
                    result[i] = new Pharmacies(int.Parse(DS.Tables[0].Rows[i]["Company_id"].ToString())
                        ,DS.Tables[0].Rows[i]["pharmacy_id"].ToString()
                        , DS.Tables[0].Rows[i]["Name"].ToString()
                        , DS.Tables[0].Rows[i]["company_name"].ToString()
                        , DS.Tables[0].Rows[i]["Address"].ToString()
                        , DS.Tables[0].Rows[i]["Phone"].ToString()
                        , DS.Tables[0].Rows[i]["From_Time"].ToString()
                        , DS.Tables[0].Rows[i]["To_Time"].ToString()
                        , Convert.ToDateTime(DS.Tables[0].Rows[i]["Date"]).ToString());
                }

            }
            return result;

        }
        public static Pharmacies[] Getpharmacybyregion(string region)
        {
            // The catch only rethrows, so any database, parse or column error reaches the caller
            // with its original exception type.
            try
            {

                int REC_CNT = 0;
                
                Pharmacies[] result = null;
                SqlParameter[] sqlParameters = new SqlParameter[1];
                sqlParameters[0] = new SqlParameter("@region",region);
             
                DataSet DS = SQL_HELLPER.Data_Set(ref REC_CNT, "ph_Getpharmacybyregion", sqlParameters, "showman");
                if (Control.CheckDataSet(DS) == true)
                {
                    result = new Pharmacies[DS.Tables[0].Rows.Count];
                    for (int i = 0; i < result.Length; i++)
                    {
                        // The seven-field constructor adds PH from the ph column but leaves
                        // From_Time, To_Time and Date null.
                        result[i] = new Pharmacies(int.Parse(DS.Tables[0].Rows[i]["Company_id"].ToString())
                            , DS.Tables[0].Rows[i]["pharmacy_id"].ToString()
                            , DS.Tables[0].Rows[i]["Name"].ToString()
                            , DS.Tables[0].Rows[i]["company_name"].ToString()
                            , DS.Tables[0].Rows[i]["Address"].ToString()
                            , DS.Tables[0].Rows[i]["Phone"].ToString()
                            , DS.Tables[0].Rows[i]["ph"].ToString()
                             );
                    }

                }
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }



        public static Pharmacies[] GetRegion()
        {
            try
            {

                int REC_CNT = 0;
                
                Pharmacies[] result = null;              

                // Joining to tbl_mst_region lists only region codes that exist there and have at
                // least one pharmacy. DISTINCT collapses pharmacies that share a code and name
                // into one row, and both values come from ph_Pharmacies.
                DataSet DS = SQL_HELLPER.Data_Set(ref REC_CNT, "select distinct ph.region_code,ph.region_name from tbl_mst_region re , ph_Pharmacies ph where re.region_code=ph.region_code", null, "showman");
                if (Control.CheckDataSet(DS) == true)
                {
                    result = new Pharmacies[DS.Tables[0].Rows.Count];
                    for (int i = 0; i < result.Length; i++)
                    {
                        // Each row becomes a region-only object through the two-string
                        // constructor.
                        result[i] = new Pharmacies(DS.Tables[0].Rows[i]["region_code"].ToString()                            
                            , DS.Tables[0].Rows[i]["region_name"].ToString()                            
                             );
                    }

                }
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
    }
}
