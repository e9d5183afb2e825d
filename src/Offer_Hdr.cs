/*
 * Describes an offer header as a WCF data contract and loads lists of them from the database. The
 * header holds a number, a value, a description, validity dates, a type, an activity flag and
 * several targeting fields. Both static loaders run a query through SQL_HELLPER.Data_Set and then
 * copy each row of the first table, field by field, into a new object. Date columns become
 * universal sortable strings, and numeric columns become double or int. GetOfferHdrs fills
 * Selected_stock but not Cat_det, GetOfferHdrs2 fills Cat_det but not Selected_stock, and both
 * return null when Control.CheckDataSet does not return true.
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
    public class Offer_Hdr
    {
        double offer_no;
        double val;
        string offer_desc;
        /// <summary>
        /// The start and end dates are held as strings that the loaders have already formatted, not
        /// as DateTime values.
        /// </summary>
        string start_dt;
        string end_dt;
        string offer_type;
        string active;
        string type;
        string brand;
        string model;
        string stk;
        string loc_type;
        string cat;
        string cat_det;
        string selected_stock;
        string offer_spec;
        /// <summary>
        /// Item count is parsed with Convert.ToInt32 from the cell's text, so a fractional or empty
        /// value makes loading throw FormatException.
        /// </summary>
        int item_count;
        #region Properities
        [DataMember]
        public int Item_count
        {
            get { return item_count; }
            set { item_count = value; }
        }
        
        [DataMember]
        public double Offer_no
        {
            get { return offer_no; }
            set { offer_no = value; }
        }
        [DataMember]
        public double Val
        {
            get { return val; }
            set { val = value; }
        }
        [DataMember]
        public string Offer_desc
        {
            get { return offer_desc; }
            set { offer_desc = value; }
        }
        [DataMember]
        public string Start_dt
        {
            get { return start_dt; }
            set { start_dt = value; }
        }
        [DataMember]
        public string End_dt
        {
            get { return end_dt; }
            set { end_dt = value; }
        }
        [DataMember]
        public string Offer_type
        {
            get { return offer_type; }
            set { offer_type = value; }
        }
        [DataMember]
        public string Active
        {
            get { return active; }
            set { active = value; }
        }
        [DataMember]
        public string Type
        {
            get { return type; }
            set { type = value; }
        }
        [DataMember]
        public string Brand
        {
            get { return brand; }
            set { brand = value; }
        }
        [DataMember]
        public string Model
        {
            get { return model; }
            set { model = value; }
        }
        [DataMember]
        public string Stk
        {
            get { return stk; }
            set { stk = value; }
        }
        [DataMember]
        public string Loc_type
        {
            get { return loc_type; }
            set { loc_type = value; }
        }
        [DataMember]
        public string Cat
        {
            get { return cat; }
            set { cat = value; }
        }
        [DataMember]
        public string Cat_det
        {
            get { return cat_det; }
            set { cat_det = value; }
        }
        [DataMember]
        public string Selected_stock
        {
            get { return selected_stock; }
            set { selected_stock = value; }
        }
        [DataMember]
        public string Offer_spec
        {
            get { return offer_spec; }
            set { offer_spec = value; }
        }
        #endregion
        public Offer_Hdr()
        {

        }

        /// <summary>
        /// Assigns most values straight to the private fields and the last three through their
        /// properties; both routes store the same value, because the setters do nothing else.
        /// </summary>
        public Offer_Hdr(string active, string brand, string cat, string end_dt, int item_count, string loc_type, string model, string offer_desc, double offer_no, string offer_type, string stk, string start_dt, string type, double val, string cat_det, string selected_stock, string offer_spec)
        {
            this.active = active;
            this.brand = brand;
            this.cat = cat;
            this.end_dt = end_dt;
            this.item_count = item_count;
            this.loc_type = loc_type;
            this.model = model;
            this.offer_desc = offer_desc;
            this.offer_no = offer_no;
            this.offer_type = offer_type;
            this.stk = stk;
            this.start_dt = start_dt;
            this.type = type;
            this.val = val;
            this.Cat_det = cat_det;
            this.Selected_stock = selected_stock;
            this.Offer_spec = offer_spec;
        }

        public static Offer_Hdr[] GetOfferHdrs()
        {
            int REC_CNT = 0;

            Offer_Hdr[] result = null;
            // Selects only rows whose active is 'Y' and whose end_dt plus one is later than the
            // value of samabco.udf_getDate(). For a SQL Server datetime end_dt, adding 1 adds a
            // day, so an offer stays listed for one day past its end_dt value. Rows are ordered
            // with the earliest end date first.
            DataSet DS = SQL_HELLPER.Data_Set(ref REC_CNT, "select * from [tbl_mst_new_offer_hdr] where active='Y' and (SELECT [samabco].[udf_getDate] ()) < end_dt + 1 order by end_dt  asc;", null, "showman");
            
            
            // The query runs before this try, so only failures while reading rows pass through the
            // catch, which rethrows the same exception to the caller.
            try
            {
                if (Control.CheckDataSet(DS) == true)
                {
                    result = new Offer_Hdr[DS.Tables[0].Rows.Count];
                    for (int i = 0; i < result.Length; i++)
                    {
                        result[i] = new Offer_Hdr();
                        result[i].active = DS.Tables[0].Rows[i]["active"].ToString();
                        result[i].brand = DS.Tables[0].Rows[i]["brand"].ToString();
                        result[i].cat = DS.Tables[0].Rows[i]["cat"].ToString();
                        // The cell is turned into text and reparsed with Convert.ToDateTime under
                        // the current culture. It is then written in the "u" pattern yyyy-MM-dd
                        // HH:mm:ssZ, with no time-zone conversion.
                        result[i].end_dt = Convert.ToDateTime(DS.Tables[0].Rows[i]["end_dt"].ToString()).ToString("u");
                        result[i].item_count = Convert.ToInt32(DS.Tables[0].Rows[i]["item_count"].ToString());
                        result[i].loc_type = DS.Tables[0].Rows[i]["loc_type"].ToString();
                        result[i].model = DS.Tables[0].Rows[i]["model"].ToString();
                        result[i].offer_desc = DS.Tables[0].Rows[i]["offer_desc"].ToString();
                        // Numbers also pass through text, so parsing follows the current culture's
                        // decimal separator.
                        result[i].offer_no = Convert.ToDouble(DS.Tables[0].Rows[i]["offer_no"].ToString());
                        result[i].offer_type = DS.Tables[0].Rows[i]["offer_type"].ToString();
                        result[i].stk = DS.Tables[0].Rows[i]["stk"].ToString();
                        result[i].start_dt = Convert.ToDateTime(DS.Tables[0].Rows[i]["start_dt"].ToString()).ToString("u");
                        result[i].type = DS.Tables[0].Rows[i]["type"].ToString();
                        result[i].val = Convert.ToDouble(DS.Tables[0].Rows[i]["val"].ToString());
                        // The cat_det column is never read in this loader, so its objects leave
                        // Cat_det null.
                        result[i].selected_stock = DS.Tables[0].Rows[i]["selected_stock"].ToString();
                        result[i].offer_spec = DS.Tables[0].Rows[i]["offer_spec"].ToString();

                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static Offer_Hdr[] GetOfferHdrs2()
        {
            int REC_CNT = 0;

            Offer_Hdr[] result = null;
            // getofferhdrs2 is passed as the command text with no parameters; the database side
            // decides which rows come back and in what order.
            DataSet DS = SQL_HELLPER.Data_Set(ref REC_CNT, "getofferhdrs2", null, "showman");


            try
            {
                if (Control.CheckDataSet(DS) == true)
                {
                    result = new Offer_Hdr[DS.Tables[0].Rows.Count];
                    for (int i = 0; i < result.Length; i++)
                    {
                        result[i] = new Offer_Hdr();
                        result[i].active = DS.Tables[0].Rows[i]["active"].ToString();
                        result[i].brand = DS.Tables[0].Rows[i]["brand"].ToString();
                        result[i].cat = DS.Tables[0].Rows[i]["cat"].ToString();
                        result[i].end_dt = Convert.ToDateTime(DS.Tables[0].Rows[i]["end_dt"].ToString()).ToString("u");
                        result[i].item_count = Convert.ToInt32(DS.Tables[0].Rows[i]["item_count"].ToString());
                        result[i].loc_type = DS.Tables[0].Rows[i]["loc_type"].ToString();
                        result[i].model = DS.Tables[0].Rows[i]["model"].ToString();
                        result[i].offer_desc = DS.Tables[0].Rows[i]["offer_desc"].ToString();
                        result[i].offer_no = Convert.ToDouble(DS.Tables[0].Rows[i]["offer_no"].ToString());
                        result[i].offer_type = DS.Tables[0].Rows[i]["offer_type"].ToString();
                        result[i].stk = DS.Tables[0].Rows[i]["stk"].ToString();
                        result[i].start_dt = Convert.ToDateTime(DS.Tables[0].Rows[i]["start_dt"].ToString()).ToString("u");
                        result[i].type = DS.Tables[0].Rows[i]["type"].ToString();
                        result[i].val = Convert.ToDouble(DS.Tables[0].Rows[i]["val"].ToString());
                        // This loader sets Cat_det through its property and never reads
                        // selected_stock, so Selected_stock stays null in its objects.
                        result[i].Cat_det = DS.Tables[0].Rows[i]["cat_det"].ToString();
                        result[i].offer_spec = DS.Tables[0].Rows[i]["offer_spec"].ToString();

                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                // Any conversion failure, or a missing column such as cat_det (which makes the
                // DataRow indexer throw), aborts the whole list and reaches the caller.
                throw ex;
            }
        }
       
    }
}
