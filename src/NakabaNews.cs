/*
 * Carries a news record with ID, News_Address and News as a WCF data contract. GetNakabaNews loads
 * every row of the first table returned by the ph_spr_GetNakabaNews stored procedure through
 * SQL_HELLPER.Data_Set, building one object per row.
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
    public class NakabaNews
    {
        int id;
        string news_address;
        string news;

        #region Properities
        [DataMember]
        public int ID
        {
            get { return id; }
            set { id = value; }
        }
        [DataMember]
        public string News_Address
        {
            get { return news_address; }
            set { news_address = value; }
        }
        [DataMember]
        public string News
        {
            get { return news; }
            set { news = value; }
        }
        #endregion
        public NakabaNews()
        { 
        
        }
        public NakabaNews(int id, string news_address, string news)
        {
            this.ID = id;
            this.News_Address = news_address;
            this.News = news;
        }

        public static NakabaNews[] GetNakabaNews() // Get Nakaba New
         {
            int REC_CNT = 0;
            
            NakabaNews[] result = null;
            // If Control.CheckDataSet does not return true, result stays null, so callers must
            // handle null rather than an empty array.
            DataSet DS = SQL_HELLPER.Data_Set(ref REC_CNT, "ph_spr_GetNakabaNews", null, "showman");
            if (Control.CheckDataSet(DS) == true)
            {
                result = new NakabaNews[DS.Tables[0].Rows.Count];
                // The array length equals the row count, so index i holds row i in the order the
                // database returned.
                for (int i = 0; i < result.Length; i++)
                {
                    // If id is not an integer, including DBNull, int.Parse throws FormatException
                    // to the caller.
                    NakabaNews result1 = new NakabaNews(int.Parse(DS.Tables[0].Rows[i]["id"].ToString())
                        , DS.Tables[0].Rows[i]["news_address"].ToString()
                        , DS.Tables[0].Rows[i]["news"].ToString());


                    result[i] = result1;
                }

            }
            return result;

        }


     
    }
}
