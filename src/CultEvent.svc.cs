/*
 * Reads every row of the event table in the "culture" database into CultEvent data contracts with
 * id, name, location, date and image. Returns null when Control.CheckDataSet rejects the result.
 */
using System;
using System.Runtime.Serialization;
using System.Data;
using System.ServiceModel;
using System.Web;

namespace DorviRa
{
    [DataContract]
    [Serializable]
    public class CultEvent
    {
        [DataMember]
        public int event_id { get; set; }

        [DataMember]
        public string event_name { get; set; }

        [DataMember]
        public string location { get; set; }

        [DataMember]
        public DateTime Date { get; set; }

        [DataMember]
        public string image { get; set; }

        public CultEvent() { }

        public CultEvent(int event_id, string event_name,
                           string location, DateTime Date,string image)
        {
            this.event_id = event_id;
            this.event_name = event_name;
            this.location = location;
            this.Date = Date;
            this.image = image;
        }

        /// <summary>
        /// Each row fills one slot in order. Convert.ToDateTime throws on a null Date, and that
        /// exception is not caught here.
        /// </summary>
        public static CultEvent[] GetEvent()
        {
            CultEvent[] result = null;
            int status = 0;
            DataSet ds = new DataSet();
            string sql = @"SELECT * FROM event";

            ds = SQL_HELLPER.Data_Set(ref status, sql, db: "culture");

            if (Control.CheckDataSet(ds))
            {
                result = new CultEvent[ds.Tables[0].Rows.Count];
                for (int i = 0; i < result.Length; i++)
                {
                    CultEvent item = new CultEvent(Convert.ToInt32(ds.Tables[0].Rows[i]["event_id"].ToString()), ds.Tables[0].Rows[i]["event_name"].ToString(),
                                                   ds.Tables[0].Rows[i]["location"].ToString(), Convert.ToDateTime(ds.Tables[0].Rows[i]["Date"]), ds.Tables[0].Rows[i]["image"].ToString());
                    result[i] = item;
                }
            }
            return result;
        }
    }
}
