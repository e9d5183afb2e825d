/*
 * Builds Slides objects from a stored procedure's rows and prefixes each image link with the
 * description stored under type_code 'webserverlocation' in tbl_mst_ranges. The properties wrap
 * private fields. GetSlides fills each object through its setters rather than the six-argument
 * constructor, and it returns null when the data set is rejected.
 */
using ZENVATRA_Components;
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Web;
using System.Data.SqlClient;
using System.Data;

namespace DorviRa
{
    [Serializable]
    [DataContract]
    public class Slides
    {
        [DataMember]
        public int Slide_ID { get { return slide_id; } set { slide_id = value; } }

        [DataMember]
        public string Slide_Image_link { get { return slide_image_link; } set { slide_image_link = value; } }

        [DataMember]
        public string Slide_link { get { return slide_link; } set { slide_link = value; } }

        [DataMember]
        public string Active { get { return active; } set { active = value; } }

        [DataMember]
        public string Title { get { return title; } set { title = value; } }

        [DataMember]
        public int Order { get { return order; } set { order = value; } }

        private int slide_id;
        private int order;
        private string slide_image_link;
        private string slide_link;
        private string active;
        private string title;

        public Slides() { }
        public Slides(int slide_id, string slide_image_link, string slide_link, string active, string title, int order)
        {
            this.Slide_ID = slide_id;
            this.Slide_Image_link = slide_image_link;
            this.Slide_link = slide_link;
            this.Active = active;
            this.Title = title;
            Order = order;


        }

        public static Slides[] GetSlides()
        {
            int error = 0;
            Slides[] c_arry = null;
            // Read once per call and put in front of every row's image link. For example, a prefix
            // "P/" and a link "a.jpg" give "P/a.jpg". No separator is added, so the stored prefix
            // must already end with whatever the link needs. If this read returns null,
            // ec.ToString() throws inside the loop.
            object ec = SQL_HELLPER.Scalar(ref error, "select description from tbl_mst_ranges where type_code='webserverlocation'", null, "showman");
            DataSet ds = SQL_HELLPER.Data_Set(ref error, "ZENVATRA_Spr_GetSlides", null, "showman");     // name of the stored procedure to be called by command
            try
            {
                if (Control.CheckDataSet(ds))
                {
                    c_arry = new Slides[ds.Tables[0].Rows.Count];


                    for (var i = 0; i < c_arry.Length; i++)
                    {
                        c_arry[i] = new Slides();

                        // slide_id must parse as an int. A DBNull or non-numeric value makes
                        // int.Parse throw, and the exception is rethrown to the caller.
                        c_arry[i].Slide_ID = int.Parse(ds.Tables[0].Rows[i]["slide_id"].ToString());
                        c_arry[i].Slide_Image_link = ec.ToString() + ds.Tables[0].Rows[i]["slide_image_link"].ToString();
                        c_arry[i].Slide_link = ds.Tables[0].Rows[i]["slide_link"].ToString();
                        c_arry[i].Active = ds.Tables[0].Rows[i]["active"].ToString();
                        c_arry[i].Title = ds.Tables[0].Rows[i]["title"].ToString();
                        // Unlike slide_id, a DBNull order becomes 0 instead of throwing; any other
                        // non-numeric value still throws.
                        c_arry[i].Order = (ds.Tables[0].Rows[i]["order"] == DBNull.Value) ? 0 : int.Parse(ds.Tables[0].Rows[i]["order"].ToString());

                    }

                }
                // Null, not an empty array, when CheckDataSet rejects the data set.
                return c_arry;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        
    }
}
