/*
 * Builds the customer-facing list of current offers. One query reads the headers under the same
 * active and end-date rule as Offer_Det. Another reads all their detail lines once through
 * Offer_Det.GetOfferDets, and each header keeps the lines with its Offer_no.
 */
using System;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;

namespace DorviRa
{
    /// <summary>
    /// A current offer (active, not yet ended) as customers see it, with its stock items; soonest ending first.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Offers
    {
        [DataMember]
        public double Offer_no { get; set; }
        [DataMember]
        public string Offer_desc { get; set; }
        [DataMember]
        public string Start_dt { get; set; }
        [DataMember]
        public string End_dt { get; set; }
        [DataMember]
        public string Offer_spec { get; set; }
        [DataMember]
        public double Val { get; set; }
        [DataMember]
        public Offer_Det[] Items { get; set; }

        public static Offers[] GetOffers()
        {
            int REC_CNT = 0;
            Offers[] result = null;
            DataSet DS = SQL_HELLPER.Data_Set(ref REC_CNT, "select offer_no,offer_desc,start_dt,end_dt,offer_spec,val from [tbl_mst_new_offer_hdr] where active='Y' and (SELECT [samabco].[udf_getDate] ()) < end_dt + 1 order by end_dt asc;", null, "showman");
            if (Control.CheckDataSet(DS) == true)
            {
                // Read once for all offers. The ?? keeps the filter below working when there are
                // headers but no detail rows, giving each offer an empty Items array.
                Offer_Det[] dets = Offer_Det.GetOfferDets() ?? new Offer_Det[0];
                result = new Offers[DS.Tables[0].Rows.Count];
                for (int i = 0; i < result.Length; i++)
                {
                    DataRow r = DS.Tables[0].Rows[i];
                    Offers o = new Offers();
                    o.Offer_no = Convert.ToDouble(r["offer_no"].ToString());
                    o.Offer_desc = r["offer_desc"].ToString();
                    // The "u" format prints the value as stored followed by Z, without converting
                    // it to UTC.
                    o.Start_dt = Convert.ToDateTime(r["start_dt"].ToString()).ToString("u");
                    o.End_dt = Convert.ToDateTime(r["end_dt"].ToString()).ToString("u");
                    o.Offer_spec = r["offer_spec"].ToString();
                    o.Val = Convert.ToDouble(r["val"].ToString());
                    // Both numbers are parsed from the same offer_no column text, so exact double
                    // equality matches an offer's own lines.
                    o.Items = dets.Where(d => d.Offer_no == o.Offer_no).ToArray();
                    result[i] = o;
                }
            }
            return result;
        }
    }
}
