/*
 * Reads showroom site rows from the spr_Get_Showrooms_Sites procedure into Showrooms_Sites
 * objects, whose values are exposed as data-contract properties. Each public property only reads
 * or writes its private field. The static Get_Showrooms_Sites creates one object per row through
 * the ten-argument constructor, storing addr2 as Address and the winter date columns as plain
 * strings.
 */
using ZENVATRA_Components;
using System;
using System.Runtime.Serialization;
using System.Web;
using System.Data.SqlClient;
using System.Data;


namespace DorviRa
{
    /// <summary>
    /// Every value, including the dates and coordinates, is kept as the string that ToString()
    /// produced from the row, with no parsing.
    /// </summary>
    [DataContract]
    [Serializable]
    public class Showrooms_Sites
    {
        [DataMember]
        public string City_name { get { return city_name; } set { city_name = value; } }
        [DataMember]
        public string Loc_code { get { return loc_code; } set { loc_code = value; } }
        [DataMember]
        public string Loc_name { get { return loc_name; } set { loc_name = value; } }
        [DataMember]
        public string Phone { get { return phone; } set { phone = value; } }
        [DataMember]
        public string Address { get { return address; } set { address = value; } }
        [DataMember]
        public string Winter_from_date { get { return winter_from_date; } set { winter_from_date = value; } }
        [DataMember]
        public string Winter_to_date { get { return winter_to_date; } set { winter_to_date = value; } }
        [DataMember]
        public string Longitude { get { return longitude; } set { longitude = value; } }
        [DataMember]
        public string Latitude { get { return latitude; } set { latitude = value; } }
        [DataMember]
        public string Image_Link { get { return image_link; } set { image_link = value; } }

        private string city_name;
        private string loc_code;
        private string loc_name;
        private string phone;
        private string address;
        private string winter_from_date;
        private string winter_to_date;
        private string longitude;
        private string latitude;
        private string image_link;

        public Showrooms_Sites()
        {

        }
        /// <summary>
        /// Most values are assigned straight to fields, but loc_code and image_link go through
        /// their properties. Both paths store the same value, because those setters only assign the
        /// field.
        /// </summary>
        public Showrooms_Sites(string city_name, string loc_code, string loc_name, string phone, string address, string winter_from_date, string winter_to_date, string longitude, string latitude, string image_link)
        {
            this.city_name = city_name;
            this.Loc_code = loc_code;
            this.loc_name = loc_name;
            this.phone = phone;
            this.address = address;
            this.winter_from_date = winter_from_date;
            this.winter_to_date = winter_to_date;
            this.longitude = longitude;
            this.latitude = latitude;
            this.Image_Link = image_link;
        }

        public static Showrooms_Sites[] Get_Showrooms_Sites()
        {
            int error = 0;
            Showrooms_Sites[] AS_lst = null;
            // The query runs before the try block, so an exception from Data_Set is not wrapped by
            // the catch below. Null is passed in place of a parameter array.
            DataSet ds = SQL_HELLPER.Data_Set(ref error, "spr_Get_Showrooms_Sites", null, "showman");
            try
            {
                // When CheckDataSet rejects the result, AS_lst stays null, so callers get null
                // rather than an empty array.
                if (Control.CheckDataSet(ds))
                {
                    AS_lst = new Showrooms_Sites[ds.Tables[0].Rows.Count];
                    for (int i = 0; i < AS_lst.Length; i++)
                    {
                        // The arguments are positional, so the column order here must match the
                        // constructor's parameter order; for example, addr2 is the fifth argument
                        // and lands in Address. DBNull columns become empty strings. A column name
                        // missing from the table makes the DataRow indexer throw.
                        Showrooms_Sites AS = new Showrooms_Sites(
                            ds.Tables[0].Rows[i]["city_name"].ToString(),
                            ds.Tables[0].Rows[i]["loc_code"].ToString(),
                            ds.Tables[0].Rows[i]["loc_name"].ToString(),
                            ds.Tables[0].Rows[i]["phone"].ToString(),
                            ds.Tables[0].Rows[i]["addr2"].ToString(),
                            ds.Tables[0].Rows[i]["winter_from_dt"].ToString(),
                            ds.Tables[0].Rows[i]["winter_to_dt"].ToString(),
                            ds.Tables[0].Rows[i]["longitude"].ToString(),
                            ds.Tables[0].Rows[i]["latitude"].ToString(),
                            ds.Tables[0].Rows[i]["image_link"].ToString()
                            );
                        AS_lst[i] = AS;
                    }
                }
                return AS_lst;
            }
            catch (Exception ex)
            {
                // Rethrows to the caller; this catch covers only the row mapping inside the try.
                throw ex;
            }
        }
    }
}
