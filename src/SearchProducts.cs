/*
 * Holds one row of a product search in one of two forms. One is a stocked product with title,
 * price, image path, category and creation date; the other is a price band given by range1, range2
 * and a description. GetPrices fills the band form from the GetPrice procedure and
 * GetProductsByPrice fills the product form from GetBrandByPrice, each copying the first result
 * table row by row into an array. The two loaders differ on failure: GetPrices throws, while
 * GetProductsByPrice returns null.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

namespace DorviRa
{
    /// <summary>
    /// With DataContract, only members marked DataMember are serialized, so the private backing
    /// fields travel only through their properties.
    /// </summary>
    [DataContract]
    [Serializable]
    public class SearchProducts
    {

        #region Fields
        private string stk_code;
        private string device_title;
        private string image_link;
        private string cat_code;
        private string description;
        private string created_dt;
        private int shelf_price;
        #endregion

        [DataMember]
        public string range1 { get; set; }
        [DataMember]
        public string range2 { get; set; }
        [DataMember]
        public string Created_dt
        {
            get { return created_dt; }
            set { created_dt = value; }
        }

        [DataMember]
        public string Stk_code
        {
            get { return stk_code; }
            set { stk_code = value; }
        }
       
       
        [DataMember]
        public string Device_title
        {
            get { return device_title; }
            set { device_title = value; }
        }

        [DataMember]
        public int Shelf_price
        {
            get { return shelf_price; }
            set { shelf_price = value; }
        }

        [DataMember]
        public string Image_link
        {
            get { return image_link; }
            set { image_link = value; }
        }


        [DataMember]
        public string Cat_code
        {
            get { return cat_code; }
            set { cat_code = value; }
        }

        [DataMember]
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
       

        public SearchProducts() { }
        

        /// <summary>
        /// Used for product rows; range1 and range2 stay null.
        /// </summary>
        public SearchProducts(string stk_code, string device_title, int shelf_price, string image_link, string cat_code, string created_dt,string description)
        {
            this.Stk_code = stk_code;
            this.Device_title = device_title;
            this.Shelf_price = shelf_price;
            this.Image_link = image_link;
            this.Cat_code = cat_code;
            this.Created_dt = created_dt;
            this.description = description;
        }

        /// <summary>
        /// Used for price bands; every product field keeps its default, so Shelf_price is 0 and the
        /// other strings are null.
        /// </summary>
        public SearchProducts( string range1, string range2, string description)
        {
            this.range1 = range1;
            this.range2 = range2;
       
            this.description = description;
        }



        /// <summary>
        /// Returns one entry per row of the first table, or null when Control.CheckDataSet rejects
        /// the set. Any database or row error is thrown on.
        /// </summary>
        public static SearchProducts[] GetPrices()
        {
            try
            {
                int ret = 0;

                SearchProducts[] array = null;

                DataSet d = SQL_HELLPER.Data_Set(ref ret, "GetPrice", null,"showman");

                if (Control.CheckDataSet(d))
                {
                    array = new SearchProducts[d.Tables[0].Rows.Count];

                    for (int a = 0; a < array.Length; a++)
                    {
                        SearchProducts temp = new SearchProducts(d.Tables[0].Rows[a]["range1"].ToString(),
                                                                                  d.Tables[0].Rows[a]["range2"].ToString(),
                                                                                
                                                                                    d.Tables[0].Rows[a]["description"].ToString());
                        array[a] = temp;
                    }
                }

                return array;
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        /// <summary>
        /// Returns null both when no rows come back and when anything fails, including a row whose
        /// shelf_price text is not a whole number, so a caller cannot tell the two cases apart.
        /// </summary>
        public static SearchProducts[] GetProductsByPrice(string ID)
        {
            try
            {
                int ret = 0;
                SqlParameter[] bParams ={
                                        new SqlParameter("@desc",ID)
                                        };


                DataSet d = SQL_HELLPER.Data_Set(ref ret, "GetBrandByPrice", bParams,"showman");
                SearchProducts[] array = null;

                // d.Tables[0] is read without checking the table count; a set with no tables
                // throws, is caught below, and gives null.
                if (d != null && d.Tables[0].Rows.Count!=0)
                {
                    array = new SearchProducts[d.Tables[0].Rows.Count];

                    for (int a = 0; a < array.Length; a++)
                    {
                        // The image link gets a fixed host prefix, and created_dt is reformatted
                        // with the current culture's default date and time pattern.
                        // Convert.ToInt32 on the text of shelf_price accepts only whole numbers,
                        // so "12.50" throws.
                        array[a] = new SearchProducts(d.Tables[0].Rows[a]["stk_code"].ToString(),
                                                                                  d.Tables[0].Rows[a]["device_title"].ToString(),
                                                                                  Convert.ToInt32(d.Tables[0].Rows[a]["shelf_price"].ToString()),
                                                                                  "www.storefront-images.example" + d.Tables[0].Rows[a]["image_link"].ToString(),
                                                                                  d.Tables[0].Rows[a]["cat_code"].ToString(),
                                                                                  Convert.ToDateTime(d.Tables[0].Rows[a]["created_dt"]).ToString(),
                                                                                  d.Tables[0].Rows[a]["description"].ToString());
                    }
                }
              
                return array;

            }
            catch
            {
                return null;
            }


        }
    }
}
