/*
 * Reads the stock lines of offers that are still running. Both public readers share the Current
 * join and filter and the Read loop: GetOfferDets fills every member, while GetOfferCodes fills
 * only the stock code. Offers.GetOffers groups these lines under their headers.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace DorviRa
{
    /// <summary>
    /// A stock item of an offer: the detail rows of the offers whose headers Offer_Hdr.GetOfferHdrs reads
    /// (active, not yet ended).
    /// </summary>
    [Serializable]
    [DataContract]
    public class Offer_Det
    {
        [DataMember]
        public double Offer_no { get; set; }
        [DataMember]
        public string Stk_code { get; set; }
        [DataMember]
        public int Qty { get; set; }
        [DataMember]
        public double Price { get; set; }

        /// <summary>
        /// end_dt + 1 adds one day, so an offer whose end_dt is midnight of a day stays current
        /// until that day ends; udf_getDate supplies the time it is compared with.
        /// </summary>
        const string Current = " from [tbl_mst_new_offer_det] d inner join [tbl_mst_new_offer_hdr] h on h.offer_no=d.offer_no where h.active='Y' and (SELECT [samabco].[udf_getDate] ()) < h.end_dt + 1";

        public static Offer_Det[] GetOfferDets()
        {
            return Read("select d.offer_no,d.stk_code,d.qty,d.price" + Current + " order by h.end_dt,d.offer_no,d.stk_code;", true);
        }

        /// <summary>The stock codes on a current offer, each once (only Stk_code is filled).</summary>
        public static Offer_Det[] GetOfferCodes()
        {
            return Read("select distinct d.stk_code" + Current + " order by d.stk_code;", false);
        }

        static Offer_Det[] Read(string sql, bool all)
        {
            int REC_CNT = 0;
            // Stays null, not an empty array, when no row matches.
            Offer_Det[] result = null;
            DataSet DS = SQL_HELLPER.Data_Set(ref REC_CNT, sql, null, "showman");
            if (Control.CheckDataSet(DS) == true)
            {
                result = new Offer_Det[DS.Tables[0].Rows.Count];
                for (int i = 0; i < result.Length; i++)
                {
                    DataRow r = DS.Tables[0].Rows[i];
                    result[i] = new Offer_Det();
                    result[i].Stk_code = r["stk_code"].ToString();
                    if (all)
                    {
                        // Numbers are parsed from their text form in the current culture. A NULL
                        // offer_no, qty or price gives "" and makes the conversion throw.
                        result[i].Offer_no = Convert.ToDouble(r["offer_no"].ToString());
                        result[i].Qty = Convert.ToInt32(r["qty"].ToString());
                        result[i].Price = Convert.ToDouble(r["price"].ToString());
                    }
                }
            }
            return result;
        }
    }
}
